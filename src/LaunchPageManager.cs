/*
 * Runs the launch page as a coroutine: it caps the frame rate at 60, turns off multi-touch, hides
 * the first loading object, and initialises unlock and guide state around a 0.12 s wait. It then
 * restores the saved audio setting, configures the audio manager and queues the loading sounds.
 * Only when the network check callback fires does it wait five seconds and load the home scene in
 * place of this one.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement; 
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;


namespace JALVETRO
{



public class LaunchPageManager : MonoBehaviour
{
	public	GameObject[]	m_loadings ;

		[Header("Other")]
		[Range(0.1f , 1f)]
		public float bgVolume = 1.0f ;

	IEnumerator	Start () {

			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;
			m_loadings[0].SetActive ( false );


			UnlockManager.instance.Init ();
			yield	return new WaitForSeconds (0.12f);
			GuideManager.Instance.init ();

			// The saved int, 1 when never stored, becomes the global listener volume, so a stored
			// 0 mutes all audio.
			AudioListener.volume = PlayerPrefs.GetInt("audio",1);
			
			AudioManager.Instance.bgMusicVolume = bgVolume;
			AudioManager.Instance.searchPath = AppConfigs.RootPath;
			
			AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_loading_1 , 1f , 0.2f );
			AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_loading_2 , 1f , 0.4f );
			AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_loading_3 , 1f , 0.6f );
			AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_loading_decoration , 1f , 0.8f );
			AudioManager.Instance.PlaySoundEffect ( SoundConifgs.Sound_loading_decoration , 1f , 1.5f );
			
			PluginManager.Instance.AddNetworkCheckCallBack ( (string obj) => {
				StartCoroutine ( LoadNextScene ( "HomeScene" ) );
			} );


	}

	IEnumerator LoadNextScene( string nextScene)
	{
		yield return new WaitForSeconds ( 5f );	
		
		SceneManager.LoadSceneAsync ( nextScene , LoadSceneMode.Single );
	}

}
}
