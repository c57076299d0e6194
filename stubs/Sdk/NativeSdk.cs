// Plain stand-in of the native ads / in-app purchase / analytics SDK that PluginManager talks to
// through AndroidJavaClass. It answers as the SDK does on a device with no connection, no ad to
// show and nothing bought: purchases fail (unpaid), restores find nothing, ads are not available,
// the network check says there is no connection. Its answers reach the game as the SDK's do: as
// messages sent to the PluginManager object on a later frame. Only a test's own call sets
// otherwise (networkAvailable, adAvailable, Report).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sdk
{
	public static class NativeSdk
	{
		const string Receiver = "/PluginManager";
		static readonly List<KeyValuePair<string, string>> s_outbox = new List<KeyValuePair<string, string>>();

		public static bool networkAvailable;
		public static bool adAvailable;
		public static bool permissionGranted = true;

		// Sends a message to PluginManager as the SDK does (OnPurchaseSuccess, OnRewarded, OnAdsCollapsed ...).
		public static void Report(string method, string message)
		{
			s_outbox.Add(new KeyValuePair<string, string>(method, message));
		}

		internal static void Reset()
		{
			s_outbox.Clear();
			networkAvailable = adAvailable = false;
			permissionGranted = true;
		}

		internal static void Deliver()
		{
			var due = s_outbox.ToList();
			s_outbox.Clear();
			foreach (var m in due)
			{
				GameObject receiver = GameObject.Find(Receiver);
				if (receiver != null) receiver.SendMessage(m.Key, m.Value);
			}
		}

		internal static object GetStatic(string className, string field)
		{
			if (className.EndsWith("IapManager") && field == "platformCode") return 32;
			throw new ArgumentException("No static field " + className + "." + field);
		}

		internal static object Call(string className, string method, object[] args)
		{
			string cls = className.Substring(className.LastIndexOf('.') + 1);
			Debug.Log("SDK: " + cls + "." + method + "(" + string.Join(", ", args.Select(a => a is byte[] ? "<" + ((byte[])a).Length + " bytes>" : a)) + ")");
			string adType = args.Length > 0 ? "{\"ad_type\":\"" + args[0] + "\"}" : "";
			switch (cls + "." + method)
			{
				case "AdsManager.showAd":
					Report(adAvailable ? "OnAdsExpanded" : "OnAdsFailed", adType);
					return adAvailable;
				case "AdsManager.isRewardReady":
					return adAvailable;
				case "IapManager.purchase":
					Report("OnPurchaseFailed", (string)args[0]);
					return null;
				case "IapManager.restore":
					Report("OnNoRestore", "");
					return null;
				case "InternalSDK.checkNetwork":
					Report("OnNetworkIsReady", networkAvailable ? "1" : "0");
					return null;
				case "SharePlugin.saveImage":
					Report("OnSaveImageSuccessed", "");
					return null;
				case "SharePlugin.shareToFacebook":
				case "SharePlugin.shareToTwitter":
				case "SharePlugin.shareToEmail":
					Report(networkAvailable ? "OnShareSuccessed" : "OnShareFailed", "");
					return null;
				case "PermissionManager.requestPermission":
					Report(permissionGranted ? "onPermissionGranted" : "onPermissionDenied", (string)args[0]);
					return null;
			}
			return null;
		}
	}
}
