using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Flour falling from a shaken sieve: the flour particle (the spoon's PourFlour) plays under
	/// the sieve until StopAnimation.
	/// </summary>
	public class FlourFall : MonoBehaviour
	{
		private Particle2DSystem m_particle;

		public void ShowAnimation()
		{
			if (m_particle == null)
			{
				GameObject particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourFlour") as GameObject);
				particle.transform.SetParent(transform, false);
				m_particle = particle.GetComponent<Particle2DSystem>();
				m_particle.sortingLayerName = "MakeFront";
			}
			m_particle.Play();
		}

		public void StopAnimation()
		{
			if (m_particle != null)
			{
				m_particle.Stop(false);
			}
		}
	}
}
