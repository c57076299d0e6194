/*
 * Queues the image paths of the dumpling-making scene for preloading whenever the page manager is
 * enabled. That is 58 paths in all: the colors and dough, the wrappers and finished dumplings, the
 * machine, the filling tools, the steamer, the oven timer and the sauce plates.
 */
using UnityEngine;

namespace JALVETRO {
    public class DimsumScene : BasePageManager
    {
        protected override void OnEnable()
        {
            base.OnEnable();

            // Six colors times four images each gives 24 paths.
            for(var i = 0; i < 6;i++)
            {
                m_preLoadPath.Add("dimsum/1/color" + (i + 1) + "_bottle1.png");
                m_preLoadPath.Add("dimsum/1/color" + (i + 1) + "_bottle2.png");
                m_preLoadPath.Add("dimsum/1/color" + (i + 1) + ".png");
                m_preLoadPath.Add("dimsum/1/dough" + (i + 1) + ".png");
            }
            m_preLoadPath.Add("dimsum/1/dough.png");
            // Indexes 0 to 6 cover the dumpling images that DecorateDimsumLayer loads as flavor
            // index + 1.
            for(var i = 0; i < 7; i++)
            {
                m_preLoadPath.Add("dimsum/1/wrapper" + (i) + ".png");
                m_preLoadPath.Add("dimsum/3/dumpling" + (i) + "_5.png");
            }
            m_preLoadPath.Add("dimsum/1/machine0.png");
            m_preLoadPath.Add("dimsum/1/machine1.png");
            m_preLoadPath.Add("dimsum/1/machine2.png");
            m_preLoadPath.Add("dimsum/1/on.png");

            m_preLoadPath.Add("dimsum/2/board.png");
            m_preLoadPath.Add("dimsum/2/bowl_filling.png");
            m_preLoadPath.Add("dimsum/2/bowl0.png");
            m_preLoadPath.Add("dimsum/2/bowl1.png");
            m_preLoadPath.Add("dimsum/2/spoon1.png");
            m_preLoadPath.Add("dimsum/2/spoon2.png");

            m_preLoadPath.Add("dimsum/3/pot.png");
            m_preLoadPath.Add("dimsum/3/steamer0.png");
            m_preLoadPath.Add("dimsum/3/steamer1.png");
            m_preLoadPath.Add("dimsum/3/steve.png");

            m_preLoadPath.Add("tool/oven/frame.png");
            m_preLoadPath.Add("tool/oven/k_time.png");
            m_preLoadPath.Add("tool/oven/knob.png");

            m_preLoadPath.Add("decoration/sauce/sauce_plate0.png");
            m_preLoadPath.Add("decoration/sauce/sauce_plate1.png");
        }
    }

}
