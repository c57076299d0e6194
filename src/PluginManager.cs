/*
 * Sends requests to the native SDK through static calls on AndroidJavaClass objects and turns the
 * string messages the SDK sends back into C# events and one-shot callbacks. The ad type in an ad
 * message is read out with a regex, and interstitial or rewarded ads pause the game through
 * Time.timeScale while any of them is open. Purchases and restores raise OnStartIapEvent and keep
 * isIap set until an answer ends them. Instance creates the object on first use, and later copies
 * destroy themselves.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The game's side of the native SDK (ads, in-app purchase, analytics, share, rate, permission).
/// Calls go out through the plugins below; the SDK answers with messages sent to this object,
/// which arrive through the I*Interface callbacks.
/// </summary>
public class PluginManager : MonoBehaviour, IAdsInterface, IIAPInterface, IInternalSDKInterface, IShareInterface, IRateToolInterface, IMoreGameInterface, IPermissionInterface
{
	private static PluginManager m_instance;
	public static PluginManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("PluginManager");
				return go.AddComponent<PluginManager>();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Static, so it keeps the last network answer: true only when that answer was exactly "1".
	/// </summary>
	public static bool netAvailable = false;
	public int showBannerSceneIdx = 2;
	/// <summary>
	/// True from PurchaseById or RestoreAllPurchases until a purchase or restore answer reaches
	/// EndIap; a restore query answer alone leaves it set.
	/// </summary>
	public bool isIap = false;

	public AdsPlugin adsPlugin = new AdsPlugin();
	public AnalyticsPlugin analyticsPlugin = new AnalyticsPlugin();
	public InternalSDKPlugin internalSDk = new InternalSDKPlugin();
	public SharePlugin sharePlugin = new SharePlugin();

	public event Action<AdType> OnAdsShowHandler;
	public event Action<AdType> OnAdsWillRemoveHandler;
	public event Action<AdType> OnAdsFailedHandler;
	/// <summary>
	/// One-shot: kept only while an interstitial shown through ShowInterstitialRewardAd is pending,
	/// and cleared before it is called with false on failure or true on close.
	/// </summary>
	public Action<bool> OnInterstitialRewardAction;
	public Action<bool, string> OnPermissionAction;

	public event Action<string> OnPurchaseSuccessEvent;
	public event Action<string[]> OnRestoreQuerySuccessEvent;
	public event Action<string> OnRestoreSuccessEvent;
	public event Action OnStartIapEvent;
	public event Action OnEndIapEvent;

	public event Action OnImageSaveSuccessed;
	public event Action OnImageSaveFailed;
	public event Action OnShareDidSuccessed;
	public event Action OnShareDidFailed;

	/// <summary>
	/// Combined delegate: every callback added before the next network answer hears that answer
	/// once.
	/// </summary>
	private Action<string> m_networkCallBack;
	/// <summary>
	/// Holds a single callback; a later successful show replaces one still waiting.
	/// </summary>
	private Action<string, int, bool> m_rewardCallBack;
	/// <summary>
	/// The number of interstitial and rewarded ads open now; time stays stopped while this is above
	/// zero.
	/// </summary>
	private int m_screenAds = 0;

	void Awake()
	{
		if (m_instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			m_instance = this;
			name = "PluginManager";
			DontDestroyOnLoad(gameObject);
		}
	}

	public bool IsAdRemovedByIAP
	{
		// Stored as 1 or 0 in PlayerPrefs and saved at once, so it lasts across launches.
		get { return PlayerPrefs.GetInt("IsAdRemovedByIAP", 0) == 1; }
		set
		{
			PlayerPrefs.SetInt("IsAdRemovedByIAP", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool CheckScreenAdIsShowed()
	{
		return m_screenAds > 0;
	}

	public void AddNetworkCheckCallBack(Action<string> callBack)
	{
		m_networkCallBack += callBack;
		// Each call starts a new check, but one answer serves all callbacks gathered so far.
		internalSDk.checkNetwork();
	}

	public bool ShowRewardAdOrShowCrossIfRewardNotReady(Action<string, int, bool> callBack)
	{
		// When no reward is ready, ShowAd is not called; on false the callback is not kept and
		// nothing will call it.
		if (adsPlugin.IsRewardReady() && adsPlugin.ShowAd((int)AdType.AdTypeRewardedAds))
		{
			m_rewardCallBack = callBack;
			return true;
		}
		return false;
	}

	public void ShowInterstitialRewardAd(Action<bool> callBack)
	{
		if (adsPlugin.ShowAd((int)AdType.AdTypeInterstitialAds))
		{
			OnInterstitialRewardAction = callBack;
		}
		else
		{
			// An ad that does not show answers at once, before this method returns.
			callBack(false);
		}
	}

	public void PurchaseById(string productId, SkuType type)
	{
		isIap = true;
		if (OnStartIapEvent != null)
		{
			OnStartIapEvent();
		}
		// The SkuType goes to Java as its int value; the outcome comes back through the
		// IIAPInterface callbacks below.
		AndroidHelper.getIapManagerAndroidObject().CallStatic("purchase", productId, (int)type);
	}

	public void RestoreAllPurchases()
	{
		isIap = true;
		if (OnStartIapEvent != null)
		{
			OnStartIapEvent();
		}
		AndroidHelper.getIapManagerAndroidObject().CallStatic("restore");
	}

	public void RequestPermission()
	{
		// The request code "1" comes back as requestCode in onPermissionGranted or
		// onPermissionDenied.
		new AndroidJavaClass(AndroidHelper.PackageName + "PermissionManager").CallStatic("requestPermission", "1");
	}

	private void EndIap()
	{
		isIap = false;
		if (OnEndIapEvent != null)
		{
			OnEndIapEvent();
		}
	}

	private static AdType AdTypeOf(string message)
	{
		// Finds "ad_type" followed by a quoted or bare integer: {"ad_type":"3"} and {"ad_type": 3}
		// both give 3, cast to AdType; a null message or no match gives AdTypeNone.
		Match m = Regex.Match(message ?? "", "\"ad_type\"\\s*:\\s*\"?(-?\\d+)");
		return m.Success ? (AdType)int.Parse(m.Groups[1].Value) : AdType.AdTypeNone;
	}

	private static bool IsScreenAd(AdType type)
	{
		return type == AdType.AdTypeInterstitialAds || type == AdType.AdTypeRewardedAds;
	}

	// IAdsInterface
	public void OnAdsLoaded(string message) { }

	public void OnAdsFailed(string message)
	{
		AdType type = AdTypeOf(message);
		EndScreenAd(type);
		// A failed interstitial ends its pending callback with false, once.
		if (type == AdType.AdTypeInterstitialAds && OnInterstitialRewardAction != null)
		{
			Action<bool> action = OnInterstitialRewardAction;
			OnInterstitialRewardAction = null;
			action(false);
		}
		if (OnAdsFailedHandler != null)
		{
			OnAdsFailedHandler(type);
		}
	}

	public void OnAdsWillCollapse(string message) { }

	// A screen ad that closes or fails after it showed gives time back once no other is up.
	private void EndScreenAd(AdType type)
	{
		// The count never goes below zero. Two screen ads expanded give 2 with timeScale 0; the
		// first close leaves 1 and time still paused; the second brings 0 and timeScale 1.
		if (IsScreenAd(type) && m_screenAds > 0)
		{
			m_screenAds--;
			if (m_screenAds == 0)
			{
				Time.timeScale = 1;
			}
		}
	}

	public void OnAdsCollapsed(string message)
	{
		AdType type = AdTypeOf(message);
		EndScreenAd(type);
		if (OnAdsWillRemoveHandler != null)
		{
			OnAdsWillRemoveHandler(type);
		}
		// A closed interstitial counts as a success and answers true.
		if (type == AdType.AdTypeInterstitialAds && OnInterstitialRewardAction != null)
		{
			Action<bool> action = OnInterstitialRewardAction;
			OnInterstitialRewardAction = null;
			action(true);
		}
		// OnRewarded clears the callback, so this fires only when a rewarded ad closes before its
		// reward message, with an empty item, amount 0 and true.
		if (type == AdType.AdTypeRewardedAds && m_rewardCallBack != null)
		{
			Action<string, int, bool> action = m_rewardCallBack;
			m_rewardCallBack = null;
			action(string.Empty, 0, true);
		}
	}

	public void OnAdsExpanded(string message)
	{
		AdType type = AdTypeOf(message);
		if (IsScreenAd(type))
		{
			// Screen ads are counted and stop time; other ad types only raise OnAdsShowHandler.
			m_screenAds++;
			Time.timeScale = 0;
		}
		if (OnAdsShowHandler != null)
		{
			OnAdsShowHandler(type);
		}
	}

	public void OnAdsClicked(string message) { }

	public void OnRewarded(string message)
	{
		if (m_rewardCallBack != null)
		{
			Action<string, int, bool> action = m_rewardCallBack;
			m_rewardCallBack = null;
			// Example: {"item":"coins","amount":"5"} gives ("coins", 5, false); without item the
			// name is empty, and without amount the count is 1.
			Match item = Regex.Match(message ?? "", "\"item\"\\s*:\\s*\"([^\"]*)\"");
			Match amount = Regex.Match(message ?? "", "\"amount\"\\s*:\\s*\"?(\\d+)");
			action(item.Success ? item.Groups[1].Value : string.Empty, amount.Success ? int.Parse(amount.Groups[1].Value) : 1, false);
		}
	}

	// IIAPInterface
	public void OnPurchaseSuccess(string message)
	{
		if (OnPurchaseSuccessEvent != null)
		{
			OnPurchaseSuccessEvent(message);
		}
		// Handlers run before EndIap, so they still see isIap as true.
		EndIap();
	}

	public void OnPurchaseFailed(string message)
	{
		EndIap();
	}

	public void OnPurchaseCancelled(string message)
	{
		EndIap();
	}

	public void OnRestoreFailed(string message)
	{
		EndIap();
	}

	public void OnRestoreQuerySuccess(string message)
	{
		if (OnRestoreQuerySuccessEvent != null)
		{
			// Split on commas with empty parts dropped: "a,,b," gives ["a", "b"].
			OnRestoreQuerySuccessEvent(message.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}

	public void OnRestoreSuccess(string message)
	{
		if (OnRestoreSuccessEvent != null)
		{
			OnRestoreSuccessEvent(message);
		}
		EndIap();
	}

	public void OnRestoreCancelled(string message)
	{
		EndIap();
	}

	public void OnNoRestore(string message)
	{
		EndIap();
	}

	public void OnProductRequestBegin(string message) { }
	public void OnProductRequestEnd(string message) { }
	public void OnProductsNotReady(string message) { }
	public void OnProductsInfos(string message) { }
	public void OnSubscriptionStatus(string message) { }

	// IInternalSDKInterface
	public void OnNetworkIsReady(string message)
	{
		// The flag is set before the callbacks run, and the list is emptied first, so a callback
		// added from inside one waits for the next answer.
		netAvailable = message == "1";
		Action<string> callBack = m_networkCallBack;
		m_networkCallBack = null;
		if (callBack != null)
		{
			callBack(message);
		}
	}

	public void OnUserDataIsReady(string message) { }
	public void OnRestoreUserDataSuccessfully(string message) { }
	public void OnRestoreUserDataFailed(string message) { }

	public void OnShareSuccessed(string message)
	{
		if (OnShareDidSuccessed != null)
		{
			OnShareDidSuccessed();
		}
	}

	public void OnShareFailed(string message)
	{
		if (OnShareDidFailed != null)
		{
			OnShareDidFailed();
		}
	}

	public void OnWillOpenWebview(string message) { }
	public void OnWillCloseWebview(string message) { }

	// IShareInterface
	public void OnSaveImageSuccessed(string message)
	{
		if (OnImageSaveSuccessed != null)
		{
			OnImageSaveSuccessed();
		}
	}

	public void OnSaveImageFailed(string message)
	{
		if (OnImageSaveFailed != null)
		{
			OnImageSaveFailed();
		}
	}

	// IRateToolInterface
	public void willShowStoreProductViewController(string message) { }
	public void dismissedStoreProductViewController(string message) { }

	// IMoreGameInterface
	public void OnMoreGameDownloadImagesFinished(string message) { }
	public void OnMoreGameDidAppear(string message) { }
	public void OnMoreGameDidDisappear(string message) { }

	// IPermissionInterface
	public void onPermissionGranted(string requestCode)
	{
		// The request code is passed through as the SDK sent it.
		if (OnPermissionAction != null)
		{
			OnPermissionAction(true, requestCode);
		}
	}

	public void onPermissionDenied(string requestCode)
	{
		if (OnPermissionAction != null)
		{
			OnPermissionAction(false, requestCode);
		}
	}
}

/// <summary>
/// Ads of the native SDK; ShowAd answers whether the ad of that AdType code shows.
/// </summary>
public class AdsPlugin
{
	/// <summary>
	/// Each plugin builds its Java class handle when constructed, so PluginManager's field
	/// initializers create all four.
	/// </summary>
	private AndroidJavaClass m_native = new AndroidJavaClass(AndroidHelper.PackageName + "AdsManager");

	public bool ShowAd(int adType)
	{
		// Returns the Java method's boolean; PluginManager treats true as the ad being shown.
		return m_native.CallStatic<bool>("showAd", adType);
	}

	public bool IsRewardReady()
	{
		return m_native.CallStatic<bool>("isRewardReady");
	}
}

public class AnalyticsPlugin
{
	private AndroidJavaClass m_native = new AndroidJavaClass(AndroidHelper.PackageName + "Analytics");

	public void SetUserProperty(string key, string value)
	{
		m_native.CallStatic("setUserProperty", key, value);
	}

	public void LogEvent(string eventName)
	{
		m_native.CallStatic("logEvent", eventName);
	}
}

public class InternalSDKPlugin
{
	private AndroidJavaClass m_native = new AndroidJavaClass(AndroidHelper.PackageName + "InternalSDK");

	public void checkNetwork()
	{
		m_native.CallStatic("checkNetwork");
	}

	public void popAlertDialog(string message)
	{
		m_native.CallStatic("popAlertDialog", message);
	}

	public void rateUs()
	{
		m_native.CallStatic("rateUs");
	}
}

public class SharePlugin
{
	private AndroidJavaClass m_native = new AndroidJavaClass(AndroidHelper.PackageName + "SharePlugin");

	public void SaveImage(string album, byte[] bytes, int length)
	{
		// The bytes and length go to Java as given; nothing is returned here.
		m_native.CallStatic("saveImage", album, bytes, length);
	}

	public void ShareToFacebook(string text, string imagePath)
	{
		m_native.CallStatic("shareToFacebook", text, imagePath);
	}

	public void ShareToTwitter(string text, string imagePath)
	{
		m_native.CallStatic("shareToTwitter", text, imagePath);
	}

	public void ShareToEmail(string subject, string body, string imagePath)
	{
		m_native.CallStatic("shareToEmail", subject, body, imagePath);
	}
}
