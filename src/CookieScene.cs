/*
 * On enable, after the base setup, queues the image paths for the cookie steps to preload: bowls,
 * butter, flour and sieve, boards and cutters, oven, pot, syrup bowl and plates. It has no other
 * behaviour.
 */
using UnityEngine;
using JALVETRO;

namespace JALVETRO{
public class CookieScene : BasePageManager {
  
    protected override void OnEnable() {
        base.OnEnable();

        m_preLoadPath.Add("cookie/tool/bowl1_0.png");
        m_preLoadPath.Add("cookie/tool/bowl1_1.png");
        m_preLoadPath.Add("cookie/tool/bowl1_shadow.png");
        m_preLoadPath.Add("Ingredient/kettle0.png");
        m_preLoadPath.Add("Ingredient/sugar.png");
        m_preLoadPath.Add("cookie/syrup/icon/plate.png");
        // Adds butter0 to butter4 and their in-bowl versions, ten paths in total.
        for (int i = 0;i<5;i++){
             m_preLoadPath.Add("Ingredient/butter"+i+".png");
             m_preLoadPath.Add("Ingredient/inbowl/bowl_butter"+i+".png");   
        }
        // The sieve images are numbered from 1, so i+1 gives sieve_flour1 through sieve_flour5.
        for (int i=0;i<5;i++){
            m_preLoadPath.Add("Ingredient/inbowl/sieve_flour"+(i+1)+".png");   
        }
        m_preLoadPath.Add("Ingredient/inbowl/water1.png");   
        m_preLoadPath.Add("Ingredient/flour_bag0.png");   
        m_preLoadPath.Add("Ingredient/aluminum_flour_scoop1.png");   
        m_preLoadPath.Add("Ingredient/aluminum_flour_scoop0.png");   
        m_preLoadPath.Add("Ingredient/sieve0.png");   
        m_preLoadPath.Add("Ingredient/sieve1.png");
        m_preLoadPath.Add("Ingredient/flour_bag1.png");
        m_preLoadPath.Add("Ingredient/flour.png");
        m_preLoadPath.Add("");
        m_preLoadPath.Add("dumpling/color/1/down.png");
        m_preLoadPath.Add("dumpling/color/1/up.png");
        m_preLoadPath.Add("cookie/tool/board.png");
        m_preLoadPath.Add("dumpling/tool/stick.png");
        m_preLoadPath.Add("cookie/tool/round_shape.png");
        m_preLoadPath.Add("cookie/tool/chopping_board.png");
        m_preLoadPath.Add("cookie/tool/cup0.png");
        m_preLoadPath.Add("cookie/tool/oven1.png");
        m_preLoadPath.Add("cookie/tool/oven1_0.png");
        // These six oven2 paths match the ones BakeCookieLayer queues in its own OnStart.
        m_preLoadPath.Add("tool/oven2/oven.png");
        m_preLoadPath.Add("tool/oven2/oven_door.png");
        m_preLoadPath.Add("tool/oven2/oven_btn_1.png");
        m_preLoadPath.Add("tool/oven2/oven_btn_2.png");
        m_preLoadPath.Add("tool/oven2/oven3.png");
        m_preLoadPath.Add("tool/oven2/oven_btn.png");
        m_preLoadPath.Add("cookie/tool/pot2.png");
        m_preLoadPath.Add("cookie/tool/light2.png");
        m_preLoadPath.Add("cookie/tool/pot.png");
        m_preLoadPath.Add("cookie/tool/spoon1.png");
        m_preLoadPath.Add("cookie/syrup/wet/bowl_down.png");
        m_preLoadPath.Add("cookie/syrup/wet/bowl_up.png");
        m_preLoadPath.Add("cookie/dec/scrip/0.png");
        m_preLoadPath.Add("cookie/tool/plat0.png");
        m_preLoadPath.Add("cookie/tool/plat.png");
        // The plate is also queued by CookieEatLayer in its OnStart.
        m_preLoadPath.Add("cookie/tool/plate.png");
    }
}
}
