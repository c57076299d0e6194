/*
 * Builds the list of dumpling images to preload whenever the scene is enabled. The base OnEnable
 * runs first, and then the color, dough and tool image paths are added to m_preLoadPath.
 */
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
	public class DumplingScene : BasePageManager
	{
		protected override void OnEnable()
        {
            base.OnEnable();
			m_preLoadPath.Add("dumpling/color/1/down.png");
			m_preLoadPath.Add("dumpling/color/1/up.png");
			// Adds six numbered images each for color, drip, flow and dough, indexes 0 to 5. The
			// extra dough image 6 added afterwards completes dough 0 to 6.
			for (int i = 0; i < 6; ++i)
            {
				m_preLoadPath.Add("dumpling/color/1/" + i + ".png");
				m_preLoadPath.Add("dumpling/color/2/drip" + i + ".png");
				m_preLoadPath.Add("dumpling/color/2/flow" + i + ".png");
				
				m_preLoadPath.Add("dumpling/dough/dough/" + i + ".png");
			}
			m_preLoadPath.Add("dumpling/dough/dough/6.png");
			m_preLoadPath.Add("dumpling/tool/ice_bowl1.png");
			m_preLoadPath.Add("dumpling/tool/ice_bowl2.png");
			m_preLoadPath.Add("dumpling/tool/knife1.png");
			m_preLoadPath.Add("dumpling/tool/pan_water1.png");
			m_preLoadPath.Add("dumpling/tool/pan_water2.png");
			m_preLoadPath.Add("dumpling/tool/plate2_1.png");
			m_preLoadPath.Add("dumpling/tool/plate2_2.png");
			m_preLoadPath.Add("dumpling/tool/sieve_flour2_down.png");
			m_preLoadPath.Add("dumpling/tool/sieve_flour2_up.png");
			m_preLoadPath.Add("dumpling/tool/spoon_down.png");
			m_preLoadPath.Add("dumpling/tool/spoon_up.png");
			m_preLoadPath.Add("dumpling/tool/spoon1.png");
			m_preLoadPath.Add("dumpling/tool/stick.png");
		}
	}
}
