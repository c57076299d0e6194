/*
 * Central list of audio names plus small random pickers over them. Each picker builds its array at
 * call time and uses the int Random.Range, whose upper bound is exclusive, so every entry has an
 * equal chance. GetPath turns a name into a load path according to the audio manager's load mode.
 * The fields are mutable statics, so reassigning one changes what later picks return.
 */
using UnityEngine;

namespace JALVETRO
{
    public class SoundConifgs
    {

        public static string GreateChoice()
        {
            // Eight entries, indices 0 to 7. Because the array is made inside the method, the Vo_
            // fields are read at call time; a static field initializer placed above them would run
            // first in textual order and capture nulls.
            string[] strs = { Vo_great, Vo_great_choice, Vo_fabulous, Vo_nice, Vo_talented, Vo_good, Vo_yummy, Vo_delicious };
            int rang = Random.Range(0, strs.Length);
            return strs[rang];
        }
        public static string GoodJob()
        {
            // Eleven entries, six of them shared with GreateChoice, each picked with a chance of 1
            // in 11.
            string[] strs = { Vo_great, Vo_sweet, Vo_fabulous, Vo_nice, Vo_talented, Vo_good, Vo_yummy, Vo_delicious, Vo_good_job,Vo_beautiful,Vo_great_job };
            int rang = Random.Range(0, strs.Length);
            return strs[rang];
        }

        public static string SmellGood()
        {
            // Four entries. Vo_ah_ha also sits in AuHa and Vo_talented in the praise pickers, so
            // those lines can come from more than one call.
            string[] strs = { Vo_smells_so_good,Vo_yummy,Vo_ah_ha,Vo_talented };
            int rang = Random.Range(0, strs.Length);
            return strs[rang];
        }
        public static string AuHa()
        {
            string[] strs = { Vo_ah_ha,Vo_oh_yeah,Vo_uh_huh,Vo_yo_ho };
            int rang = Random.Range(0, strs.Length);
            return strs[rang];
        }
        public static string AuHa_Good()
        {
            // Range(0, 100) yields 0 to 99, and the values 41 to 99 are 59 of the 100. So AuHa is
            // chosen 59% of the time and GoodJob 41%, which GoodJob then splits evenly at about
            // 3.7% per line.
            if (Random.Range(0, 100) > 40)
            {
                return AuHa();
            }
            return GoodJob();
        }

        public static string GetPath(string name)
        {
            // Reads AudioManager.Instance on every call. StreamingAssets mode uses the name as
            // given; any other mode adds the audio folder and the .mp3 extension, so "make/ding"
            // becomes RootPath + "audio/make/ding.mp3". Nothing is inserted between RootPath and
            // the rest.
            if (AudioManager.Instance.loadPath == AudioManager.AudioLoadPath.StreamingAssets)
            {
                return AppConfigs.RootPath + name;
            }
            else
            {
                return AppConfigs.RootPath + "audio/" + name + ".mp3";
            }
        }

        public static string Loading()
        {
            // Three loading sounds, each with a chance of 1 in 3.
            string[] strs = { Sound_loading_1, Sound_loading_2, Sound_loading_3 };
            int rang = Random.Range(0, strs.Length);
            return strs[rang];
        }


        //bgm
        public static string Bgm_make = "bgm/bgm_make";
        public static string Bgm_make2 = "bgm/bgm_make2";
        public static string Bgm_home = "bgm/bgm_home";

        //base;
        public static string Sound_ClickBtn = "make/click_button";
        public static string Sound_Select = "base/select";
        public static string Sound_Unlock = "make/magic_effect";
        public static string Sound_reset = "base/reset";
        public static string Sound_next = "base/next";
        public static string Sound_previous = "base/previous";
        public static string Sound_Bite = "base/bite";
        public static string Sound_Camera = "base/camera";
        public static string Sound_Drink = "base/drink";
        public static string Sound_Eat_cream = "base/eat_cream";

        //make
        public static string Sound_plastic_bag = "make/plastic_bag";
        public static string Sound_bling = "make/bling";
        public static string Sound_sparkle_pop_bonus = "make/sparkle_pop_bonus";
        public static string Sound_bottle_open = "make/bottle_open";
        public static string Sound_alarm_warning = "make/alarm_warning";
        public static string Sound_bar_in = "make/bar_in";
        public static string Sound_bread_fall = "make/bread_fall";
        public static string Sound_click_button = "make/click_button";
        public static string Sound_clock_wind_up = "make/clock_wind_up";
        public static string Sound_cut_food = "make/cut_food";
        public static string Sound_ding = "make/ding";
        public static string Sound_drag_corn = "make/drag_corn";
        public static string Sound_egg_break = "make/egg_break";
        public static string Sound_fall_down = "make/fall_down";
        public static string Sound_fall_water = "make/fall_water";
        public static string Sound_freezer_running = "make/freezer_running";
        public static string Sound_hit_glass = "make/hit_glass";
        public static string Sound_ice_craking = "make/ice_craking";
        public static string Sound_ice_fall = "make/ice_fall";
        public static string Sound_liquid_hit = "make/liquid_hit";
        public static string Sound_liquid_mix = "make/liquid_mix";
        /// <summary>
        /// Read by Loading at each call, so reassigning any of these three changes what that picker
        /// returns.
        /// </summary>
        public static string Sound_loading_1 = "make/loading_1";
        public static string Sound_loading_2 = "make/loading_2";
        public static string Sound_loading_3 = "make/loading_3";
        public static string Sound_magic_effect = "make/magic_effect";
        public static string Sound_moving_glass = "make/moving_glass";
        public static string Sound_open_close_door_cone = "make/open_close_door_cone";
        public static string Sound_open_close_door = "make/open_close_door";
        public static string Sound_popup = "make/popup";
        public static string Sound_pour_cereal = "make/pour_cereal";
        public static string Sound_pour_corn_kernal = "make/pour_corn_kernal";
        public static string Sound_pour_flour = "make/pour_flour";
        public static string Sound_pouring_juice = "make/pouring_juice";
        public static string Sound_pouring_sauce = "make/pouring_sauce";
        public static string Sound_press_keyboard = "make/press_keyboard";
        public static string Sound_rolling_pin_fall = "make/rolling_pin_fall";
        public static string Sound_rolling_pin = "make/rolling_pin";
        public static string Sound_rubbing = "make/rubbing";
        public static string Sound_salt_shaker = "make/salt_shaker";
        public static string Sound_shake_bowl = "make/shake_bowl";
        public static string Sound_shake_sprinkles = "make/shake_sprinkles";
        public static string Sound_shake = "make/shake";
        public static string Sound_slide_sight = "make/slide_sight";
        public static string Sound_slushy_cup = "make/slushy_cup";
        public static string Sound_spoon_ice_cone = "make/spoon_ice_cone";
        public static string Sound_spoon_icecream = "make/spoon_icecream";
        public static string Sound_spoon = "make/spoon";
        public static string Sound_tool_slide = "make/tool_slide";
        public static string Sound_water_boiling = "make/water_boiling";
        public static string Sound_water_drop = "make/water_drop";
        public static string Sound_open_glass_cover = "make/open_glass_cover";
        public static string Sound_handeled_ice_crusher = "make/handeled_ice_crusher";
        public static string Sound_open_lid = "make/open_lid";
        public static string Sound_paper_tear = "make/paper_tear";
        public static string Sound_hit = "make/hit";
        public static string Sound_loading_decoration = "make/loading_decoration";
        public static string Sound_butter_spray = "make/butter_spray";
        public static string Sound_fire = "make/fire";
        public static string Sound_punch = "make/punch";
        public static string Sound_pull_plasticwrap = "make/pull_plasticwrap";
        public static string Sound_fry_food = "make/fry_food";
        public static string Sound_street_crowd = "make/street_crowd";
        public static string Sound_pouring_soda = "make/pouring_soda";
        public static string Sound_fire_loop = "make/fire_loop";
        public static string Sound_fire_loop2 = "make/fire_loop2";
        public static string Sound_frying_food = "make/frying_food";
        public static string Sound_knife = "make/knife";
        public static string Sound_claps = "make/claps";
        public static string Sound_burp = "make/burp";
        public static string Sound_spring = "make/spring";
        public static string Sound_spring2 = "make/spring2";
        public static string Sound_press = "make/press";
        public static string Sound_failure = "make/failure";
        public static string Sound_cutter = "make/cutter";
        public static string Sound_paper_drop = "make/paper_drop";
        public static string Sound_level_win = "make/level_win";
        public static string Sound_shop_door_bell = "make/shop_door_bell";


        //vo
        public static string Vo_home_them = "vo/home_them";
        public static string Vo_let_play = "vo/let_play";
        /// <summary>
        /// Numbered sets such as story1 to story6 and choose0 to choose4 are separate fields;
        /// nothing here indexes them by number, so each is reached by its own name.
        /// </summary>
        public static string Vo_story1 = "vo/story1";
        public static string Vo_story2 = "vo/story2";
        public static string Vo_story3 = "vo/story3";
        public static string Vo_story4 = "vo/story4";
        public static string Vo_story5 = "vo/story5";
        public static string Vo_story6 = "vo/story6";
        public static string Vo_icecream = "vo/icecream";
        public static string Vo_marshmallows_lovely = "vo/marshmallows_lovely";
        public static string Vo_see_all_cups = "vo/see_all_cups";
        public static string Vo_add_slushy_cup = "vo/add_slushy_cup";
        public static string Vo_dont_cut_fingers = "vo/dont_cut_fingers";
        public static string Vo_slushy_ready_soon = "vo/slushy_ready_soon";
        public static string Vo_pour_slushy_machine = "vo/pour_slushy_machine";
        public static string Vo_choose_candy_syrup = "vo/choose_candy_syrup";
        public static string Vo_add_coloring = "vo/add_coloring";
        public static string Vo_dont_forget_lid_on = "vo/dont_forget_lid_on";
        public static string Vo_choose_straw = "vo/choose_straw";
        public static string Vo_cut_fruits_first = "vo/cut_fruits_first";
        public static string Vo_lovely_sticks_choose = "vo/lovely_sticks_choose";
        public static string Vo_pour_mixture_corndog_maker = "vo/pour_mixture_corndog_maker";
        public static string Vo_which_sprinkles_favorite = "vo/which_sprinkles_favorite";
        public static string Vo_make_together = "vo/make_together";
        public static string Vo_choose0 = "vo/choose0";
        public static string Vo_choose1 = "vo/choose1";
        public static string Vo_choose2 = "vo/choose2";
        public static string Vo_choose3 = "vo/choose3";
        public static string Vo_choose4 = "vo/choose4";
        public static string Vo_springrolls = "vo/springrolls";
        public static string Vo_dimsum = "vo/dimsum";
        public static string Vo_dumplings = "vo/dumplings";
        public static string Vo_noodles = "vo/noodles";
        public static string Vo_fortune_cookies = "vo/fortune_cookies";
        public static string Vo_know_what_want = "vo/know_what_want";
        public static string Vo_small_explosion = "vo/small_explosion";
        public static string Vo_make_sticky_rice = "vo/make_sticky_rice";
        public static string Vo_make_noodles_machine = "vo/make_noodles_machine";
        public static string Vo_put_best_wishes = "vo/put_best_wishes";
        public static string Vo_try_again = "vo/try_again";
        public static string Vo_pour_icecream_mold = "vo/pour_icecream_mold";
        public static string Vo_make_icy_slushy_cream = "vo/make_icy_slushy_cream";
        public static string Vo_add_fluorescent_coloring = "vo/add_fluorescent_coloring";
        public static string Vo_add_it_cup = "vo/add_it_cup";
        public static string Vo_bake_food_30minutes = "vo/bake_food_30minutes";
        public static string Vo_cant_wait_try = "vo/cant_wait_try";
        public static string Vo_choose_foods_yummy = "vo/choose_foods_yummy";
        public static string Vo_delicious = "vo/delicious";
        public static string Vo_dye_cake_mixture_fluorescent = "vo/dye_cake_mixture_fluorescent";
        public static string Vo_fabulous = "vo/fabulous";
        public static string Vo_finish_pattern = "vo/finish_pattern";
        public static string Vo_glow_cupcake = "vo/glow_cupcake";
        /// <summary>
        /// Keeps the capital G as written; nothing in this class changes the case of a name.
        /// </summary>
        public static string Vo_Glow_dark_party = "vo/Glow_dark_party";
        public static string Vo_glow_icecream_lovely = "vo/glow_icecream_lovely";
        public static string Vo_glow_icecream = "vo/glow_icecream";
        public static string Vo_glow_milkshake = "vo/glow_milkshake";
        public static string Vo_beautiful = "vo/beautiful";
        public static string Vo_good_job = "vo/good_job";
        public static string Vo_good = "vo/good";
        public static string Vo_great_choice = "vo/great_choice";
        public static string Vo_great_job = "vo/great_job";
        public static string Vo_great = "vo/great";
        public static string Vo_how_make_desserts = "vo/how_make_desserts";
        public static string Vo_keep_stir_smooth = "vo/keep_stir_smooth";
        public static string Vo_keep_stir_even = "vo/keep_stir_even";
        public static string Vo_smells_so_good = "vo/smells_so_good";
        public static string Vo_nice = "vo/nice";
        public static string Vo_party_so_cool = "vo/party_so_cool";
        public static string Vo_pour_cake_mixture_cup = "vo/pour_cake_mixture_cup";
        public static string Vo_pour_icecream_mixture_mold = "vo/pour_icecream_mixture_mold";
        public static string Vo_sieve_flour = "vo/sieve_flour";
        public static string Vo_so_many_flavors = "vo/so_many_flavors";
        public static string Vo_start_new_flavor = "vo/start_new_flavor";
        public static string Vo_start_right_now = "vo/start_right_now";
        public static string Vo_such_glow_decorations = "vo/such_glow_decorations";
        public static string Vo_sweet = "vo/sweet";
        public static string Vo_talented = "vo/talented";
        public static string Vo_time_decorate = "vo/time_decorate";
        public static string Vo_try_automatic_mixer = "vo/try_automatic_mixer";
        public static string Vo_try_mini_processor = "vo/try_mini_processor";
        public static string Vo_well_done = "vo/well_done";
        public static string Vo_yummy = "vo/yummy";
        /// <summary>
        /// The four replies drawn by AuHa, each with a chance of 1 in 4, which through AuHa_Good's
        /// 59% share comes to about 14.75% each.
        /// </summary>
        public static string Vo_ah_ha = "vo/ah_ha";
        public static string Vo_oh_yeah = "vo/oh_yeah";
        public static string Vo_uh_huh = "vo/uh_huh";
        public static string Vo_yo_ho = "vo/yo_ho";
    }
}
