/*
 * After a short wait, loads the scene named by the static m_nextScene in place of the current one
 * and reports that name in lower case as the analytics "level" user property. A null or empty name
 * does nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement; 
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
namespace JALVETRO
{
public class TransitionSceneManager : MonoBehaviour
{


	public	GameObject	m_bgSprite;

	public	float		m_duration = 1f;
	public static string		m_nextScene;

	void Start ()
	{

		StartCoroutine ("GoNext");
	}
 
	void Update ()
	{
	}

	IEnumerator GoNext( )
	{
		yield return new WaitForSeconds (0.01f);

		
		if (!string.IsNullOrEmpty(m_nextScene)) {
			SceneManager.LoadSceneAsync (m_nextScene, LoadSceneMode.Single);

			if(!string.IsNullOrEmpty (m_nextScene))
			{
				PluginManager.Instance.analyticsPlugin.SetUserProperty ( "level" , m_nextScene.ToLower () );
			}
		}
		

	}





}
}
