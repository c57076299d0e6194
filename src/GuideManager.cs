/*
 * Shows looping tutorial hints as SpriteRenderer objects parented under one persistent singleton:
 * a moving finger, a pulsing arrow, a fading image, a tapping finger with a ring, and a clicking
 * finger. Each hint is animated by an endless DOTween sequence. Sprites are loaded by name through
 * ResManager and cached, so a hint created before its sprite arrives gets the sprite assigned when
 * the load completes. Every Show call picks a key. With clean set, it first removes that kind of
 * hint and stores the new object under the plain name in m_guidesList; otherwise it stores it
 * under the name plus an index in m_guidesListCommon. The sequence is stored under the same key
 * and tagged with it as its id, and RemoveGuide uses that key to kill the animation before
 * destroying the object.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
    /// <summary>
    /// 引导手指 控制器
    /// </summary>
    public class GuideManager : MonoBehaviour
    {
        public enum Direction
        {
            left,
            right,
            up,
            down
        }

        private static GuideManager m_instance;
        /// <summary>
        /// Hints shown with clean set to false, keyed by name plus index, for example "display0"
        /// and "display1".
        /// </summary>
        private Dictionary<string, GameObject> m_guidesListCommon = new Dictionary<string, GameObject>();
        /// <summary>
        /// Hints shown with clean set, keyed by the plain name, so this holds at most one per name.
        /// </summary>
        private Dictionary<string, GameObject> m_guidesList = new Dictionary<string, GameObject>();
        /// <summary>
        /// One looping sequence per hint, stored under the same key as its object in either hint
        /// dictionary.
        /// </summary>
        private Dictionary<string, Sequence> m_sequenceList = new Dictionary<string, Sequence>();
        /// <summary>
        /// Both caches are keyed by the name passed to LoadTexute, without prefix or ".png", for
        /// example "hand" rather than the full path.
        /// </summary>
        private Dictionary<string, Texture2D> cacheTexture2D = new Dictionary<string, Texture2D>();
        private Dictionary<string, Sprite> cacheSprite = new Dictionary<string, Sprite>();

        /// <summary>
        /// Indexed by (int)Direction, so its order must stay the same as the Direction members;
        /// arrow hints are named "arrow_" plus this suffix.
        /// </summary>
        private string[] suf = new string[]{ "left", "right", "up", "down" };

        public static GuideManager Instance
        {
            get
            {
                // A destroyed manager compares equal to null under Unity's overloaded equality, so
                // the getter then builds a new one.
                if (m_instance == null)
                {
                    // Adding the component runs Awake immediately, which sets m_instance and
                    // starts preloading, so the returned component is the instance.
                    GameObject guide = new GameObject("[Guide]");
                    return guide.AddComponent<GuideManager>();
                }
                return m_instance;
            }
        }

        private void Awake()
        {
            if (m_instance != null)
            {
                // A second manager destroys its whole GameObject, leaving the first as the only
                // instance.
                Destroy(this.gameObject);
            }
            else
            {
                m_instance = this;
                // Keeps the manager, and every hint parented to it, alive across scene loads.
                DontDestroyOnLoad(gameObject);
                // Preloads the common hint sprites into cacheSprite; a sprite not cached yet is
                // still fetched on demand by CheckTexture.
                string path = AppConfigs.RootPath + "public/guide/";
                LoadTexute(path, "hand");
                LoadTexute(path, "click");
                LoadTexute(path, "click1");
                LoadTexute(path, "click2");
                LoadTexute(path, "click3");
                LoadTexute(path, "arrow1");
                LoadTexute(path, "arrow2");

                LoadTexute(path, "shake");
                LoadTexute(path, "tilt");
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// Assigns a cached sprite at once; otherwise it loads RootPath + "public/guide/" + path +
        /// ".png" and assigns the sprite in the callback. path is the cache key, so it must be the
        /// bare sprite name.
        /// </summary>
        private void CheckTexture(GameObject guide, string path)
        {
            if (cacheSprite.ContainsKey(path))
            {
                guide.GetComponent<SpriteRenderer>().sprite = cacheSprite[path];
            }else{
                 string pathPre = AppConfigs.RootPath + "public/guide/";
                   LoadTexute(pathPre, path , ()=>{
                        // Skips a hint destroyed before its load finished, which a Remove call can
                        // cause.
                        if (guide != null)
                            guide.GetComponent<SpriteRenderer>().sprite = cacheSprite[path];
                   });
            }
        }

        public void init()
        {
        }

        /// <summary>
        /// Passes no prefix, so name must carry the whole path without ".png", and that whole
        /// string becomes the cache key.
        /// </summary>
        public void LoadTexute(string name , Action onLoaded = null){
            LoadTexute(string.Empty,name,onLoaded);
        }

        public void LoadTexute(string pathPre, string name, Action onLoaded = null)
        {
            // For example, a pathPre of RootPath + "public/guide/" and a name of "arrow1" load
            // ".../public/guide/arrow1.png", cached under "arrow1".
            var path = pathPre + name + ".png";
            Debug.Log("==========load texture "+path);
            ResManager.Instance.LoadAsset(new ResManager.Asset(path, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), delegate (ResManager.Asset asset)
            {
                asset.cached = true;
                // A repeat load of the same name replaces the earlier texture and sprite instead
                // of throwing on Add.
                if (cacheTexture2D.ContainsKey(name))
                {
                    cacheTexture2D[name] = asset.sprite.texture;
                }
                else
                {
                    cacheTexture2D.Add(name, asset.sprite.texture);
                }
                if (cacheSprite.ContainsKey(name))
                {
                    cacheSprite[name] = asset.sprite;
                }
                else
                {
                    cacheSprite.Add(name, asset.sprite);
                }
                // Runs only after both caches hold the sprite, so a callback such as
                // CheckTexture's can index cacheSprite[name] directly.
                if (onLoaded != null)
                {
                    Debug.LogError("================onloaded=="+name);
                    onLoaded();
                }
            });
        }

        /// <summary>
        /// Counts by substring, so "display" also matches any key that merely contains it; the
        /// count, moved past any index still live, becomes the next index suffix.
        /// </summary>
        private int GetGuideCount(string name)
        {
            int count = 0;
            foreach(string t in m_guidesListCommon.Keys)
            {
                if(t.IndexOf(name)>=0)
                {
                    count++;
                }
            }
            while (m_guidesListCommon.ContainsKey(name + count)) count++;
            // Example: with "display0" and "display2" live, the loop counts 2, then "display2"
            // exists, so 3 is returned.
            return count;
        }

        /// <summary>
        /// With an index, removes only the indexed hint name+index. With the default -1, removes
        /// the clean hint under the plain name and then every indexed hint whose key contains name.
        /// </summary>
        public void RemoveGuide(string name, int index=-1)
        {
            if (index >= 0)
            {
                string aName = name + index;
                if (m_guidesListCommon.ContainsKey(aName))
                {
                    if (m_sequenceList.ContainsKey(aName))
                    {
                        Sequence sequece = m_sequenceList[aName];
                        // Kills the stored sequence and also any tween carrying the same id, since
                        // each Show method tags its sequence with its key.
                        sequece.Pause().Kill();
                        DOTween.Kill(aName);
                        m_sequenceList.Remove(aName);
                        Debug.Log("=======Remove sequenece======" + aName);
                    }
                    Debug.Log("=======RemoveGuide======" + aName);
                    GameObject go = m_guidesListCommon[aName];
                    Destroy(m_guidesListCommon[aName]);
                    m_guidesListCommon.Remove(aName);
                }
            }
            else
            {
                if (m_guidesList.ContainsKey(name))
                {
                    if (m_sequenceList.ContainsKey(name))
                    {
                        Sequence sequece = m_sequenceList[name];
                        sequece.Kill();
                        m_sequenceList.Remove(name);
                    }
                    Debug.Log("=======RemoveGuide======" + name);
                    GameObject go = m_guidesList[name];
                    Destroy(go);
                    m_guidesList.Remove(name);
                }
                // Keys are gathered here and removed after the loop, because m_guidesListCommon
                // can't be changed while it is being enumerated.
                List<string> temp = new List<string>();
                var enumerator = m_guidesListCommon.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string unionName = enumerator.Current.Key;
                    // Substring match: "display" catches "display0", "display12" and any other key
                    // containing it.
                    if(unionName.IndexOf(name)>=0)
                    {
                        if(m_sequenceList.ContainsKey(unionName))
                        {
                            Sequence sequece = m_sequenceList[unionName];
                            sequece.Kill();
                            temp.Add(unionName);
                        }
                        m_sequenceList.Remove(unionName);
                        GameObject go = m_guidesListCommon[unionName];
                        Destroy(go);
                    }
                }
                foreach (string sub in temp)
                {
                    Debug.Log("=======RemoveGuide======" + name);
                    m_guidesListCommon.Remove(sub);
                }
            }
          
        }

        /// <summary>
        /// Each Remove wrapper passes its hint's fixed name; the default -1 removes the clean hint
        /// and all indexed ones of that kind.
        /// </summary>
        public void RemoveGuideMove(int index=-1)
        {
            string name = "finger_move";
            RemoveGuide(name,index);
        }

        public void RemoveGuideDisplay(int index =-1)
        {
            string name = "display";
            RemoveGuide(name, index);
        }

        public void RemoveGuideArrow(int index =-1, Direction direction = Direction.left)
        {
            // Direction.right gives "arrow_right", the same name ShowGuideArrow stored.
            string name = "arrow_" + suf[(int)direction];
            RemoveGuide(name, index);
        }

        public void RemoveGuideTouch(int index =-1)
        {
            string name = "finger_touch";
            RemoveGuide(name, index);
        }

        public void RemoveGuideClick(int index = -1)
        {
            string name = "finger_click";
            RemoveGuide(name, index);
        }


        /// <summary>
        /// Shows a finger that appears at begin, glides to end and vanishes, over and over. alpha
        /// sets the renderer's alpha and scale its uniform local scale; clean false adds another
        /// indexed hint beside any existing ones.
        /// </summary>
        public void ShowGuideMove(string path, Vector3 begin, Vector3 end, bool clean=true, float delay=0f, float alpha=1f ,float scale=1f,Vector2 delt = default(Vector2))
        {
            Debug.Log("========ShowGuideMove==="+delt);
            string name = "finger_move";
            // Removing first frees the plain key, since m_guidesList.Add throws if a clean hint of
            // this name is still stored.
            if (clean)
            {
                RemoveGuideMove();
            }
            int index = GetGuideCount(name);
            GameObject guide = new GameObject(name);
            guide.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            // Parented under the manager so it survives scene loads and is destroyed by
            // RemoveAllGuides; false keeps local values rather than world ones.
            guide.transform.SetParent(transform, false);
            CheckTexture(guide, path);
            Color color = guide.GetComponent<SpriteRenderer>().color;
            color.a = alpha;
            guide.GetComponent<SpriteRenderer>().color = color;
            guide.transform.localScale = new Vector3(scale, scale, scale);
            // The size is read right after CheckTexture, so it is the sprite's size only if that
            // sprite was already cached. delt is in units of that size: size (2, 2) and delt (0.4,
            // -0.41) shift both points by (0.8, -0.82).
            Vector2 size = guide.GetComponent<SpriteRenderer>().size;
            begin = begin + new Vector3(delt.x * size.x, delt.y * size.y);
            end = end + new Vector3(delt.x * size.x, delt.y * size.y);
            if (clean)
            {
                m_guidesList.Add(name, guide);
            }
            else
            {
                m_guidesListCommon.Add(name + index, guide);
            }
            guide.transform.position = begin;
            // Hidden until the sequence's first callback, so nothing shows during the delay.
            guide.GetComponent<SpriteRenderer>().enabled = false;

            // One loop: show, wait 0.5 s, move for 1 s, wait 0.5 s, hide, wait 2.5 s, then show at
            // begin again. That is 4.5 s plus any delay, and the prepended delay is part of the
            // sequence, so it recurs on every loop.
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = true;
            });
            seq.AppendInterval(0.5f);
            seq.Append(guide.transform.DOMove(end, 1));
            seq.AppendInterval(0.5f);
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = false;
            });
            seq.AppendInterval(2.5f);
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled =true;
                guide.transform.position = begin;
            });
            if (delay > 0f)
            {
                seq.PrependInterval(delay);
            }
            // Minus one loops forever; a Remove call or RemoveAllGuides ends it by killing the
            // sequence.
            seq.SetLoops(-1);
            if (clean)
            {
                // The id equals the dictionary key, so DOTween.Kill(id) in RemoveGuide reaches
                // this sequence.
                seq.SetId<Sequence>(name);
                m_sequenceList.Add(name, seq);
            }
            else
            {
                seq.SetId<Sequence>(name + index);
                m_sequenceList.Add(name + index, seq);
            }
        }

        public void ShowGuideMove(Vector3 begin,Vector3 end, bool clean = true, float delay = 0f)
        {
            // Uses the "hand" sprite shifted 0.4 of its width right and 0.41 of its height down,
            // the same offset ShowGuideTouch applies.
            ShowGuideMove("hand", begin, end, clean, delay, 1, 1,new Vector2(0.4f, -0.41f));
        }

        /// <summary>
        /// 箭头提示
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="direction"></param>
        /// <param name="clean"></param>
        /// <param name="delay"></param>
        public void ShowGuideArrow(Vector3 pos, Direction direction= Direction.left, bool clean = true, float delay=0)
        {
            string name = "arrow_" + suf[(int)direction];
            if (clean)
            {
                RemoveGuideArrow(-1, direction);
            }
            int index = GetGuideCount(name);
            GameObject guide = new GameObject(name);
            guide.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            guide.transform.SetParent(transform, false);
            if (direction == Direction.left)
            {
                // Left and up use the source images; right reuses it flipped on X, and down flipped
                // on X and turned half round, which is flipped on Y.
                CheckTexture(guide, "arrow1");
            }
            else if (direction == Direction.right)
            {
                CheckTexture(guide, "arrow1");
                guide.GetComponent<SpriteRenderer>().flipX = true;
            }
            else if (direction == Direction.up)
            {
                CheckTexture(guide, "arrow2");
            }
            else if (direction == Direction.down)
            {
                CheckTexture(guide, "arrow2");
                guide.GetComponent<SpriteRenderer>().flipX = true;
                guide.transform.eulerAngles = new Vector3(0, 0, 180);
            }
            if (clean)
            {
                m_guidesList.Add(name, guide);
            }
            else
            {
                m_guidesListCommon.Add(name + index, guide);
            }
            guide.transform.position = pos;


            // One loop: pulse to 1.1 scale and back twice, 1 s per step, then hide for 2.5 s and
            // show again, 6.5 s per cycle.
            Sequence seq = DOTween.Sequence();
            DOTween.useSafeMode = true;
            seq.Append(guide.transform.DOScale(1.1f, 1).SetEase(Ease.InBack));
            seq.Append(guide.transform.DOScale(1, 1));
            seq.Append(guide.transform.DOScale(1.1f, 1).SetEase(Ease.InBack));
            seq.Append(guide.transform.DOScale(1, 1));
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = false;
            });
            seq.AppendInterval(2.5f);
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = true;
                Debug.Log("===========ShowGuideTouch======"+seq.id);
            });
            seq.SetLoops(-1);
            if (clean)
            {
                seq.SetId<Sequence>(name);
                m_sequenceList.Add(name, seq);
            }
            else
            {
                 seq.SetId<Sequence>(name + index);
                 m_sequenceList.Add(name + index, seq);
            }
        }

        /// <summary>
        /// Shows the sprite named path, turned by the rotation Euler angles, at pos shifted by delt
        /// times the sprite size, fading in and out.
        /// </summary>
        public void ShowGuideDisplay(string path, Vector3 pos, bool clean = true, float delay = 0f,Vector2 delt = default(Vector2), Vector3 rotation = default(Vector3))
        {
            Debug.Log("========ShowGuideShake==="+delt);
            string name = "display";
            if (clean)
            {
                RemoveGuideDisplay();
            }
            int index = GetGuideCount(name);
            GameObject guide = new GameObject(name);
            guide.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            guide.transform.SetParent(transform, false);
            CheckTexture(guide, path);
            guide.transform.eulerAngles = rotation;
            Color color = guide.GetComponent<SpriteRenderer>().color;
            // Starts fully transparent, so the first fade-in is what makes it visible.
            color.a = 0f;
            guide.GetComponent<SpriteRenderer>().color=color;
            Vector2 size = guide.GetComponent<SpriteRenderer>().size;
            pos = pos + new Vector3(delt.x * size.x, delt.y * size.y);
            if (clean)
            {
                m_guidesList.Add(name, guide);
            }
            else
            {
                m_guidesListCommon.Add(name + index, guide);
            }
            guide.transform.position = pos;

            // One loop: fade in for 0.3 s, hold 3 s, fade out for 0.3 s, stay hidden 3 s, 6.6 s
            // plus any delay.
            Sequence seq = DOTween.Sequence();
            seq.Append(guide.GetComponent<SpriteRenderer>().DOFade(1f, 0.3f));
            seq.AppendInterval(3f);
            seq.Append(guide.GetComponent<SpriteRenderer>().DOFade(0, 0.3f));
            seq.AppendInterval(3);
            if (delay > 0f)
            {
                seq.PrependInterval(delay);
            }
            seq.SetLoops(-1);
            if (clean)
            {
                seq.SetId<Sequence>(name);
                m_sequenceList.Add(name, seq);
            }
            else
            {
                seq.SetId<Sequence>(name + index);
                m_sequenceList.Add(name + index, seq);
            }
        }

        /// <summary>
        /// 点击引导（用于游戏关卡内，会自动循环）
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="clean"></param>
        /// <param name="delay"></param>
        public void ShowGuideTouch(Vector3 pos, bool clean = true, float delay = 0)
        {
            string name = "finger_touch";
            if(clean)
            {
                RemoveGuideTouch();
            }
            int index = GetGuideCount(name);
            GameObject guide = new GameObject(name);
            guide.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            guide.transform.SetParent(transform,false);
            CheckTexture(guide, "hand");
            if (clean)
            {
                m_guidesList.Add(name, guide);
            }
            else
            {
                m_guidesListCommon.Add(name + index, guide);
            }
            Vector2 size = guide.GetComponent<SpriteRenderer>().size;
            // Subtracting (-0.4 × width, 0.41 × height) puts the hand 0.4 of its width right of
            // pos and 0.41 of its height below it.
            guide.transform.position = pos- new Vector3(-0.4f*size.x, 0.41000003f * size.y);
            GameObject cirlce = new GameObject("circle_click");
            cirlce.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            // Order -1 on the same sorting layer draws the ring behind the hand; as a child it is
            // destroyed with the hand and is in no dictionary.
            cirlce.GetComponent<SpriteRenderer>().sortingOrder = -1;
            cirlce.transform.SetParent(guide.transform, false);
            // Set in world space, so the ring is centred on pos, not on the offset hand.
            cirlce.transform.position = pos;
            CheckTexture(cirlce, "click1");
            // One loop: the ring bumps to 1.05 for 0.3 s and switches to click2, waits 0.3 s,
            // bumps again and switches to click3, waits 0.5 s, hides both for 2.5 s, then
            // reappears on click1 for 2.5 s, 6.4 s in all.
            Sequence seq = DOTween.Sequence();
            DOTween.useSafeMode = true;
            seq.Append(cirlce.transform.DOScale(1.05f, 0.3f).SetEase(Ease.InBack));
            seq.AppendCallback(delegate
            {
                CheckTexture(cirlce, "click2");
                // Resetting scale after each frame swap makes the next bump start from normal
                // size.
                cirlce.transform.localScale = Vector3.one;
            });

            seq.AppendInterval(0.3f);

            seq.Append(cirlce.transform.DOScale(1.05f, 0.3f).SetEase(Ease.InBack));
            seq.AppendCallback(delegate
            {
                CheckTexture(cirlce, "click3");
                cirlce.transform.localScale = Vector3.one;
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = false;
                cirlce.GetComponent<SpriteRenderer>().enabled = false;
            });
            seq.AppendInterval(2.5f);
            seq.AppendCallback(delegate
            {
                CheckTexture(cirlce, "click1");
                guide.GetComponent<SpriteRenderer>().enabled = true;
                cirlce.GetComponent<SpriteRenderer>().enabled = true;
            });
            seq.AppendInterval(2.5f);
            seq.SetLoops(-1);
            if (clean)
            {
                seq.SetId<Sequence>(name);
                m_sequenceList.Add(name, seq);
            }
            else 
            {
                seq.SetId<Sequence>(name + index);
                m_sequenceList.Add(name + index, seq);
            }
        }

        /// <summary>
        /// 手指点击动画提示
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="clean"></param>
        /// <param name="delay"></param>
        public void ShowGuideClick(Vector3 pos, bool clean = true, float delay = 0)
        {
            string name = "finger_click";
            if (clean)
            {
                RemoveGuideClick();
            }
            int index = GetGuideCount(name);
            GameObject guide = new GameObject(name);
            guide.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            guide.transform.SetParent(transform, false);
            // "finger3_1" is not among the preloaded sprites, so the first call loads it on
            // demand.
            CheckTexture(guide, "finger3_1");
            GameObject cirlce = new GameObject("circle");
            cirlce.AddComponent<SpriteRenderer>().sortingLayerName = "Guide";
            cirlce.GetComponent<SpriteRenderer>().sortingOrder = -1;
            cirlce.transform.SetParent(guide.transform, false);
            // Local offset, so the ring keeps its place relative to the finger wherever the finger
            // is put.
            cirlce.transform.localPosition = new Vector3(-0.2f, -0.5f);
            CheckTexture(cirlce, "click");
            if (clean)
            {
                m_guidesList.Add(name, guide);
            }
            else
            {
                m_guidesListCommon.Add(name + index, guide);
            }
            guide.transform.position = pos;
            guide.AddComponent<DynamicAsset>();
            var animation = guide.AddComponent<AnimationHelp>();
            string pathPre = AppConfigs.RootPath + "public/guide/";
            string[] tags = { pathPre + "finger3_1.png", pathPre + "finger3_2.png" };
            animation.SetDatas(tags, AnimationHelp.ResourceType.Resources, 0.3f);

            // This color, with alpha 0, is captured by a later callback that reuses it to make the
            // ring transparent again at the end of each loop.
            Color color = cirlce.GetComponent<SpriteRenderer>().color;
            color.a = 0f;
            cirlce.GetComponent<SpriteRenderer>().color = color;
            // The ring starts at a tenth of its size and grows in while fading in.
            cirlce.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            // One loop: start the finger animation, wait 0.6 s, then fade and scale the ring in
            // together over 0.2 s. Join runs those two in parallel. Then wait 2 s, hide the finger
            // and reset the ring, wait 2.5 s and show the finger, 5.3 s per loop.
            Sequence seq = DOTween.Sequence();
            DOTween.useSafeMode = true;
            seq.AppendCallback(delegate 
            {
                animation.PlayAnimation();
            });
            seq.AppendInterval(0.6f);
            seq.Append(cirlce.GetComponent<SpriteRenderer>().DOFade(1f, 0.2f));
            seq.Join(cirlce.transform.DOScale(1f, 0.2f));
            seq.AppendInterval(2);
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = false;
                color.a = 0f;
                cirlce.GetComponent<SpriteRenderer>().color = color;
                cirlce.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            });
            seq.AppendInterval(2.5f);
            seq.AppendCallback(delegate
            {
                guide.GetComponent<SpriteRenderer>().enabled = true;
                guide.transform.position = pos;
            });
            seq.SetLoops(-1);
            if (clean)
            {
                seq.SetId<Sequence>(name);
                m_sequenceList.Add(name, seq);
            }
            else
            {
                seq.SetId<Sequence>(name + index);
                m_sequenceList.Add(name + index, seq);
            }
        }

        /// <summary>
        /// Kills every stored sequence, destroys every child of the manager, where all hints are
        /// parented, then empties both hint dictionaries. Unity defers Destroy to the end of the
        /// frame, so destroying children while iterating the transform works.
        /// </summary>
        public void RemoveAllGuides()
        {
            if (m_sequenceList.Keys.Count > 0)
            {
                var enumerator = m_sequenceList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string id = enumerator.Current.Key;
                    Debug.Log("=====Kill======" + id);
                    
                    Sequence seq = enumerator.Current.Value;
                    seq.Kill();
                }
            }
            m_sequenceList.Clear();
            Debug.Log("========RemoveAllGuides===");
            foreach (Transform child in transform)
                Destroy(child.gameObject);
            m_guidesList.Clear();
            m_guidesListCommon.Clear();
            Debug.Log("========RemoveAllGuides  finish===");
        }

        /// <summary>
        /// Clears the texture cache and destroys the manager; Destroy(gameObject) binds to
        /// UnityEngine.Object.Destroy, not to this parameterless method. Instance builds a new
        /// manager on its next access.
        /// </summary>
        public void Destroy()
        {
            cacheTexture2D.Clear();
            Destroy(gameObject);
        }
    }
}
