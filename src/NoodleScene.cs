/*
 * Adds the noodle scene's images to m_preLoadPath after the base OnEnable runs.
 */
using UnityEngine;
using DG.Tweening;
using JALVETRO;

namespace JALVETRO
{
    public class NoodleScene : BasePageManager
    {
        protected override void OnEnable()
        {
            base.OnEnable();


            for (int i = 0; i < 8; i++)
            {
                // Dough images for indices 0 to 7, the noodles/dough/ images that MakeNoodleLayer
                // picks by flavor tag.
                m_preLoadPath.Add("noodles/dough/" + i + ".png");                
            }
            // The machine and tool images follow the doughs in the list.
            m_preLoadPath.Add("noodles/machine/btn_button_green.png");
            m_preLoadPath.Add("noodles/machine/btn_button_red.png");
            m_preLoadPath.Add("noodles/machine/machine_down.png");
            m_preLoadPath.Add("noodles/machine/machine_up.png");
            m_preLoadPath.Add("noodles/tool/bowl_down.png");
            m_preLoadPath.Add("noodles/tool/bowl_up.png");
            m_preLoadPath.Add("noodles/tool/plate.png");
            m_preLoadPath.Add("noodles/tool/plate2_2.png");
            m_preLoadPath.Add("noodles/tool/shadow.png");
            m_preLoadPath.Add("noodles/tool/sieve_shadow.png");
            m_preLoadPath.Add("noodles/tool/water1.png");

        }
    }

}
