/*
 * Turns two sets of comma-separated strings into lookup tables that other scripts read through one
 * shared component. Item entries become DecorationUtil values keyed by their first field, and icon
 * entries become lists of DecorationTypeUtil keyed by package name. Init builds both tables and
 * must run before Decorations or DecorationTypes is read. Awake runs Init once, for the first
 * instance only. Accessing Instance creates that instance on demand and keeps it across scene
 * loads.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVETRO;

namespace JALVETRO {
    /// <summary>
    /// One parsed item entry. Other scripts build image file numbers from beginIndex up to
    /// beginIndex + totalCount - 1.
    /// </summary>
    public struct DecorationUtil {
        public int beginIndex;
        public int totalCount;
        public int freeCount;
        public string typeName;
        public string typePath;
        /// <summary>
        /// typePath is left empty here. AddDecorationUtilSplit always overwrites it after
        /// construction.
        /// </summary>
        public DecorationUtil(string type, int begin,int total,int free) {
            this.beginIndex = begin;
            this.totalCount = total;
            this.freeCount = free;
            this.typeName = type;
            this.typePath = string.Empty;
        }
    }
    public struct DecorationTypeUtil {
        public string typeName;
        public string iconName;
        public DecorationTypeUtil(string type, string icon) {
            this.typeName = type;
            this.iconName = icon;
        }
    }
    public class DecorationConfig : MonoBehaviour {
        public const string m_packageCommon = "common";
        public const string m_m_packageCookie = "cookie";
        private Dictionary<string, DecorationUtil> m_decorations = null;
        private Dictionary<string, List<DecorationTypeUtil>> m_decorationTypes = null;
        private static DecorationConfig m_instance;
        /// <summary>
        /// Each entry reads "name,begin,total,free" with an optional fifth path field. For example,
        /// "springroll_meat,1,8,4,meat" gives begin 1, total 8, free 4 and typePath "meat".
        /// "scrip,0,9,6" has only four fields, so its typePath falls back to "scrip". Names must be
        /// unique, or Init throws.
        /// </summary>
        public string[] m_decorationsStr = new string[] {
            "springroll_meat,1,8,4,meat","springroll_vegetable,1,12,6,vege","springroll_sauce,1,12,6,sauce","springroll_saucedec,1,12,6,sauce",
            "dimsum_flavor,1,6,3,flavor","dimsum_saucedec,1,12,6,sauce",
            "dumplling_flavor,0,6,3,flavor","dumplling_stuffing,1,5,3,stufing",
            "noodle_flavor,0,8,4,flavor","noodle_meat,0,5,4,meat","noodle_vegetable,0,7,4,vegetable",
            "cookie_flavor,0,6,3,flavor","cookie_syrup,1,8,4,syrup",
            "scrip,0,9,6","sticker,0,11,6",
            "brush,1,8,4","candy,1,12,6","sprinkle,1,12,6","fruit,1,12,6","stick,1,8,4","coating,1,12,6","syrup,1,12,6",
        };
        /// <summary>
        /// Each entry is "type,icon". This array is stored under the "common" key, and the next one
        /// is stored under the "cookie" key.
        /// </summary>
        public string[] m_commonTypeStr = new string[] {
            "candy,btn_candy","sprinkle,btn_sprinkle","fruit,btn_fruit",
        };
        public string[] m_cookieTypeStr = new string[] {
            "scrip,btn_bg","sticker,btn_sticker","eraser,btn_eraser","reset,btn_delete",
        };
        public Dictionary<string, DecorationUtil> Decorations {
            get {
                return m_decorations;    
            }
        }
        public Dictionary<string, List<DecorationTypeUtil>> DecorationTypes {
            get {
                return m_decorationTypes;
            }
        }
        /// <summary>
        /// When no instance exists, a new GameObject gets this component. Unity runs Awake during
        /// AddComponent on an active object, so m_instance is set and Init has run by the time the
        /// new component is returned.
        /// </summary>
        public static DecorationConfig Instance {
            get {
                if(m_instance == null) {
                    GameObject go = new GameObject("[DecorationConfig]");
                    return go.AddComponent<DecorationConfig>();
                }
                return m_instance;
            }
        }
        /// <summary>
        /// A second copy destroys its whole GameObject, so only the first instance keeps tables and
        /// survives scene changes.
        /// </summary>
        private void Awake() {
            if (m_instance != null) {
                Destroy(gameObject);
            } else {
                m_instance = this;
                DontDestroyOnLoad(gameObject);
                Init();
            }
        }
        /// <summary>
        /// Calling this again replaces both dictionaries with new ones. Any reference taken earlier
        /// from Decorations or DecorationTypes keeps pointing at the old tables.
        /// </summary>
        public void Init() {
            m_decorationTypes = new Dictionary<string, List<DecorationTypeUtil>>();
            m_decorations = new Dictionary<string, DecorationUtil>();
            AddDecorationTypeUtilSplit(m_packageCommon,m_commonTypeStr,ref m_decorationTypes);
            AddDecorationTypeUtilSplit(m_m_packageCookie,m_cookieTypeStr,ref m_decorationTypes);
            AddDecorationUtilSplit(m_decorationsStr, ref m_decorations);
            foreach(KeyValuePair<string, DecorationUtil> kv in m_decorations) {
                DecorationUtil decorationUtil = kv.Value;
            }
            foreach(KeyValuePair<string, List<DecorationTypeUtil>> kv in m_decorationTypes) {
                List<DecorationTypeUtil> list = kv.Value;
                foreach(DecorationTypeUtil decorationTypeUtil in list) {
                }
            }
        }
        private void AddDecorationUtilSplit(string[] strArray,ref Dictionary<string, DecorationUtil> dic) {
            foreach (string str in strArray) {
                string[] temp = str.Split(',');
                if (temp.Length < 4) {
                    Debug.Log("=====DecorationConfig.GetDecorationUtilSplit  Error :size ");
                }
                // int.Parse throws on any count field that is not an integer, and that stops Init
                // partway through.
                DecorationUtil decorationUtil = new DecorationUtil(temp[0], int.Parse(temp[1]), int.Parse(temp[2]), int.Parse(temp[3]));
                if (temp.Length == 4) {
                    decorationUtil.typePath = decorationUtil.typeName;
                } else {
                    decorationUtil.typePath = temp[4];
                }
                // Dictionary.Add throws ArgumentException on a repeated name, so every first field
                // must be distinct.
                dic.Add(temp[0], decorationUtil);
            }
        }
        private void AddDecorationTypeUtilSplit(string key, string[] strArray, ref Dictionary<string, List<DecorationTypeUtil>> dic) {
            List<DecorationTypeUtil> list = new List<DecorationTypeUtil>();
            foreach (string str in strArray) {
                string[] temp = str.Split(',');
                if (temp.Length < 2) {
                    Debug.Log("=====DecorationConfig.AddDecorationTypeUtilSplit  Error :size ");
                }
                list.Add(new DecorationTypeUtil(temp[0], temp[1]));
            }
            // Each key can be added only once. Calling this twice with the same package key
            // throws.
            dic.Add(key, list);
        }
    }
}
