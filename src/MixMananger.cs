using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	/// <summary>
	/// The stirring of a container's food. Every DoMix is one stroke. Every m_mixSpeed strokes
	/// start the next of m_mixNumbs steps: step n shows m_mixPath + (m_mixStartIndex + n) + ".png"
	/// over m_mixture and is reported; the last stroke reports the finish.
	/// </summary>
	public class MixMananger : MonoBehaviour
	{
		public int m_mixStartIndex;
		public int m_mixNumbs;
		public int m_mixSpeed;
		/// <summary>
		/// Degrees the mixture turns on each stroke.
		/// </summary>
		public float m_mixRotateSpeed;
		public string m_mixPath;
		public GameObject m_mixture;
		public Material m_material;
		public string m_mixtureOrderLayer = "Default";

		public System.Action onMixFinishEvent;
		public System.Action<int> onMixCallbackEvent;

		private int m_mixCurrentCount;
		private int m_mixStep;

		public int mixCurrentCount
		{
			get { return m_mixCurrentCount; }
		}

		private static MixMananger m_instance = null;
		public static MixMananger Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("[MixMananger]");
					return go.AddComponent<MixMananger>();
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
		/// Forgets the last dish's stirring: every setting, handler and count.
		/// </summary>
		public void Reset()
		{
			m_mixStartIndex = 0;
			m_mixNumbs = 0;
			m_mixSpeed = 0;
			m_mixRotateSpeed = 0;
			m_mixPath = null;
			m_mixture = null;
			m_material = null;
			m_mixtureOrderLayer = "Default";
			onMixFinishEvent = null;
			onMixCallbackEvent = null;
			m_mixCurrentCount = 0;
			m_mixStep = 0;
		}

		/// <summary>
		/// One stroke. first marks the stroke that starts the stirring: the food already in the
		/// mixture is the unmixed food, and the first mix image takes its place.
		/// </summary>
		public void DoMix(bool first = false)
		{
			int total = m_mixNumbs * m_mixSpeed;
			if (m_mixCurrentCount >= total)
			{
				return;
			}
			m_mixCurrentCount++;
			if (m_mixRotateSpeed != 0)
			{
				m_mixture.transform.Rotate(new Vector3(0, 0, m_mixRotateSpeed));
			}
			int step = (m_mixCurrentCount - 1) / m_mixSpeed + 1;
			if (step != m_mixStep)
			{
				m_mixStep = step;
				if (!string.IsNullOrEmpty(m_mixPath))
				{
					ShowMixture(first && step == 1);
				}
				if (onMixCallbackEvent != null)
				{
					onMixCallbackEvent(step);
				}
			}
			if (m_mixCurrentCount == total && onMixFinishEvent != null)
			{
				onMixFinishEvent();
			}
		}

		private void ShowMixture(bool replace)
		{
			Transform root = m_mixture.transform;
			int order = 0;
			foreach (Transform food in root)
			{
				SpriteRenderer sprite = food.GetComponent<SpriteRenderer>();
				if (sprite == null)
				{
					continue;
				}
				order = Mathf.Max(order, sprite.sortingOrder);
				if (replace)
				{
					GameObject old = food.gameObject;
					sprite.DOKill();
					sprite.DOFade(0, 1).OnComplete(() =>
					{
						Destroy(old);
					});
				}
			}
			GameObject mixture = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
			mixture.transform.SetParent(root, false);
			SpriteRenderer renderer = mixture.GetComponent<SpriteRenderer>();
			if (m_material != null)
			{
				renderer.material = m_material;
			}
			renderer.sortingLayerName = m_mixtureOrderLayer;
			renderer.sortingOrder = order + 1;
			Color color = renderer.color;
			color.a = 0;
			renderer.color = color;
			renderer.DOFade(1, 1);
			mixture.GetComponent<DynamicAsset>().url = m_mixPath + (m_mixStartIndex + m_mixStep) + ".png";
		}
	}
}
