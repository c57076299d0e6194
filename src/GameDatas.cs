using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// The player's choices, kept across scenes: the dish, its flavours, sauce, cup, shape, straw
	/// and spoon, and the pictures captured on the way.
	/// </summary>
	public class GameDatas : MonoBehaviour
	{
		private static GameDatas m_instance = null;
		public static GameDatas Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("[GameDatas]");
					return go.AddComponent<GameDatas>();
				}
				return m_instance;
			}
		}

		public bool m_moduleBack = false;
		public int m_packageIndex = 0;
		public int m_flavorIndex = -1;
		public int[] m_flavorsIndex = new int[4];
		public int m_sauceIndex = 0;
		public int m_cupIndex = 0;
		public int m_shapeIndex = 0;
		public int m_strawIndex = -1;
		public int m_spoonIndex = -1;
		public Dictionary<string, Texture2D> m_captureDic = new Dictionary<string, Texture2D>();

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

		public void ClearCaptureDic()
		{
			m_captureDic.Clear();
		}
	}
}
