/*
 * Sets up the sauce-decoration step. Start moves the steamer into this layer and fills it with
 * four dumpling sprites that match the flavors chosen earlier. It also pulls the steamer lid away
 * and opens a sauce picker. Picking a sauce stores its index in GameDatas for later steps and
 * shows the Next and Reset buttons. OnStart and OnEnd attach and detach the button handler.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALVETRO
{
    public class DecorateDimsumLayer : BaseLayer
    {
        public GameObject m_steamer;
        public GameObject m_steamerFront;
        public GameObject m_sauceScrollView;
        public GameObject m_saucePlate;
        public GameObject m_sauce;

        protected override void Start()
        {
            base.Start();

            m_steamer.transform.SetParent(this.transform);
            m_steamer.SetActive(true);
            // Each selection overwrites GameDatas.Instance.m_sauceIndex. The sauce image path uses
            // index+1, so a zero-based index 0 loads sauce/1.png.
            m_sauceScrollView.GetComponent<ScrollViewController>().onItemSelected += (index, util) =>
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                m_saucePlate.SetActive(true);
                GameDatas.Instance.m_sauceIndex = index;
                m_sauce.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "decoration/sauce/" + (index + 1) + ".png";
                m_gameUI.ShowButton("Btn_Next",true);
                m_gameUI.ShowButton("Btn_Reset", true);
            };

            for (var i = 0; i < 4; i++)
            {
                // Lays the four dumplings out in a 2×2 grid, with the lower row shifted left by
                // 0.2. For example, i=0 gives (1, 0.5), i=1 gives (-0.4, 0.5), i=2 gives (0.8, 0)
                // and i=3 gives (-0.6, 0).
                Vector3 pos = new Vector3(1 - (i % 2) * 1.4f-(i/2)*0.2f, 0.5f - (i / 2) * 0.5f);
                GameObject go = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/SpriteDynamic")) as GameObject;
                go.name = "Dimsum" + i;
                // Flavors are read in reverse, so Dimsum0 shows m_flavorsIndex[3] and Dimsum3
                // shows m_flavorsIndex[0]. The names Dimsum0 to Dimsum3 are what DimsumEatLayer
                // searches for under its steamer.
                go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "dimsum/3/dumpling" + (GameDatas.Instance.m_flavorsIndex[3 - i] + 1) + "_5.png";
                go.GetComponent<SpriteRenderer>().sortingOrder = (i + 10);
                go.transform.SetParent(m_steamer.transform);
                go.transform.localPosition = pos;

            }

            // After a one-second delay, the front of the steamer slides toward world point (6, 6)
            // over half a second, uncovering the dumplings.
            m_steamerFront.transform.DOMove(new Vector3(6, 6), 0.5f).SetDelay(1);

            m_sauceScrollView.SetActive(true);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
        }

        void Update()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            m_gameUI.onClick += OnGameUIClick;
        }

        protected override void OnEnd()
        {
            base.OnEnd();

            m_gameUI.onClick -= OnGameUIClick;

            // Hides the sauce picker when the step ends, so it does not stay over later layers.
            m_sauceScrollView.SetActive(false);
        }

        protected override void OnGameUIClick(GameObject go)
        {
            if (go.name == "Btn_Next")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                m_gameUI.ShowButton("Btn_Next",false);
                m_gameUI.ShowButton("Btn_Reset", false);
                // Both buttons are hidden before moving on, so the step cannot be advanced twice.
                OnNextStep(1, -1);
            }
            else if (go.name == "Btn_Reset")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down);
                // Reset only hides the sauce plate. The last chosen index stays in GameDatas until
                // another sauce is picked.
                m_saucePlate.SetActive(false);
                m_gameUI.ShowButton("Btn_Next", false);
                m_gameUI.ShowButton("Btn_Reset", false);
            }
        }
    }

}
