/*
 * Unless ads were removed by purchase, shows an ad, then replaces the current scene with the home
 * scene.
 */
using UnityEngine;
namespace JALVETRO
{
	public class LaunchLoading:MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{


			if(!PluginManager.Instance.IsAdRemovedByIAP)
			{
				PluginManager.Instance.adsPlugin.ShowAd(2722);
			}			
			MySceneManager.Instance.ReplaceScene("HomeScene",0.1f,false);
		}
	}
}
