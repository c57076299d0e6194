using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Loads pictures by path, from StreamingAssets or Resources, and keeps what it loaded so that
	/// GetAsset finds it later. DisposeAll forgets all but the assets marked cached.
	/// </summary>
	public class ResManager : MonoBehaviour
	{
		public enum AssetType
		{
			Sprite,
			Texture2D
		}

		public enum AssetPath
		{
			StreamingAssets,
			Resources
		}

		public class Asset
		{
			public string url;
			public AssetType type;
			public AssetPath path;
			public bool cached;
			public Texture2D texture;
			public Sprite sprite;

			public Asset(string url, AssetType type = AssetType.Sprite, AssetPath path = AssetPath.StreamingAssets, bool cached = false)
			{
				this.url = url;
				this.type = type;
				this.path = path;
				this.cached = cached;
			}
		}

		private static ResManager m_instance = null;
		public static ResManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					// Awake runs inside AddComponent on the new active object, so the returned
					// component has already made itself the instance.
					GameObject go = new GameObject("[ResManager]");
					return go.AddComponent<ResManager>();
				}
				return m_instance;
			}
		}

		private Dictionary<string, Asset> m_assets = new Dictionary<string, Asset>();

		void Awake()
		{
			if (m_instance != null)
			{
				// A second copy removes its whole GameObject, not just this component.
				Destroy(this.gameObject);
			}
			else
			{
				m_instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}

		private static string Key(string url, AssetPath path)
		{
			// Example: url "a/b.png" under Resources gives "Resources:a/b.png"; the same url under
			// StreamingAssets is a separate entry.
			return path + ":" + url;
		}

		public Asset GetAsset(string url, AssetPath path)
		{
			Asset asset;
			return m_assets.TryGetValue(Key(url, path), out asset) ? asset : null;
		}

		/// <summary>
		/// Answers at once when the asset is already loaded, otherwise when the load ends.
		/// </summary>
		public void LoadAsset(Asset asset, Action<Asset> onSuccess, Action<Asset> onFail = null)
		{
			Asset loaded = GetAsset(asset.url, asset.path);
			if (loaded != null)
			{
				// The caller's own Asset object receives the stored texture and sprite; its cached
				// flag is not written back.
				asset.texture = loaded.texture;
				asset.sprite = loaded.sprite;
				if (onSuccess != null)
				{
					onSuccess(asset);
				}
				return;
			}
			StartCoroutine(DoLoadAsset(asset, onSuccess, onFail));
		}

		private IEnumerator DoLoadAsset(Asset asset, Action<Asset> onSuccess, Action<Asset> onFail)
		{
			Texture2D texture = null;
			if (asset.path == AssetPath.Resources)
			{
				// Resources.Load wants the path without extension, so "a/b.png" becomes "a/b";
				// this branch never yields, so the callback fires before LoadAsset returns.
				texture = Resources.Load<Texture2D>(System.IO.Path.ChangeExtension(asset.url, null));
			}
			else
			{
				WWW www = new WWW("file://" + Application.streamingAssetsPath + "/" + asset.url);
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					texture = www.texture;
				}
			}
			if (texture == null)
			{
				if (onFail != null)
				{
					onFail(asset);
				}
				yield break;
			}
			asset.texture = texture;
			asset.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
			m_assets[Key(asset.url, asset.path)] = asset;
			if (onSuccess != null)
			{
				onSuccess(asset);
			}
		}

		public void DisposeAll()
		{
			// The keys are copied first because removing from the dictionary while enumerating it
			// throws.
			List<string> keys = new List<string>(m_assets.Keys);
			foreach (string key in keys)
			{
				if (!m_assets[key].cached)
				{
					m_assets.Remove(key);
				}
			}
		}
	}
}
