/*
 * Runs the noodle-making step. The player drags a dough flavor onto the machine, then presses the
 * machine button to play a timed production animation that ends by advancing to the next step.
 * Start keeps the machine disabled and wires the flavor scroll view's drop event to
 * OnFlavorSelected, which records the flavor index and re-enables the machine. The button handler
 * set in Start reads that index to build every noodle image path. The chosen index is also stored
 * in GameDatas for later layers.
 */
using UnityEngine;
using DG.Tweening;
using JALVETRO;

namespace JALVETRO
{
    public class MakeNoodleLayer : BaseLayer
    {

        public NoodleMachine m_machine;
        public GameObject m_plate;
        public GameObject m_dough;
        public GameObject m_flavorScrollView;

        private GameObject m_preDough = null;
        /// <summary>
        /// Stays -1 until a flavor is dropped; OnFlavorSelected sets it from the dragged item's
        /// tag.
        /// </summary>
        private int m_flavorIndex = -1;
        private int m_wrapperCount = 0;
        /// <summary>
        /// Set when the machine starts; after that OnFlavorSelected ignores further drops.
        /// </summary>
        private bool m_machineIsOn = false;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            ModuleManager.Instance.EnterModule("food1.0_core_friednoodles");
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight, 1, 0, true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_noodles, 1, 0, true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_make_noodles_machine, 1, 3f, true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_so_many_flavors, 1, 6.5f, true);
            m_machine.onButtonClick = () =>
            {
                m_machineIsOn = true;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_press_keyboard, 1, 0, true);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_yo_ho, 1f, 0.5f, true);
                AudioManager.Instance.PlayMusic(SoundConifgs.Sound_freezer_running, 1, true);
                GuideManager.Instance.RemoveAllGuides();
                m_flavorScrollView.SetActive(false);
                m_plate.SetActive(true);
                // Frames 0 to 4 live under the flavor's folder, e.g. flavor 2 uses
                // noodles/noodle/noodle/2/0.png through 4.png; frame 4 goes onto the plate.
                m_machine.m_noodle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "noodles/noodle/noodle/"+ m_flavorIndex + "/0.png";
                Sequence s = DOTween.Sequence();
                s
                .Append(m_machine.transform.DOMove(new Vector3(0.5f, 0, 0), 0.5f))
                .AppendCallback(() =>
                {
                    // The shake loops forever, so it keeps running until the DOKill on the machine
                    // transform in the final callback.
                    m_machine.transform.DOShakePosition(0.3f, 0.06f, 10).SetLoops(-1);
                })
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    m_machine.m_noodle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/1.png";

                })
                .AppendInterval(0.3f)
                .AppendCallback(() =>
                {
                    m_machine.m_noodle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/2.png";
                })
                .AppendInterval(0.3f)
                .AppendCallback(() =>
                {
                    m_machine.m_noodle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/3.png";
                })
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    m_plate.GetComponent<Container>().AddFood(AppConfigs.RootPath + "noodles/noodle/noodle/" + m_flavorIndex + "/4.png",null,true, 3, new Vector2(0, 0.2f));
                })
                .AppendInterval(4f)
                .AppendCallback(                    
                    () =>
                    {
                        // DOKill stops every tween targeting the machine transform, ending the
                        // endless shake before moving on.
                        m_machine.transform.DOKill();
                        AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ding, 1f, 0, true);
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_yummy, 0.3f, 0);
                        OnNextStep(1);

                    }
                    );

                // These loads are issued as soon as the button is pressed, while the sequence is
                // still playing, for the cooked, frying and fried images of the same flavor.
                LoadAssetURL("noodles/noodle/cooked/" + m_flavorIndex + ".png");
                for (int i = 0; i < 3; i++)
                {
                    LoadAssetURL("noodles/noodle/fry/" + m_flavorIndex + "/" + (i + 1) + ".png");
                }
                LoadAssetURL("noodles/noodle/fried/" + m_flavorIndex + ".png");



            };
            m_flavorScrollView.GetComponent<ContainerDragScrollView>().onDragActionTriggerEvent += OnFlavorSelected;
            m_flavorScrollView.GetComponent<ContainerDragScrollView>().m_onDragBegin += (GameObject go) =>
            {
            };
            m_flavorScrollView.GetComponent<ContainerDragScrollView>().m_onDragEnd += (GameObject go) =>
            {
            };
            m_flavorScrollView.SetActive(true);
            // Disabled until a flavor is chosen, because the button handler builds its paths from
            // m_flavorIndex.
            m_machine.machineEnable = false;

        }


        // Update is called once per frame
        void Update()
        {

        }



        void OnFlavorSelected(GameObject go, Collider2D col)
        {
            if (m_machineIsOn)
            {
                return;
            }
            m_machine.machineEnable = false;
            m_dough.SetActive(true);
            Vector3 originPos = m_dough.transform.position;
            // The dropped flavor item is hidden while its dough sits on the machine.
            go.SetActive(false);
            if (m_preDough)
            {
                m_preDough.SetActive(true);
                m_preDough.transform.position = m_dough.transform.position;
                // The previous choice is made visible, placed at the dough's position and then
                // sent back with BackPosition, so only one flavor item is hidden at a time.
                m_preDough.GetComponent<UGUIDrag>().BackPosition();
            }
            m_flavorIndex = go.GetComponent<BaseObject>().tag;
            // Kept in GameDatas so NoodleEatLayer can load the fried image for this flavor.
            GameDatas.Instance.m_flavorIndex = m_flavorIndex;
            
            m_dough.GetComponent<DynamicAsset>().url = AppConfigs.RootPath  + "noodles/dough/" + m_flavorIndex + ".png";
           
            Sequence s = DOTween.Sequence();           
            m_preDough = go;
            // The guide and the re-enabling of the machine run from a sequence callback rather
            // than directly in this method.
            s
            .AppendCallback(() => 
            {
                GuideManager.Instance.ShowGuideTouch(m_machine.m_button.transform.position, true, 0);
                m_machine.machineEnable = true;
            });
            for (int i = 0; i < 5; i++)
            {
                // Preloads frames 0 to 4 that the button handler will show.
                LoadAssetURL("noodles/noodle/noodle/" + m_flavorIndex + "/" + i + ".png");
            }

        }

    }
}
