using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Reports the part of the game the player enters to analytics.
	/// </summary>
	public class ModuleManager : MonoBehaviour
	{
		private static ModuleManager m_instance = null;
		public static ModuleManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("[ModuleManager]");
					return go.AddComponent<ModuleManager>();
				}
				return m_instance;
			}
		}

		void Awake()
		{
			if (m_instance != null)
			{
				Destroy(this.gameObject);
			}
			else
			{
				m_instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}

		/// <summary>
		/// With showAds, entering the module also offers an interstitial.
		/// </summary>
		public void EnterModule(string moduleName, bool showAds = false)
		{
			PluginManager.Instance.analyticsPlugin.SetUserProperty("module", moduleName);
			if (showAds)
			{
				MyGlobalManager.Instance.ShowInterstitialAds();
			}
		}
	}
}
