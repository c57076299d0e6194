/*
 * Plays the opening story scene as one DOTween sequence and then moves to ChooseScene. Start
 * enters the story module, sets up looping lion frames, queues six voice clips and builds the
 * timeline: flower shake and particles, a short burst of random loading sounds, the lion jumping
 * in while it grows and turns opaque, then the scroll opening and closing. The "skip" preference,
 * written at the end of a full viewing, makes later viewings show a Next button, which
 * OnGameUIClick handles by stopping audio, killing all tweens and switching scenes. OnEnable lists
 * the story images to preload.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
namespace JALVETRO
{
    public class StorySceneController : BasePageManager
    {
        public GameObject m_lanternLeft;
        public GameObject m_lanternRight;
        public GameObject m_flowerNode;
        public GameObject m_flower;
        public GameObject m_lionNode;
        public GameObject m_lion;
        public GameObject m_particleGold;
        public GameObject m_particleFlower;
        public GameObject m_scrollPapper;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            ModuleManager.Instance.EnterModule("food1.0_story");

            // The 1 to 8 range matches the eight lion images preloaded in OnEnable.
            m_lion.GetComponent<AnimationHelp>().SetAnimationList(AppConfigs.RootPath + "story/lion", 1, 8, true);
            m_lion.GetComponent<AnimationHelp>().m_loop = true;

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_story1, 1.0f, 0.3f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_story2, 1.0f, 4.3f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_story3, 1.0f, 8.5f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_story4, 1.0f, 13.0f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_story5, 1.0f, 18.0f);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_story6, 1.0f, 23.0f);
            // Made once so the same enumerator can be passed to StopCoroutine later; a fresh
            // PlaySound call would not stop the running one.
            IEnumerator soundCoroutine = PlaySound();

            Sequence sequence = DOTween.Sequence();
            // Timeline: 1.5 s wait plus 0.5 s shake ends at 2.0 s, gold particles and sounds start
            // at 2.3 s, the lion appears at 4.3 s and the scroll opens at 9.3 s.
            sequence.AppendInterval(1.5f);
            sequence.Append(m_flowerNode.transform.DOShakePosition(0.5f, new Vector2(0.05f, 0.05f), 5, 90, false,true));
            sequence.AppendCallback(() => 
			{
                // This longer shake is started outside the sequence, so it overlaps the following
                // steps instead of delaying them.
                m_flowerNode.transform.DOShakePosition(3.0f, new Vector2(0.05f, 0.05f), 8, 90, false, true);
                m_particleFlower.GetComponent<Particle2DSystem>().Play();
            });
            sequence.AppendInterval(0.3f);
            sequence.AppendCallback(() => 
			{
                m_particleGold.GetComponent<Particle2DSystem>().Play();
                StartCoroutine(soundCoroutine);
            });
            sequence.AppendInterval(2.0f);
            sequence.AppendCallback(() => 
			{
                m_particleFlower.GetComponent<Particle2DSystem>().Stop();
                m_lionNode.SetActive(true);
                m_lion.GetComponent<AnimationHelp>().PlayAnimation();
                // Ends the loading sounds after 2 s, about six plays at 0.3 s intervals.
                StopCoroutine(soundCoroutine);
            });
            // The jump takes 5 s with 6 hops; the joined scale and color tweens start with it and
            // take 4 s, so the group ends after 5 s.
            sequence.Append(m_lionNode.transform.DOJump(new Vector3(0, -3.5f, 0), 0.1f, 6, 5));
            sequence.Join(m_lionNode.transform.DOScale(Vector3.one*2, 4.0f));
            // Tweens the sprite to opaque white from whatever color the prefab gives it.
            sequence.Join(m_lion.GetComponent<SpriteRenderer>().DOColor(new Color(1,1,1,1), 4.0f));
            sequence.AppendCallback(() =>
            {
                m_scrollPapper.GetComponent<ScrollPapper>().OpenPapper();
            });

            // On a repeat viewing 2 s of the 14 s wait pass before Next appears, so the scroll
            // still closes at 23.3 s: 9.3 + 2 + 12, or 9.3 + 14 without the preference.
            float time = 0;
            if (PlayerPrefs.GetInt("skip", 0) == 1)
            {
                time = 2.0f;
                sequence.AppendInterval(2.0f);
                sequence.AppendCallback(() =>
                {
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", true);
                });
            }
            sequence.AppendInterval(14.0f-time);
            sequence.AppendCallback(() =>
            {
                m_scrollPapper.GetComponent<ScrollPapper>().ClosePapper();
            });

            // The scene changes at 26.3 s; only here is "skip" set, so Next shows from the second
            // viewing on.
            sequence.AppendInterval(3.0f);
            sequence.AppendCallback(() =>
            {
                PlayerPrefs.SetInt("skip", 1);
                PlayerPrefs.Save();
                MySceneManager.Instance.ReplaceScene("ChooseScene", 0.0f, false);
            });

            // The id lets this sequence be found or killed by name.
            sequence.SetId("showStory");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Food images 1 to 5, lion frames 1 to 8, then seven single images, 20 paths in all,
            // appended each time the component is enabled.
            for (int i = 0; i < 5; ++i)
            {
                m_preLoadPath.Add("story/food" + (i + 1) + ".png");
            }
            for (int i = 0; i < 8; ++i)
            {
                m_preLoadPath.Add("story/lion" + (i + 1) + ".png");
            }
            m_preLoadPath.Add("story/all.png");
            m_preLoadPath.Add("story/pole.png");
            m_preLoadPath.Add("story/flower.png");
            m_preLoadPath.Add("story/lantern1.png");
            m_preLoadPath.Add("story/lantern2.png");
            m_preLoadPath.Add("story/scroll_frame.png");
            m_preLoadPath.Add("story/scroll.png");
        }

        IEnumerator PlaySound()
        {
            // Loops until the StopCoroutine call in the sequence ends it or the object is
            // destroyed.
            while (true)
            {
                yield return new WaitForSeconds(0.3f);
                // Random.Range with ints excludes the upper bound, so the clip is loading_1,
                // loading_2 or loading_3.
                int radom = Random.Range(1, 4);
                AudioManager.Instance.PlaySoundEffect("make/loading_" + radom, 1.0f, 0.0f, true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnGameUIClick(GameObject go)
        {
            string name = go.name;
            // Only Btn_Next is handled; other button names are ignored.
            switch (name)
            {
                case "Btn_Next":
                    AudioManager.Instance.StopAll();
                    m_gameUI.GetComponent<GameUIManager>().ShowButton("Btn_Next", false);
                    // Kills every DOTween tween, not only "showStory", so no pending callback,
                    // including the scene change, fires afterwards.
                    DOTween.KillAll();
                    MySceneManager.Instance.ReplaceScene("ChooseScene", 0.0f, false);
                    break;
            }
        }
    }
}
