/*
 * Drives one drink's visuals: the cup image, the straw, the stacked juice layers under m_juice,
 * and drinking. Pouring runs through AddJuice. It spawns a "back" child at m_minY, and the
 * UpdateJuice coroutine raises it by m_drainV every 0.1 s until it reaches y 0, then raises
 * onAddJuiceFinish. A new flavor adds a front layer showing the old flavor and switches "back" to
 * the new one, so flavors stack. DoDrink runs UpdateDrinkJuice only while drinkEnable is set. That
 * coroutine lowers m_juice and m_top and shrinks the children ice0–ice4; DrinkAgain restores them.
 * Coroutines start and stop by string name, so Start/StopCoroutine calls must use the same names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace JALVETRO
{
    public class Drink : MonoBehaviour
    {
        public GameObject m_shadow;
        public UICup m_cup;
        public GameObject m_juice;
        public GameObject m_top;
        public GameObject m_straw;
        public Material m_cupMat;
        /// <summary>
        /// Distance moved per coroutine tick, both when filling and when drinking. For example, a
        /// 2-unit gap from m_minY to 0 at 0.01 takes 200 ticks, about 20 s at 0.1 s each.
        /// </summary>
        public float m_drainV = 0.01f;
        public float m_minY;
        public float m_maxY;
        public string m_pathPre;
        public string m_pathStrawPre;
        public bool drinkEnable
        {
            get
            {
                return m_drinkEnable;
            }
            set
            {
                // StopDrink runs while m_drinkEnable still holds the old value; assigning first
                // would make its guard return early and leave drinking running.
                if (!value)
                {
                    StopDrink();
                }
                m_drinkEnable = value;
            }
        }
        public delegate void VoidDelegate();
        public VoidDelegate onAddJuiceFinish;
        public VoidDelegate onDrinkJuiceFinish;
        /// <summary>
        /// Number of juice layers started since the last reset; it also sets front-layer sorting as
        /// 99 minus this count.
        /// </summary>
        int m_juiceCount;
        int m_flavorIndex = -1;
        int m_strawIndex = -1;
        int m_cupIndex = -1;
        Vector3 m_stickPosition;
        bool m_drinkEnable = false;
        GameObject m_curentJuice;

        /// <summary>
        /// Records the straw's rest position, where UpdateStraw lands a new straw and removeStraw
        /// spawns the outgoing one. An empty straw prefix falls back to m_pathPre.
        /// </summary>
        void Start()
        {
            if(m_straw)
            {
                m_stickPosition = m_straw.transform.localPosition;
            }
            if(m_pathStrawPre == string.Empty)
            {
                m_pathStrawPre = m_pathPre;
            }
        }
        void Update()
        {

        }
        /// <summary>
        /// Unlike ClearJuice, this also resets the counters, so the next AddJuice starts a fresh
        /// "back" layer at m_minY.
        /// </summary>
        public void ResetAddJuice()
        {
            foreach (Transform child in m_juice.transform)
            {
                Destroy(child.gameObject);
            }
            m_juiceCount = 0;
            m_flavorIndex = -1;
            m_strawIndex = -1;
        }
        /// <summary>
        /// The -1 start value means the first call with any real index always reaches m_cup.
        /// </summary>
        public void UpdateCup(int index)
        {
            if (m_cupIndex == index)
            {
                return;
            }
            m_cupIndex = index;
            m_cup.UpdateCup(index);
        }
        /// <summary>
        /// With animation the image is replaced even for the same index. The old straw flies off as
        /// a copy, and the new one drops from (-1, 5) tilted -20° into m_stickPosition. Index 0
        /// loads "straw1.png" under m_pathStrawPre.
        /// </summary>
        public void UpdateStraw(int index,bool animation = false)
        {
            if (animation)
            {
                removeStraw();
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit);
                m_straw.transform.localRotation = Quaternion.Euler(new Vector3(0, 0,  -20));
                m_straw.transform.localPosition = new Vector3(-1, 5, 0);
                m_straw.transform.DOLocalMove(m_stickPosition,0.6f).SetEase(Ease.InExpo);
                m_straw.transform.DOLocalRotate(new Vector3(0, 0, 0), 1);
            }
            else if (m_strawIndex == index)
            {
                return;
            }
            m_straw.GetComponent<DynamicAsset>().url = m_pathStrawPre + "straw" + (index + 1) + ".png";
            m_straw.GetComponent<BoxCollider2D>().size = m_straw.GetComponent<SpriteRenderer>().size;
            m_strawIndex = index;
        }
        /// <summary>
        /// Builds the full-height layers from the captured "milkshake" texture in GameDatas. The
        /// front copy is half transparent and sits at m_maxY, with a centered pivot and 100 pixels
        /// per unit.
        /// </summary>
        public void AddJuiceFinish()
        {
            GameObject objBack = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
            objBack.name = "back";
            objBack.GetComponent<SpriteRenderer>().material = m_cupMat;
            objBack.transform.SetParent(m_juice.transform, false);
            objBack.transform.localPosition = new Vector3(0, m_maxY, 0);
            GameObject objFront = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
            objFront.name = "front";
            objFront.GetComponent<SpriteRenderer>().material = m_cupMat;
            objFront.transform.SetParent(m_juice.transform, false);
            objFront.transform.localPosition = new Vector3(0, m_maxY, 0);
            Color col = objFront.GetComponent<SpriteRenderer>().color;
            col.a = 0.5f;
            objFront.GetComponent<SpriteRenderer>().color = col;
            objFront.GetComponent<SpriteRenderer>().sortingOrder = 99 - m_juiceCount;
            
            Texture2D texture = GameDatas.Instance.m_captureDic["milkshake"];
            objBack.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f, 100);
            objFront.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f, 100);
        }
        /// <summary>
        /// Shows a full cup of one flavor at m_maxY, with no pouring animation.
        /// </summary>
        public void ShowJuice(int flavor)
        {
            GameObject objBack = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
            objBack.name = "back";
            objBack.GetComponent<SpriteRenderer>().material = m_cupMat;
            objBack.transform.SetParent(m_juice.transform, false);
            objBack.transform.localPosition = new Vector3(0, m_maxY, 0);
            objBack.GetComponent<DynamicAsset>().url = m_pathPre + "juice" + (flavor + 1) + ".png";
        }
        /// <summary>
        /// The same flavor as last time just resumes rising. A different flavor creates layers
        /// first; the rise starts only after ResManager finishes loading, inside its callback.
        /// </summary>
        public void AddJuice(int flavorIndex,float delt = 0.01f)
        {
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_pouring_juice,1,true,false,true);
            if(flavorIndex != m_flavorIndex)
            {
                // The first layer starts at m_minY and rises toward 0.
                if(m_juiceCount == 0)
                {
                    GameObject objBack = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
                    objBack.name = "back";
                    objBack.GetComponent<SpriteRenderer>().material = m_cupMat;
                    objBack.transform.SetParent(m_juice.transform, false);
                    objBack.transform.localPosition = new Vector3(0, m_minY, 0);
                    ResManager.Instance.LoadAsset(new ResManager.Asset(m_pathPre + "juice" + (flavorIndex + 1) + ".png"), asset =>
                    {
                        objBack.GetComponent<DynamicAsset>().url = m_pathPre + "juice" + (flavorIndex + 1) + ".png";
                        StartCoroutine("UpdateJuice");
                    });
                }
                else
                {
                    // A later flavor change freezes the current height as a new front layer. Since
                    // later layers get lower sorting orders (98, 97, ...), earlier layers draw
                    // over later ones.
                    Transform objTemp = m_juice.transform.Find("back");
                    // Captured before m_flavorIndex changes below, because the load callback runs
                    // later and must still show the previous flavor's "_h" image.
                    int oldFlavorIndex = m_flavorIndex;
                    GameObject objFront = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
                    objFront.name =  "juice" + m_juiceCount;
                    objFront.GetComponent<SpriteRenderer>().material = m_cupMat;
                    objFront.transform.SetParent(m_juice.transform, false);
                    objFront.transform.localPosition = objTemp.localPosition;
                    objFront.GetComponent<SpriteRenderer>().sortingOrder = 99 - m_juiceCount;
                    ResManager.Instance.LoadAsset(new ResManager.Asset(m_pathPre + "juice" + (flavorIndex + 1) + ".png"), asset =>
                    {
                        objFront.GetComponent<DynamicAsset>().url = m_pathPre + "juice" + (oldFlavorIndex + 1) + "_h.png";
                        StartCoroutine("UpdateJuice");
                    });
                    // The rising "back" layer switches to the new flavor immediately and keeps
                    // rising from its current height.
                    objTemp.GetComponent<DynamicAsset>().url = m_pathPre + "juice" + (flavorIndex + 1) + ".png";
                }
                m_juiceCount++;
                m_flavorIndex = flavorIndex;
            }
            else
            {
                StartCoroutine("UpdateJuice");
            }
        }
        public void StopAddJuice()
        {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_pouring_juice);
            StopCoroutine("UpdateJuice");
        }

        /// <summary>
        /// Drinking runs only when drinkEnable is set; StopDrink has the same check, so turning it
        /// off stops a drink in progress first.
        /// </summary>
        public void DoDrink()
        {
            Debug.Log("================dodrink "+ m_drinkEnable);
            if(!m_drinkEnable)
            {
                return;
            }
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_Drink,1,true,false,true);
            StartCoroutine("UpdateDrinkJuice");
        }
        public void StopDrink()
        {
            if (!m_drinkEnable)
            {
                return;
            }
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_Drink);
            StopCoroutine("UpdateDrinkJuice");
        }
        public void DrinkAgain()
        {
            m_juice.transform.localPosition = Vector3.zero;
            m_top.transform.localPosition = Vector3.zero;
            for (int i = 0; i < 5; i++)
            {
                // Ice is looked up as direct children named ice0 to ice4; missing ones are
                // skipped.
                Transform tran = transform.Find("ice" + i);
                if (tran)
                {
                    tran.localScale = Vector3.one;
                }
            }
        }
        public void ClearJuice()
        {
            foreach (Transform child in m_juice.transform)
            {
                Destroy(child.gameObject);
            }
        }
        /// <summary>
        /// Does nothing before any straw has been set. Otherwise a copy at the rest position tilts
        /// to -20°, rises to y 5 in 0.3 s, slides to x 10 in 1 s, and is then destroyed.
        /// </summary>
        private void removeStraw()
        {
            if(m_strawIndex<0)
            {
                return;
            }
            GameObject objTemp = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
            objTemp.name = "temp";
            objTemp.transform.SetParent(transform, false);
            objTemp.transform.localPosition = m_stickPosition;
            objTemp.GetComponent<SpriteRenderer>().sortingOrder = m_straw.GetComponent<SpriteRenderer>().sortingOrder;
            objTemp.GetComponent<DynamicAsset>().url = m_pathStrawPre + "straw" + (m_strawIndex + 1) + ".png";
            Sequence seq1 = DOTween.Sequence();
            objTemp.transform.DOLocalRotate(new Vector3(0, 0, -20), 1);
            seq1.Append(objTemp.transform.DOLocalMoveY(5, 0.3f));
            seq1.Append(objTemp.transform.DOLocalMoveX(10, 1));
            seq1.AppendCallback(() => {
                Destroy(objTemp);
            });
        }
        /// <summary>
        /// Each tick adds m_drainV until the next step would reach y 0. The layer is then snapped
        /// to 0, and StopAddJuice stops this coroutine by name, so the loop does not resume after
        /// its yield.
        /// </summary>
        private IEnumerator UpdateJuice()
        {
            while(true)
            {
                Transform tran = m_juice.transform.Find("back");
                if (tran.localPosition.y + m_drainV >= 0)
                {
                    tran.localPosition = new Vector3(0,0,0);
                    StopAddJuice();
                    Debug.Log("=============finish AddJuice "+ onAddJuiceFinish);
                    if (onAddJuiceFinish!=null)
                    {
                        onAddJuiceFinish();
                    }
                }
                else
                {
                    tran.localPosition += new Vector3(0, m_drainV, 0);
                }
                
                yield return new WaitForSeconds(0.1f);
            }
        }
        /// <summary>
        /// Every 0.3 s, juice and top drop by m_drainV and each ice piece shrinks by 0.001 per
        /// axis. Once juice is at or below m_minY, onDrinkJuiceFinish is raised on each tick until
        /// the coroutine is stopped.
        /// </summary>
        private IEnumerator UpdateDrinkJuice()
        {
            while (true)
            {
                m_juice.transform.localPosition += new Vector3(0, - m_drainV, 0);
                m_top.transform.localPosition += new Vector3(0, - m_drainV, 0);
                if(m_juice.transform.localPosition.y<=m_minY && onDrinkJuiceFinish!=null)
                {
                    onDrinkJuiceFinish();
                }
                for (int i=0;i<5;i++)
                {
                    Transform tran = transform.Find("ice"+i);
                    if(tran)
                    {
                        tran.localScale -= Vector3.one * 0.001f;
                    }
                }
                yield return new WaitForSeconds(0.3f);
            }
        }
    }
}
