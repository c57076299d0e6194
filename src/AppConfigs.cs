/*
 * Holds static settings: the Resources path prefix, three sets of in-app product IDs, and
 * user-facing message strings. The Iapid_* properties choose one ID set by calling getPlatformCode
 * on every read, so nothing is cached. Inside the Unity editor, getPlatformCode answers Google
 * Play; on a device it reads an integer code from an Android-side object and maps it to a store.
 * Purchase handling compares incoming store IDs against these properties, so a purchased ID is
 * recognised only if it equals one of these strings exactly.
 */
using UnityEngine;

namespace JALVETRO
{
    public class AppConfigs
    {
       public static string RootName = "JALVETRO";

       /// <summary>
       /// Added in front of every Resources.Load path, so prefabs live under Resources/JALVETRO/.
       /// </summary>
       public static string RootPath = "JALVETRO/";

        //内购商品名称
        public static string ios_full_version = "com.studioc.chinesefoodpuppyyear.unlockall";
        public static string ios_all_food = "com.studioc.chinesefoodpuppyyear.food";
        public static string ios_all_decoration = "com.studioc.chinesefoodpuppyyear.decorations";
        public static string ios_no_ads = "com.studioc.chinesefoodpuppyyear.noads";

        /// <summary>
        /// Google Play IDs, returned whenever getPlatformCode yields Unity_GOOGLEPLAY, which
        /// includes every run inside the editor.
        /// </summary>
        public static string gp_full_version = "com.studioa.chinese_food_puppy.unlockall";
        public static string gp_all_food = "com.studioa.chinese_food_puppy.food";
        public static string gp_all_decoration = "com.studioa.chinese_food_puppy.decorations";
        public static string gp_no_ads = "com.studioa.chinese_food_puppy.noads";

        /// <summary>
        /// Amazon IDs, chosen only when the Android side reports platform code 33.
        /// </summary>
        public static string amazon_full_version = "com.studioa.school_lunchmaker.unlockall";
        public static string amazon_all_food = "com.studioa.school_lunchmaker.food";
        public static string amazon_all_decoration = "com.studioa.school_lunchmaker.deocrations";
        public static string amazon_no_ads = "com.studioa.school_lunchmaker.noads";

        public const string Privacy_Url = "http://www.studiob.example/privacy-policy/";

        /// <summary>
        /// Alert texts shown through the platform dialog; for example, LockIcon shows
        /// Net_NotAvailable2 when an ad unlock is tried without a network.
        /// </summary>
        public const string Video_NotAvailable = " Sorry! There is no video clip available.";
        public const string Net_NotAvailable = "Sorry! There is problem with internet connection, please try it later.";
        public const string Net_NotAvailable2 = "Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.";
        public const string Coins_NotEnough = "Sorry, you don't have enough coins!Keep playing to earn more coins.";//硬币弹窗文本

        public const string GoMap_tips = "Are you sure you want to return to the map?";
        public const string SkipLevel_tips = "You have not used all of the tools! Are you sure you want to skip current level? ";
        public const string UnlockDayByVideo = "You didn't finish the previous level.Do you want to watch the video to unlock this level?";


        /// <summary>
        /// Each read calls getPlatformCode, so on a device every access queries the Android object
        /// and logs the code. Example: code 33 maps to Unity_AMAZON, so this returns
        /// amazon_all_food. The final return only covers a value outside the three named types.
        /// </summary>
        public static string Iapid_food
        {
            get 
            {
                PlatFormType type = getPlatformCode();
                
                if (type == PlatFormType.Unity_IOS)
                {
                    return ios_all_food;
                }
                else if(type == PlatFormType.Unity_GOOGLEPLAY)
                {
                    return gp_all_food;
                }
                else if(type == PlatFormType.Unity_AMAZON)
                {
                    return amazon_all_food;
                }
                
                return ios_all_food;

            }
        }

        

        /// <summary>
        /// Same store selection as Iapid_food, applied to the decoration IDs.
        /// </summary>
        public static string Iapid_decoration
        {
            get
            {
                PlatFormType type = getPlatformCode();
                if (type == PlatFormType.Unity_IOS)
                {
                    return ios_all_decoration;
                }
                else if (type == PlatFormType.Unity_GOOGLEPLAY)
                {
                    return gp_all_decoration;
                }
                else if (type == PlatFormType.Unity_AMAZON)
                {
                    return amazon_all_decoration;
                }

                return ios_all_decoration;
            }
        }

        

        /// <summary>
        /// Same store selection, applied to the no-ads IDs.
        /// </summary>
        public static string Iapid_ads
        {
            get 
            {
                PlatFormType type = getPlatformCode();
                if (type == PlatFormType.Unity_IOS)
                {
                    return ios_no_ads;
                }
                else if (type == PlatFormType.Unity_GOOGLEPLAY)
                {
                    return gp_no_ads;
                }
                else if (type == PlatFormType.Unity_AMAZON)
                {
                    return amazon_no_ads;
                }
                return ios_no_ads;
            }
        }



        /// <summary>
        /// Same store selection for the unlock-all IDs; purchase handling treats this ID as both
        /// unlocking everything and removing ads.
        /// </summary>
        public static string Iapid_unlockall
        {
            get
            {
                PlatFormType type = getPlatformCode();
                if (type == PlatFormType.Unity_IOS)
                {
                    return ios_full_version;
                }
                else if (type == PlatFormType.Unity_GOOGLEPLAY)
                {
                    return gp_full_version;
                }
                else if (type == PlatFormType.Unity_AMAZON)
                {
                    return amazon_full_version;
                }
                return ios_full_version;
            }
        }


        /// <summary>
        /// In the editor on macOS or Windows, this returns Google Play without touching native
        /// code. Otherwise it reads the static int platformCode from the object that
        /// AndroidHelper.getIapManagerAndroidObject returns. Code 32 maps to Google Play and 33 to
        /// Amazon.
        /// </summary>
        public static PlatFormType getPlatformCode()
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                return PlatFormType.Unity_GOOGLEPLAY;
            }
            int platform = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
            Debug.Log("platformCode---------->" + platform);
            // Starting value for the switch: any code other than 33, including 32 and unknown
            // codes, ends as Google Play.
            PlatFormType t = PlatFormType.Unity_GOOGLEPLAY;
            switch (platform)
            {
                case 32:
                    t = PlatFormType.Unity_GOOGLEPLAY;
                    break;
                case 33:
                    t = PlatFormType.Unity_AMAZON;
                    break;

                default:

                    break;
            }
            return t;
        }

        /// <summary>
        /// These values differ from the native codes; getPlatformCode translates 32 and 33 into
        /// them.
        /// </summary>
        public enum PlatFormType
        {
            Unity_IOS = 0,
            Unity_GOOGLEPLAY = 1,
            Unity_AMAZON = 2,
        }
    }


    
}
