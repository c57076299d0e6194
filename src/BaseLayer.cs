/*
 * Base for one step layer of a page. On enable it finds the game UI and the page manager, then
 * calls OnStart, and on disable it calls OnEnd. At start it loads every m_preLoadPath entry under
 * the root path and calls PreloadFinished once all of them have finished, loaded or failed.
 * Subclasses override the hooks and call OnNextStep or GoBack to move through the page's steps.
 */
using JALVETRO;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO{

	public class BaseLayer : MonoBehaviour
	{

		protected List<string> m_preLoadPath = new List<string> ();
		protected GameObject m_canvas ;
		public GameUIManager m_gameUI;
		public BasePageManager m_sceneManager;
		protected int m_preLoadCount;
		string searchPath = string.Empty;
		// Use this for initialization
		protected virtual void Start(){
			searchPath = AppConfigs.RootPath;
			// Entries must be added before this runs, because an empty list finishes at once.
			if(m_preLoadPath.Count == 0){
				PreloadFinished();
				return;
			}
			foreach (var item in m_preLoadPath) {
				string path = item;
				path = searchPath +path;
				StartCoroutine(LoadAsset(path));
			}
		}

		// Update is called once per frame
		void Update ()
		{
		
		}

		/// <summary>
		/// Unity calls OnEnable before Start, so OnStart runs before any preload request is made.
		/// </summary>
		protected virtual void OnEnable(){
			if (m_gameUI == null) {
				m_canvas = GameObject.Find ("/Canvas");
				m_gameUI = m_canvas.transform.Find ("GameUILayer").GetComponent<GameUIManager>();
			}
			if (m_sceneManager == null) {
				GameObject go = GameObject.Find ("/GameLayer");
				if(go){
					m_sceneManager = go.GetComponent<BasePageManager> ();
				}
			}
			OnStart ();
		}



		protected virtual void OnDisable(){
			OnEnd ();
		}


		protected virtual void PreloadFinished(){

		}

		/// <summary>
		/// Loads one sprite without touching the preload counter and only logs failures.
		/// </summary>
		protected void LoadAssetURL(string path){
			string prefabPath = path;
			prefabPath = searchPath +prefabPath;
			ResManager.Instance.LoadAsset (new ResManager.Asset (prefabPath, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), 
				(ResManager.Asset asset) => {
				}, (ResManager.Asset asset) => {
					Debug.LogError("=============failed=="+asset.url);
				});

		}

		/// <summary>
		/// These loads go through LoadAsset, so their completions also add to m_preLoadCount.
		/// </summary>
		protected void LoadAssets(string[] urls){
			foreach (var item in urls) {
				string path = item;
				path = searchPath +path;
				StartCoroutine(LoadAsset(path));
			}
		}

		System.Collections.IEnumerator LoadAsset(string url){
			ResManager.Instance.LoadAsset (new ResManager.Asset (url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), 
				(ResManager.Asset asset) => {
					m_preLoadCount ++;
					// Success and failure both count, so with three paths PreloadFinished fires on
					// the third callback of either kind.
					if(m_preLoadCount == m_preLoadPath.Count){
						PreloadFinished();
					}
				}, (ResManager.Asset asset) => {
					m_preLoadCount ++;
					if(m_preLoadCount == m_preLoadPath.Count){
						PreloadFinished();
					}
					Debug.LogError("=============failed=="+asset.url);
				});
			yield return true;
		}
		protected virtual void OnNextStep(float delay = 1, int step = -1){
			m_sceneManager.FinishByStep (delay,step);
		}

		protected virtual void GoBack(){
			m_sceneManager.GoBack ();
		}

		protected virtual void OnStart(){

		}

		protected virtual void OnEnd(){

		}
		protected virtual void OnGameUIClick(GameObject go){

		}

		System.Collections.IEnumerator StartDelay(float delay){
			yield return new WaitForSeconds (delay);
			OnStart ();
		}
	}
}
