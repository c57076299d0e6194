using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
	/// <summary>
	/// Shows the picture at url (under StreamingAssets) on this object's SpriteRenderer or Image,
	/// once ResManager has loaded it.
	/// </summary>
	public class DynamicAsset : MonoBehaviour
	{
		[SerializeField]
		private string m_url;

		// A copy of an object keeps its picture's url and shows it again.
		void Awake()
		{
			if (!string.IsNullOrEmpty(m_url))
			{
				url = m_url;
			}
		}

		public string url
		{
			get { return m_url; }
			set
			{
				m_url = value;
				string requested = value;
				ResManager.Instance.LoadAsset(new ResManager.Asset(value), delegate (ResManager.Asset asset)
				{
					if (this == null || m_url != requested)
					{
						return;
					}
					SpriteRenderer sprite = GetComponent<SpriteRenderer>();
					if (sprite != null)
					{
						sprite.sprite = asset.sprite;
					}
					Image image = GetComponent<Image>();
					if (image != null)
					{
						image.sprite = asset.sprite;
					}
				});
			}
		}
	}
}
