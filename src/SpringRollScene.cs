/*
 * Adds the spring-roll scene's image paths to m_preLoadPath when the page is enabled, after
 * base.OnEnable has run. The paths cover ingredients, batter, frying, rolling, tools and sauce
 * plates. Several groups are built in loops from numbered file names, and some paths appear more
 * than once in the list.
 */
using UnityEngine;

namespace JALVETRO {
	public class SpringRollScene : BasePageManager {

		public SpringRollScene(){
		}
		protected override void OnEnable () {
			base.OnEnable ();
			
			m_preLoadPath.Add ("Ingredient/bowl1_0.png");
			m_preLoadPath.Add ("Ingredient/bowl1_1.png");
			m_preLoadPath.Add ("Ingredient/bowl1_shadow.png");

			m_preLoadPath.Add ("Ingredient/salt0.png");

			m_preLoadPath.Add ("Ingredient/kettle0.png");
			m_preLoadPath.Add ("Ingredient/kettle1.png");

			m_preLoadPath.Add ("Ingredient/flour0.png");
			m_preLoadPath.Add ("Ingredient/flour_spoon.png");
			m_preLoadPath.Add ("Ingredient/flour_spoon1.png");

			m_preLoadPath.Add ("Ingredient/sieve0.png");
			m_preLoadPath.Add ("Ingredient/sieve1.png");
			// Adds sieve_flour1.png through sieve_flour5.png.
			for(int i=0;i<5;++i){
				m_preLoadPath.Add ("Ingredient/inbowl/sieve_flour"+(i+1)+".png");
			}

			m_preLoadPath.Add ("Ingredient/inbowl/water1.png");


			m_preLoadPath.Add ("1springrolls/tools/baking_pan0.png");


			m_preLoadPath.Add ("Ingredient/bowl1_0.png");
			m_preLoadPath.Add ("Ingredient/bowl1_1.png");

			// Batter frames are numbered from 1 (batter1 to batter4), while the peel frames below
			// start at 0 (peel0 to peel3).
			for(int i=0;i<4;++i){
				m_preLoadPath.Add ("1springrolls/batter/batter"+(i+1)+".png");
			}
			for(int i=0;i<4;++i){
				m_preLoadPath.Add ("1springrolls/batter/peel"+i+".png");
			}
			m_preLoadPath.Add ("1springrolls/fry/bubble2.png");
			m_preLoadPath.Add ("1springrolls/fry/dry1.png");
			m_preLoadPath.Add ("1springrolls/fry/dry2.png");
			m_preLoadPath.Add ("1springrolls/fry/dry3.png");
			m_preLoadPath.Add ("1springrolls/fry/pot2_oil1.png");
			m_preLoadPath.Add ("1springrolls/fry/pot2_oil2.png");
			m_preLoadPath.Add ("1springrolls/fry/spring_roll.png");

			m_preLoadPath.Add ("1springrolls/rolling/food_plate.png");
			m_preLoadPath.Add ("1springrolls/rolling/rolling0.png");
			// Eight paths, two per rolling stage: rolling1_0, rolling1_1, up to rolling4_1.
			for (int j = 0; j < 4; ++j) {
				for (int i = 0; i < 2; ++i) {
					m_preLoadPath.Add ("1springrolls/rolling/rolling" + (j + 1) + "_" + i + ".png");
				}
			}

			m_preLoadPath.Add ("1springrolls/tools/baking_pan0.png");
			m_preLoadPath.Add ("1springrolls/tools/baking_pan1.png");
			m_preLoadPath.Add ("1springrolls/tools/board.png");
			m_preLoadPath.Add ("1springrolls/tools/fire.png");
			m_preLoadPath.Add ("1springrolls/tools/plate.png");
			m_preLoadPath.Add ("1springrolls/tools/pot.png");
			m_preLoadPath.Add ("1springrolls/tools/spoon_batter.png");
			m_preLoadPath.Add ("1springrolls/tools/spoon.png");
			m_preLoadPath.Add ("1springrolls/tools/stick_batter.png");
			m_preLoadPath.Add ("1springrolls/tools/stick.png");
			m_preLoadPath.Add ("1springrolls/tools/stove.png");
			m_preLoadPath.Add ("1springrolls/tools/temperature_button0_1.png");
			m_preLoadPath.Add ("1springrolls/tools/temperature_button0.png");


			// The plain sauce plates; the per-index sauce images are loaded by path in the eat
			// layer instead.
			m_preLoadPath.Add ("decoration/sauce/sauce_plate0.png");
			m_preLoadPath.Add ("decoration/sauce/sauce_plate1.png");

		}



	}
}
