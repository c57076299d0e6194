/*
 * Shows a recipe card popup and captures the screen for saving and sharing. When the UIEffect show
 * animation ends, the buttons are enabled and a screenshot is taken with the game UI layer and
 * dialogs hidden. The capture is JPG-encoded into m_bytes and written to m_tempPath. The photo
 * button flashes a mask and requests permission; the plugin's permission callback then saves
 * m_bytes. The Facebook, Twitter and email handlers share the file at m_tempPath. UpdateRecipe
 * loads a recipe frame image and uses a fresh capture as a sprite scaled to cover the mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
    public class RecipeLayer : MonoBehaviour
    {
        public GameObject m_btnNext;
        public GameObject m_btnPhoto;

        public GameObject m_food;
        public GameObject m_foodFrame;
        public GameObject m_mask;
        public Texture2D[] m_foodFrames;

        /// <summary>
        /// UpdateRecipe indexes this array directly, so an index outside it throws.
        /// </summary>
        public string[] m_contentName = new string[] { "recipe_cupcake", "recipe_icecream","recipe_cottoncandy", "recipe_milkshake" };

        public GameObject m_frame;
        public Image m_photoMask;

        /// <summary>
        /// One guard shared by the next and photo buttons so neither acts during a capture, a save
        /// or the close animation.
        /// </summary>
        private bool m_btnEnable;

        private Texture2D m_texture;

        private byte[] m_bytes;
        private string m_tempPath;
        /// <summary>
        /// Static and empty by default; when set, it is appended to the Twitter and email text.
        /// </summary>
        public static string downloadLink = string.Empty;

        public System.Action onRecipyDisappear;

        // Use this for initialization
        void Start()
        {
            if (Application.platform == RuntimePlatform.OSXEditor
                || Application.platform == RuntimePlatform.WindowsEditor)
            {
                // dataPath ends in "Assets"; dropping those six characters puts the file in the
                // project folder rather than among the assets.
                this.m_tempPath = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.png";
            }
            else
            {
                this.m_tempPath = Application.persistentDataPath + "/screenshot.png";
            }

            Messenger.DispatchEvent("event_popup");
            m_btnNext.SetActive(false);
            gameObject.GetComponent<UIEffect>().OnShowEnd += () =>
            {
                m_btnEnable = true;
                m_btnNext.SetActive(true);
                // The capture starts only after the show animation, so the card is fully in place
                // in the image.
                StartCoroutine(UploadPNG());
            };

            // Callers are notified when the UIEffect disappear animation ends; OnClickClose
            // invokes the same callback after its own tween.
            gameObject.GetComponent<UIEffect>().OnDisAppearEnd += () =>
            {
                if (onRecipyDisappear != null)
                {
                    onRecipyDisappear();
                }
            };

            EventTriggerListener.Get(m_btnNext).OnClick += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
            {
                if (!m_btnEnable)
                {
                    return;
                }
                // The next button does not come back: the popup is closing.
                m_btnEnable = false;
                m_btnNext.SetActive(false);
                OnClickClose();
            };

            EventTriggerListener.Get(m_btnPhoto).OnClick += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
            {
                if (!m_btnEnable)
                {
                    return;
                }
                // m_btnEnable stays false until onGivenPermission runs, which blocks repeat saves
                // while the permission request is pending.
                m_btnEnable = false;
                m_photoMask.gameObject.SetActive(true);
                Sequence seq = DOTween.Sequence();
                seq.Append(m_photoMask.DOFade(1f, 0.2f));
                seq.Append(m_photoMask.DOFade(0f, 0.1f));
                seq.AppendCallback(delegate
                {
                    m_photoMask.gameObject.SetActive(false);
                });

                SavePhoto();
            };

        }

        IEnumerator UploadPNG(Action<Texture2D> action = null)
        {
            // Hiding both buttons keeps them out of the image and blocks a save before m_bytes
            // exists.
            m_btnNext.SetActive(false);
            m_btnPhoto.SetActive(false);

            var canvas = GameObject.FindGameObjectWithTag("Canvas");
            Transform trans = null;

            if (canvas != null)
            {
                trans = canvas.transform.Find("GameUILayer");
            }
            if (trans != null)
            {
                trans.gameObject.SetActive(false);
            }
            // FindGameObjectsWithTag returns active objects only, so only dialogs that were
            // showing are hidden and later shown again.
            var dialogs = GameObject.FindGameObjectsWithTag("Dialog");

            for (var i = 0; i < dialogs.Length; i++)
            {
                Debug.LogError("============" + dialogs[i]);
                dialogs[i].SetActive(false);
            }

            // We should only read the screen after all rendering is complete
            yield return new WaitForEndOfFrame();
            // Create a texture the size of the screen, RGB24 format
            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);


            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            // With a callback, the texture goes to the caller. It is not encoded, written or
            // destroyed here, and the buttons are not re-shown.
            if (action != null)
            {
                action(tex);
            }
            else
            {
                // m_bytes holds what SavePhoto passes to the plugin, so it is set only by a
                // capture without a callback, such as the one started from Start.
                m_bytes = tex.EncodeToJPG();
                System.IO.File.WriteAllBytes(m_tempPath, m_bytes);
                Destroy(tex);
                m_btnNext.SetActive(true);
                m_btnPhoto.SetActive(true);
            }
            Debug.LogError("============");
            for (var i = 0; i < dialogs.Length; i++)
            {
                Debug.LogError("==========dialog");
                dialogs[i].SetActive(true);
            }

            if (trans != null)
            {
                trans.gameObject.SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        {
            // Plugin save and share events are subscribed only on Android and iOS, matching the
            // same check in OnDisable.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
                PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
                PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
                PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
            }
        }

        void OnDisable()
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
                PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
                PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
                PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
            }
        }

        void OnShareDidSuccessed()
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
        }

        void OnShareDidFailed()
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Fail to share. Please check your setting.");
        }

        void OnImageSaveFailed()
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Fail to save. This app does not have the access to your photos or videos.");
        }

        void OnImageSaveSuccessed()
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
        }

        public void OnClickClose()
        {
            // A disabled component ignores the call, as OnClickFB, OnClickTwitter and OnClickEmail
            // do too.
            if (!this.enabled)
                return;

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_ClickBtn, 1f, 0, true);
            m_btnNext.SetActive(false); 
            // Slides the card to world y = 10 over one second and notifies listeners when the
            // tween completes.
            var tween = gameObject.transform.DOMoveY(10, 1).OnComplete(() =>
                       {
                           if (onRecipyDisappear != null)
                           {
                               onRecipyDisappear();
                           }
                       });
        }

        public void UpdateRecipe(int index)
        {
            // For index 0 the URL is AppConfigs.RootPath + "recipe/recipe_cupcake.png".
            m_foodFrame.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "recipe/" + m_contentName[index] + ".png";
            Debug.LogError("==============" + AppConfigs.RootPath + "recipe/" + m_contentName[index] + ".png");
            StartCoroutine(UploadPNG((txt) =>
            {
                var img = m_food.GetComponent<UnityEngine.UI.Image>();
                // The old sprite and its texture are destroyed before being replaced, because each
                // capture makes a new screen-sized texture.
                if (img.sprite && img.sprite.texture)
                {
                    UnityEngine.GameObject.DestroyImmediate(img.sprite.texture, false);
                    UnityEngine.GameObject.DestroyImmediate(img.sprite, false);
                }
                // Pivot at the center, 100 pixels per unit and full-rect mesh; sizeDelta then
                // matches the capture's pixel size.
                img.sprite = UnityEngine.Sprite.Create(txt, new Rect(0, 0, txt.width, txt.height), UnityEngine.Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                RectTransform rt = m_food.GetComponent<RectTransform>();
                rt.sizeDelta = img.sprite.rect.size;
                // The larger ratio makes the image cover the mask fully. A 400x300 mask over a
                // 1920x1080 capture gives max(0.208, 0.278) = 0.278, filling the height and
                // overflowing the width.
                float factor = Mathf.Max(m_mask.GetComponent<RectTransform>().rect.size.x / img.sprite.rect.size.x,
                                      m_mask.GetComponent<RectTransform>().rect.size.y / img.sprite.rect.size.y);
                m_food.transform.localScale = new Vector3(factor, factor, factor);
            }));
        }

        public void SavePhoto()
        {
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_Camera, 1f, 0, true);
            // The callback is set before the request so the plugin's reply reaches
            // onGivenPermission.
            PluginManager.Instance.OnPermissionAction = this.onGivenPermission;
            PluginManager.Instance.RequestPermission();
        }

        private void onGivenPermission(bool isOk, string permission)
        {
            if (isOk)
            {
                // Saves the captured bytes under the given album name; the result comes back
                // through the save events subscribed in OnEnable.
                PluginManager.Instance.sharePlugin.SaveImage("Chinese Food Maker", m_bytes, m_bytes.Length);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // A refusal shows the failure dialog only on iOS; on other platforms it is silent.
                OnImageSaveFailed();
            }
            // Re-enabled in every case, so the photo button works again after a save or a refusal.
            m_btnEnable = true;
        }

        public void OnClickFB()
        {
            if (!this.enabled)
                return;

            if (!string.IsNullOrEmpty(m_tempPath))
                PluginManager.Instance.sharePlugin.ShareToFacebook(string.Empty, m_tempPath);
        }

        public void OnClickTwitter()
        {
            if (!this.enabled)
                return;

            if (!string.IsNullOrEmpty(m_tempPath))
            {
                string iLinks = string.Empty;

                if (!string.IsNullOrEmpty(downloadLink))
                {
                    // Same as plain downloadLink: the link is appended after the message text.
                    iLinks = string.Empty + downloadLink;
                }


                string url = "Neon Party Food is soooo cool~~~ " + iLinks;

                PluginManager.Instance.sharePlugin.ShareToTwitter(url, m_tempPath);
            }

        }

        public void OnClickEmail()
        {
            if (!this.enabled)
                return;

            if (!string.IsNullOrEmpty(m_tempPath))
            {
                string iLinks = string.Empty;

                if (!string.IsNullOrEmpty(downloadLink))
                {
                    iLinks = string.Empty + downloadLink;
                }

                string iBody = "The 1920s Face Paint Party is soooo cool~~~ " + iLinks;
                PluginManager.Instance.sharePlugin.ShareToEmail("Neon Party Food", iBody, m_tempPath);
            }
        }

        void OnDestroy()
        {
            // Drops the reference to the capture bytes when the popup is destroyed.
            m_bytes = null;
        }
    }


}
