/*
 * Runs the eating step. Start places the sauce cup and the four dumplings from the steamer into
 * this layer. Each dumpling gets a hidden sauce overlay plus the components it needs to be dragged
 * and to detect the cup. Dropping a dumpling on the cup plays a dip-and-eat tween that hides it
 * and counts it. After four, the Eat Again and Next buttons appear. Eat Again restores every
 * dumpling through ResetFood. Next shows the recipe and switches to ChooseScene when the recipe
 * goes away.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JALVETRO {
    public class DimsumEatLayer : BaseLayer
    {
        /// <summary>
        /// Filled by index in Start, so the list must already hold at least four entries. ResetFood
        /// walks all of its entries.
        /// </summary>
        public List<GameObject> m_foods;
        public GameObject m_sauceCup;
        public GameObject m_steamer;
        public GameObject m_recipy;
        public GameObject m_tapEat;
        /// <summary>
        /// Number of dumplings eaten since the last reset. Reaching exactly 4 shows the end-of-step
        /// buttons.
        /// </summary>
        private int m_eatCount = 0;
        /// <summary>
        /// Set while an eating tween runs, so only one dumpling is animated at a time.
        /// </summary>
        private bool m_isEating;

        protected override void Start()
        {
            base.Start();

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_cant_wait_try, 1, 0.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_claps);

            m_steamer.transform.SetParent(this.transform);
            m_sauceCup.transform.SetParent(this.transform);

            int index = GameDatas.Instance.m_sauceIndex;
            // The cup uses the same one-based sauce image that DecorateDimsumLayer chose and
            // stored.
            m_sauceCup.GetComponent<Container>().AddFood(AppConfigs.RootPath + "decoration/sauce/" + (index + 1) + ".png");
            for (var i = 0; i < 4; i++)
            {
                // Expects the steamer to hold children named Dimsum0 to Dimsum3. A missing child
                // would make dimSum null and fail on the next use.
                var dimSum = m_steamer.transform.Find("Dimsum" + i);
                m_foods[i] = dimSum.gameObject;

                GameObject go = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
                go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "decoration/food_sauce/" + (GameDatas.Instance.m_sauceIndex+1) + ".png";
                go.GetComponent<SpriteRenderer>().sortingOrder = i+11;
                go.transform.SetParent(dimSum.transform);
                // The overlay starts fully transparent; OnDragActionTrigger fades it in as the
                // dumpling is dipped. It is named "Sauce" so ResetFood and the dip tween can find
                // it.
                go.transform.localPosition = new Vector3(0.8f,0);
                go.name = "Sauce";
                go.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                dimSum.gameObject.AddComponent<SortLayerManager>();
                dimSum.gameObject.AddComponent<BoxCollider2D>();
                var spriteDrag = dimSum.gameObject.AddComponent<SpriteDrag>();
                var collision = dimSum.gameObject.AddComponent<CollisionSpriteTool>();
                // The sauce cup is the only collision container, so only a drop onto it raises
                // OnDragActionTrigger.
                collision.collidersContainer = m_sauceCup.transform;
                collision.updateContainer();
                collision.DragActionTriggerEvent += OnDragActionTrigger;
                spriteDrag.OnBeginDragAction += OnDragBegin;
                spriteDrag.OnEndDragAction += OnDragEnd; 
                // A released dumpling tweens back to where the drag started, unless the eat tween
                // takes it over.
                spriteDrag.releaseAutoBack = true;
                spriteDrag.backEffect = SpriteDrag.DragBackEffect.TweenPosition;

            }

            // The 0.3 s delay runs before the recipe is filled and the tap hint is shown.
            Sequence dyTween = DOTween.Sequence();
            dyTween.AppendInterval(0.3f);
            dyTween.AppendCallback(() => {
                m_recipy.GetComponent<RecipeLayer>().UpdateRecipe(GameDatas.Instance.m_packageIndex);
                m_tapEat.SetActive(true);
            });
        }

        void Update()
        {

        }

        protected override void OnStart()
        {
            if (m_gameUI)
            {
                m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;

            }

            // Starts each run of the step with no dumplings counted as eaten.
            m_eatCount = 0;
            m_recipy.SetActive(true);
        }

        protected override void OnEnd()
        {
            if (m_gameUI&& m_gameUI)
            {
                m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;

            }
        }

        public void OnDragBegin(SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;
            // Moving the dragged dumpling to the "Tool" sort layer draws it above the other
            // dumplings. OnDragEnd puts it back on "Default".
            var sortLayer = go.GetComponent<SortLayerManager>();

            if (sortLayer)
            {
                sortLayer.SetSortLayer("Tool");
            }
        }

        public void OnDragEnd(SpriteDrag dragSprite)
        {
            GameObject go = dragSprite.gameObject;
            var sortLayer = go.GetComponent<SortLayerManager>();

            if (sortLayer)
            {
                sortLayer.SetSortLayer("Default");
            }
        }

        /// <summary>
        /// Undoes every change the eat tween makes to a dumpling: position, rotation, sauce
        /// opacity, visibility and draggability. It then clears the eaten count.
        /// </summary>
        void ResetFood()
        {
            foreach (var item in m_foods)
            {
                item.gameObject.GetComponent<SpriteDrag>().BackPosition();
                item.transform.localEulerAngles = Vector3.zero;
                item.transform.Find("Sauce").gameObject.SetActive(true);
                item.transform.Find("Sauce").GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
                item.gameObject.SetActive(true);
                item.gameObject.GetComponent<SpriteDrag>().enabled = true;
                item.gameObject.GetComponent<SpriteDrag>().canDrag = true;
            }
            m_eatCount = 0;
        }

        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            // A second dumpling dropped while one is still being eaten is just sent back.
            if (m_isEating)
            {

                dragSprite.BackPosition();
                return;
            }

            GameObject go = dragSprite.gameObject;


            m_isEating = true;
            // Dipping spot just up and to the right of the cup, offset by (0.6, 0.8) from its
            // position.
            Vector3 pos = m_sauceCup.transform.position+new Vector3(0.6f, 0.8f);
            Sequence dyTween = DOTween.Sequence();
            dyTween.Append(go.transform.DOLocalRotate(new Vector3(0, 0, 60), 0.5f));
            dyTween.Join(go.transform.DOMove(pos, 0.5f));

            // With two loops of the default restart type, the dumpling goes down to the offset
            // point twice, which takes 1 s in all.
            dyTween.Append(go.transform.DOMove(pos + new Vector3(-0.2f, -0.2f), 0.5f).SetLoops(2));
            dyTween.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon_icecream);
            });
            // Fades the sauce overlay in over 1.5 s, so the dumpling looks coated after dipping.
            dyTween.Join(go.transform.Find("Sauce").GetComponent<SpriteRenderer>().DOFade(1, 1.5f));
            // Carries the dumpling to the world origin, turning it to -90 degrees, as it is
            // "eaten".
            dyTween.Append(go.transform.DOMove(Vector3.zero, 0.5f));
            dyTween.Join(go.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.5f));
            dyTween.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Eat_cream);
                // The tap hint is only dismissed on the first dumpling eaten, by sliding it to
                // local x -9 and then deactivating it.
                if (m_eatCount == 0&& m_tapEat.activeSelf)
                {
                    m_tapEat.transform.DOLocalMoveX(-9,1).OnComplete(()=> {
                        m_tapEat.SetActive(false);
                    });
                }
                GameObject particle2DSystem;
                // The particle object is created once, named "eat_particle", and found again by
                // that name on later bites.
                var eatFx = transform.Find("eat_particle");

                if (eatFx != null ) {
                    particle2DSystem = eatFx.gameObject;
                }
                else {
                    particle2DSystem = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Bit")) as GameObject;
                    particle2DSystem.name = "eat_particle";
                    particle2DSystem.transform.SetParent(this.transform, false);
                }

                particle2DSystem.transform.position = go.transform.position;
                particle2DSystem.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
                particle2DSystem.GetComponent<Particle2DSystem>().Play();

            });
            dyTween.AppendInterval(0.3f);
            dyTween.AppendCallback(() => {
                // The dumpling is hidden instead of destroyed, so ResetFood can bring it back.
                go.SetActive(false);
                m_isEating = false;
                m_eatCount++;

                // Uses an exact match against 4, the number of dumplings created in Start.
                if (m_eatCount == 4)
                {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_burp,1,0.3f);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", true);
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                }
            });
        }

        protected override void OnGameUIClick(GameObject go)
        {
            string name = go.name;
            if (name == "Btn_Next")
            {
                // Clears the TouchManager first-touch callbacks before leaving the scene.
                TouchManager.Instance.onFirstTouchBegan = null;
                TouchManager.Instance.onFirstTouchEnded = null;
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                m_recipy.GetComponent<UIEffect>().show();
                // The scene change is attached to the recipe's disappear callback, so ChooseScene
                // loads only after the recipe is dismissed.
                m_recipy.GetComponent<RecipeLayer>().onRecipyDisappear = () => {
                    MySceneManager.Instance.ReplaceScene("ChooseScene");
                };
            }
            else if (name == "Btn_Back")
            {
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_EatAgain", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Back", false);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Reset", true);
                GoBack();
            }
            else if (name == "Btn_EatAgain")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                m_gameUI.ShowButton("Btn_EatAgain", false);
                ResetFood();
                // Clears the flag as well, so a new eat can start even if one was interrupted.
                m_isEating = false;
            }
        }
    }
}
