/*
 * Lets the player pick a sauce for the finished rolls. Choosing an item records its index in
 * GameDatas, shows the plate with the matching image and reveals Next and Reset. Next passes
 * control to the base layer's OnNextStep, and Reset hides the plate and both buttons.
 */
using UnityEngine;
using DG.Tweening;

namespace JALVETRO
{
    public class DecorateSpringrollLayer : BaseLayer
    {
        public GameObject m_rolls;

        public GameObject m_sauceScrollView;

        public GameObject m_saucePlate;

        public GameObject m_sauce;

        protected override void Start()
        {
            base.Start();
            m_sauceScrollView.GetComponent<ScrollViewController>().onItemSelected += delegate(int index, DecorationUtil util)
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                m_saucePlate.SetActive(true);
                // The index is zero-based and files are one-based, so index 0 loads
                // decoration/sauce/1.png. A later choice overwrites the stored index.
                GameDatas.Instance.m_sauceIndex = index;
                m_sauce.GetComponent<DynamicAsset>().url =
                    AppConfigs.RootPath + "decoration/sauce/" + (index + 1).ToString() + ".png";
                m_gameUI.ShowButton("Btn_Next");
                m_gameUI.ShowButton("Btn_Reset");
            };

            // The rolls are moved under this layer, given the Make sorting layer and placed at
            // (0,-3).
            m_rolls.transform.SetParent(transform);
            m_rolls.AddComponent<SortLayerManager>().SetSortLayer("Make");
            m_rolls.transform.position = new Vector3(0.0f,-3.0f);
            m_sauceScrollView.SetActive(true);

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight);
        }

        private void Update()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            m_gameUI.onClick += this.OnGameUIClick;
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            m_gameUI.onClick -= this.OnGameUIClick;
            // The sauce list is hidden when the layer ends.
            m_sauceScrollView.SetActive(false);
        }

        protected override void OnGameUIClick(GameObject go)
        {
            if (go.name == "Btn_Next")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button);
                m_gameUI.ShowButton("Btn_Next", false);
                m_gameUI.ShowButton("Btn_Reset", false);
                OnNextStep(1);
            }
            else if (go.name == "Btn_Reset")
            {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_fall_down);
                // Only hides the plate; m_sauceIndex keeps its last value until another sauce is
                // chosen.
                m_saucePlate.SetActive(false);
                m_gameUI.ShowButton("Btn_Next", false);
                m_gameUI.ShowButton("Btn_Reset", false);
            }
        }
    }

}
