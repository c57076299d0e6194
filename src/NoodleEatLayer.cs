/*
 * Runs the eating step. The fried noodles for the flavor chosen earlier are loaded into an
 * EatUnit, and each touch bites the food and plays a sound and a particle burst. Start loads the
 * texture asynchronously and shows the tap hint once the plate's show effect ends; OnStart and
 * OnEnd add and remove the UI-click and touch handlers. When a bite reports at least 80 percent
 * eaten, the Next and Eat Again buttons appear once. Eat Again resets the food and that flag,
 * while Next plays the recipe and then replaces the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using JALVETRO;
using DG.Tweening;
namespace JALVETRO
{
    public class NoodleEatLayer : BaseLayer
    {
        public GameObject m_food;
        public GameObject m_plate;
        public GameObject m_recipy;
        public GameObject m_tapEat;
        public Text m_text;
        /// <summary>
        /// Reset to zero on start and on eating again; only the zero case is read, to slide the tap
        /// hint away on the first bite.
        /// </summary>
        private int m_eatCount;
        /// <summary>
        /// Set at the first 80 percent bite so the buttons and burp sound happen once per round.
        /// </summary>
        private bool m_burp = false;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try,1,0.5f, true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps, 1, 0);
            string path1 = AppConfigs.RootPath + "noodles/noodle/fried/" + GameDatas.Instance.m_flavorIndex + ".png";
            // The sprite arrives in the callback, so the first painter and the checker texture are
            // set only after the load completes, possibly after this method returns.
            ResManager.Instance.LoadAsset(new ResManager.Asset(path1, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), (asset) =>
            {

                RenderTexturePainter p = m_food.GetComponent<EatUnit>().m_painterList[0];
                p.sourceTexture = asset.sprite.texture;
                p.Init();
                m_food.GetComponent<EatUnit>().SetCheckerTexture(asset.sprite.texture);
            }, null);
            RenderTexturePainter p1 = m_food.GetComponent<EatUnit>().m_painterList[1];
            // Shrinks the second painter's vertical scale to 80 percent of its current value.
            p1.transform.SetLocalScaleY(p1.transform.localScale.y * 0.8f);

            m_plate.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                m_recipy.GetComponent<RecipeLayer>().UpdateRecipe(GameDatas.Instance.m_packageIndex);
                m_tapEat.SetActive(true);
            };
        }

        // Update is called once per frame
        void Update()
        {

        }

        void Awake()
        {
        }
        protected override void OnStart()
        {
            if (m_gameUI)
            {
                m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick; 
            }
            TouchManager.Instance.enabled = true;
            // Subscribed here and removed in OnEnd, so touches reach OnFirtTouchBegin only between
            // the two.
            TouchManager.Instance.onFirstTouchBegan += OnFirtTouchBegin;
            m_eatCount = 0;
            m_recipy.SetActive(true);
            m_eatCount = 0;
        }
        protected override void OnEnd()
        {
            if (m_gameUI)
            {
                m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            }
            TouchManager.Instance.onFirstTouchBegan -= OnFirtTouchBegin;
            m_tapEat.GetComponent<UIEffect>().Restart();
            m_food.gameObject.GetComponent<EatUnit>().RestCanvas();


        }

        void ResetFood()
        {
            m_food.gameObject.SetActive(true);
            m_food.gameObject.GetComponent<EatUnit>().RestCanvas();

            m_eatCount = 0;

        }
        void OnFirtTouchBegin(TouchEventArgs args)
        {
            Vector3 pos = args.touchedPos;
            Debug.Log("======DoEat====");
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Eat_cream, 1, 0, true);
            if (m_eatCount == 0 && m_tapEat.activeSelf)
            {
                // Slides the hint to a local x of -9 over one second and then hides it.
                m_tapEat.transform.DOLocalMoveX(-9, 1f).OnComplete(() =>
                {
                    m_tapEat.SetActive(false);
                });
            }
            float percent = m_food.GetComponent<EatUnit>().DoEat(pos);
            GameObject particle;
            // One particle object is reused: it is looked up by the name eat_particle and created
            // from the Bit prefab only if absent.
            Transform p = transform.Find("eat_particle");
            if (p != null)
            {
                particle = p.gameObject;
            }
            else
            {
                particle = GameObject.Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Bit") as GameObject);
                particle.name = "eat_particle";
                particle.transform.SetParent(this.transform,false);
            }
            particle.transform.position = pos;
            particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
            particle.GetComponent<Particle2DSystem>().Play();
           
            m_eatCount++;
            // percent comes from EatUnit.DoEat; e.g. a bite returning 85 with m_burp false shows
            // the buttons, and a later 90 does nothing.
            if (percent >= 80 && !m_burp)
            {
                m_burp = true;
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", true);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp,1,0.3f,true);
            }
        }
        protected override void OnGameUIClick(GameObject go)
        {
            string btnName = go.name;
            if (btnName == "Btn_Next")
            {
                // Assigning null drops every subscriber of these touch events, not only this
                // layer's handler.
                TouchManager.Instance.onFirstTouchBegan = null;
                TouchManager.Instance.onFirstTouchEnded = null;
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                m_recipy.GetComponent<UIEffect>().show();
                // The scene change waits for the recipe's disappear callback.
                m_recipy.GetComponent<RecipeLayer>().onRecipyDisappear = () =>
                {
                    MySceneManager.Instance.ReplaceScene("ChooseScene");
                };
            }
            else if (btnName == "Btn_Back")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                GoBack();
            }
            else if (btnName == "Btn_EatAgain")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1, 0);
                m_gameUI.ShowButton("Btn_EatAgain", false);
                ResetFood();
                m_eatCount = 0;
                // Clearing the flag lets the 80 percent check fire again for the new round.
                m_burp = false;
            }
        }
    }
}
