/*
 * Runs the fish-noodle step where the player drags a pot of cooked noodles and pours it into a
 * sieve over a bowl. Start fills the pot, bowl and sieve from the chosen flavor, wires the drag
 * callbacks and keeps the pot locked until its show effect ends and a guide points to the sieve.
 * When the drag triggers the sieve, the pour callbacks move the noodles and water, start the
 * smoke, then slide the bowl and sieve aside before moving to the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
    /// <summary>
    /// 鱼面
    /// </summary>
    public class FishNoodleLayer : BaseLayer
    {        
        public GameObject m_pot;
        public GameObject m_sieve;
        public GameObject m_bowl;
        /// <summary>
        /// The three steam systems are switched on only once pouring begins.
        /// </summary>
        public Particle2DSystem m_smoke0;
        public Particle2DSystem m_smoke1;
        public Particle2DSystem m_smoke2;

        /// <summary>
        /// Stays -1 until Start copies the chosen flavor from GameDatas; it selects both the raw
        /// and cooked noodle images.
        /// </summary>
        private int m_flavorIndex = -1;

        protected override void Start()
        {
            base.Start();

            m_flavorIndex = GameDatas.Instance.m_flavorIndex;

            m_bowl.GetComponent<Container>().AddFront(AppConfigs.RootPath + "noodles/tool/bowl_up.png", "Front", new Vector2(0f, 0.02f));

            m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "tool/stove/pan_water1.png", null, true, 3f, new Vector2(0.1f, 0.04f));
            // The flavor index picks the folder, so flavor 2 loads
            // "noodles/noodle/noodle/2/4.png".
            m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/4.png", null, false, 0, new Vector2(0.03f, -0.18f));
            m_pot.GetComponent<Container>().AddFood(AppConfigs.RootPath + "dumpling/tool/pan_water1.png", null, true, 0.3f, new Vector2(0.13f, 0.28f));
            m_pot.GetComponent<Container>().AddFront(AppConfigs.RootPath + "tool/stove/pot_up.png", "Front", new Vector2(0f, -0.49f));            

            m_pot.GetComponent<SpriteDrag>().OnBeginDragAction += OnDragBegin;
            m_pot.GetComponent<SpriteDrag>().OnEndDragAction += OnDragEnd;
            m_pot.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = OnDragActionTrigger;
            // Dragging stays off until the pot's show effect ends, so the guide appears before the
            // player can move it.
            m_pot.GetComponent<SpriteDrag>().enabled = false;

            m_pot.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                // The guide runs from the pot to the sieve, which is the drop target.
                GuideManager.Instance.ShowGuideMove(m_pot.transform.position, m_sieve.transform.position, true, 0);
                m_pot.GetComponent<SpriteDrag>().enabled = true; ;
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void Update()
        {

        }

        private void OnDragBegin(SpriteDrag dragSprite)
        {        
            GameObject dragObj = dragSprite.gameObject;

            SortLayerManager layerManager = dragObj.GetComponent<SortLayerManager>();
            if (layerManager)
            {
                // Moves the dragged object to the "Tool" sort layer so it draws above the scene
                // while carried.
                layerManager.SetSortLayer("Tool");
            }            
        }

        private void OnDragEnd(SpriteDrag dragSprite)
        {         
            
        }        
        
        /// <summary>
        /// Called through DragActionTriggerEvent when the dragged pot triggers its collision tool.
        /// </summary>
        private void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool)
        {
            GameObject dragObj = dragSprite.gameObject;

            //消除导示
            GuideManager.Instance.RemoveAllGuides();            

            PourIngredient pour = dragObj.GetComponent<PourIngredient>();
            // Both callbacks are set before DoPourIngredient so they are in place when pouring
            // starts.
            pour.onPouring = () =>
            {
                dragObj.GetComponent<Container>().PourFood(true, 2.5f);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice, 1f, 0f, true);

                // The cooked noodles fill the sieve as the water drains from the pot into the
                // bowl.
                m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/cooked/" + m_flavorIndex + ".png", null, true, 2, new Vector2(0.03f, -0.3f));
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/tool/water1.png", null, true, 0.3f, new Vector2(-0.15f, -0.06f));

                m_smoke0.gameObject.SetActive(true);
                m_smoke1.gameObject.SetActive(true);
                m_smoke2.gameObject.SetActive(true);
            };

            pour.onPourFinish = () =>
            {                
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_uh_huh, 1f, 0f, true);

                Sequence mySequence = DOTween.Sequence();
                // Append then Join run both moves together, so the bowl and sieve slide 0.7 units
                // right over 0.5 seconds.
                mySequence.Append(m_bowl.transform.DOMoveX(0.7f, 0.5f).SetRelative(true));
                mySequence.Join(m_sieve.transform.DOMoveX(0.7f, 0.5f).SetRelative(true));
                mySequence.AppendCallback(() =>
                {
                    // Queued after both moves, so the next step starts only once the slide has
                    // finished.
                    OnNextStep(3f, -1);
                });
            };

            pour.DoPourIngredient();
        }

    }
}
