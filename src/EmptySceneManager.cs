using UnityEngine;
using UnityEngine.SceneManagement; 
namespace JALVETRO
{
public class EmptySceneManager : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			// Loaded additively, so this empty scene stays loaded underneath the launch page.
			SceneManager.LoadSceneAsync ( "LaunchPage", LoadSceneMode.Additive  ) ;
		}
		
		// Update is called once per frame
		void Update ()
		{
		
		}
	}
}
