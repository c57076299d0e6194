/*
 * Drives a canvas's named child buttons. On Start it looks up each known button name under this
 * transform, routes clicks (except the more-games button) into one shared callback, and keeps each
 * button at unit scale after its show effect. The callback forwards the clicked object to the
 * optional onClick hook and plays a sound. It then runs a built-in action: starting the game,
 * opening the shop, rating, the privacy page, or confirming a return to a menu scene. m_btnEnable
 * blocks all clicks after the start button, and m_btnClick debounces clicks for half a second.
 * ShowButton and ShowUILayer toggle visibility through UIEffect animations and switch the click
 * listeners with them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

namespace JALVETRO
{
    public class GameUIManager : MonoBehaviour
    {
		public const string sHomeStart = "Btn_Start";
		public const string sHomeShop = "Btn_Shop";
		public const string sHomeRate = "Btn_Rateus";
		public const string sHomePolicy = "Btn_Policy";

		public const string sNext = "Btn_Next";
		public const string sBack = "Btn_Back";
		public const string sReset = "Btn_Reset";
		public const string sHome = "Btn_Home";
		public const string sPhoto = "Btn_Photo";
		public const string sShareHome = "Btn_Share_Home";
		public const string sEatAgain = "Btn_EatAgain";
		public const string sDrinkAgain = "Btn_DrinkAgain";
        public const string sMore = "MoreGameButton";

        /// <summary>
        /// Optional external hook that receives every accepted click before the built-in switch
        /// runs, including clicks on buttons that have no built-in action.
        /// </summary>
        public System.Action<GameObject> onClick = null;

        /// <summary>
        /// Debounce flag, set on each accepted click and cleared by a DOTween sequence 0.5 s later.
        /// </summary>
        private bool m_btnClick = false;
		/// <summary>
		/// While false, every click is dropped. The start button sets it false, and nothing in this
		/// class sets it back.
		/// </summary>
		public bool m_btnEnable = true;
		/// <summary>
		/// Picks the Home button's target: true returns to ChooseScene, false to HomeScene, each
		/// with its own confirmation text.
		/// </summary>
		public bool m_btnHomeMap = true;

        void Start()
        {

            List<string> btnList = new List<string>();
			btnList.Add(sHomeStart);
			btnList.Add(sHomeShop);
			btnList.Add(sHomeRate);
			btnList.Add(sHomePolicy);
			btnList.Add(sNext);
			btnList.Add(sBack);
			btnList.Add(sReset);
			btnList.Add(sHome);
			btnList.Add(sPhoto);
			btnList.Add(sShareHome);
			btnList.Add(sEatAgain);
			btnList.Add(sDrinkAgain);
            btnList.Add(sMore);
			// transform.Find means each name must be a direct child, or a slash path, under this
			// object; names with no match are skipped.
			foreach (string btnName in btnList) {
				GameObject btnObj = GetButton (btnName);
				if (btnObj) {
                    // The more-games button gets no click handler here, only the scale reset
                    // below.
                    if(btnName != sMore)
                    {
                        EventTriggerListener.Get(btnObj).OnClick += OnClickCallback;
                    }

					UIEffect uiEffect = btnObj.GetComponent<UIEffect> ();
					btnObj.transform.localScale = Vector3.one;
					if (uiEffect) {
						// Resets scale once the show effect completes, so the button ends at unit
						// scale whatever scale the effect finished at.
						uiEffect.OnShowEnd += delegate {
							btnObj.transform.localScale = Vector3.one;
						};
					}
				}
			}

        }

        void Update()
        {

        }

        void OnClickCallback(GameObject go, PointerEventData eventData)
        {
            // Clicks that arrive while buttons are disabled, or inside the debounce window, are
            // ignored entirely, including by the onClick hook.
            if (!m_btnEnable)
                return;

            if (m_btnClick)
                return;

            m_btnClick = true;
            Sequence s = DOTween.Sequence();//部分特效通过置入队列确保流程结束后取消标记
            // Example: a second tap 0.3 s after the first is dropped, while one at 0.6 s is
            // accepted.
            s.AppendInterval(0.5f);
            s.AppendCallback(delegate
            {
                m_btnClick = false;
            });

            if (onClick != null)
            {
                Debug.Log ("============="+go.name);
                onClick(go);
            }
				
            string btnName = go.name;

			// The start button gets the door-bell sound; every other accepted click plays the
			// generic click sound, even when it has no built-in action.
			if (btnName == sHomeStart) {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_shop_door_bell, 1f, 0f, true);
			} else {
				AudioManager.Instance.PlaySoundEffect (SoundConifgs.Sound_click_button);
			}

			switch (btnName) {
			case sHomeStart:
				{
					// Disables every button for the rest of this object's life, so the scene
					// change cannot be requested twice during the delay.
					m_btnEnable = false;
					AudioManager.Instance.PlaySoundEffect (SoundConifgs.Vo_let_play, 1f, 0f, true);
					// Spawns the Win particle prefab as a child of the pressed button, drawn on
					// the UI sorting layer at order 5 and centred on the button at unit scale.
					GameObject winObj = Instantiate (Resources.Load (AppConfigs.RootPath + "Prefab/Win")as GameObject);
					winObj.transform.SetParent (go.transform, false);
					winObj.GetComponent<Particle2DSystem> ().sortingLayerName = "UI";
					winObj.GetComponent<Particle2DSystem> ().sortingOrder = 5;
					winObj.GetComponent<Particle2DSystem> ().Play ();
					winObj.GetComponent<Particle2DSystem> ().transform.localScale = Vector3.one;
					winObj.GetComponent<Particle2DSystem> ().transform.localPosition = Vector3.zero;
					MySceneManager.Instance.ReplaceScene ("StoryScene", 1.5f);
				}

				break;
			case sHomeShop:
				{
					GameObject shopObj = Instantiate (Resources.Load (AppConfigs.RootPath + "Prefab/ShopLayer")as GameObject);
					// Parented to this object's parent, so the shop sits beside these buttons
					// rather than inside them.
					shopObj.transform.SetParent (transform.parent, false);
				}

				break;
			case sHomeRate:
				{
					RateUsPopUp.CreateAlert ();
				}

				break;
			case sHomePolicy:
				{
					Application.OpenURL ("https://www.studioa.example/privacy/");
				}


				break;
			case sNext:
				{


				}

				break;
			case sBack:
				{


				}

				break;
			case sReset:
				{


				}

				break;
			case sHome:
				{
					// The scene changes only inside the popup callback, and only when the popup
					// reports true; a false answer leaves the current scene as it is.
					PopupLayer popupLayer = ConfirmPopUpController.Instance.CreateAlert();
					if (m_btnHomeMap) {
						popupLayer.UpdateTexte ("Are you sure you want to go back to the selection page? ");
					} else {
						popupLayer.UpdateTexte ("Are you sure you want to go back to the home page？");
					}
					popupLayer.UpdateSize (new Vector2 (500, 500));
					popupLayer.OnCallBack += delegate(bool obj) {
						if (obj) {
							if (m_btnHomeMap) {
								MySceneManager.Instance.ReplaceScene ("ChooseScene", 0.3f);
							} else {
								MySceneManager.Instance.ReplaceScene ("HomeScene", 0.3f);
							}
						} else {
						}
					};
				}

				break;
			case sPhoto:
				{


				}

				break;
			case sShareHome:
				{


				}

				break;
			case sEatAgain:
				{

				}

				break;
            case sMore:
                {


                }

              break;
            default:
				
				break;
			}
        }

		/// <summary>
		/// Switches the named child's EventTriggerListener on or off without changing visibility;
		/// the name must match an existing child.
		/// </summary>
		public void SetButtonTouchEnable(string name, bool enable = true)
		{
			GameObject btnObj = GetButton (name);
			EventTriggerListener.Get(btnObj).enabled = enable;
		}

		/// <summary>
		/// Returns null when no child under this transform matches the name.
		/// </summary>
		public GameObject GetButton(string name)
		{
			Transform btnTransform = transform.Find(name);
			return btnTransform ? btnTransform.gameObject : null;
		}

		/// <summary>
		/// Showing activates the object first so its UIEffect can run, then starts the show effect
		/// after 0.3 s. Hiding plays the disappear effect and defers deactivation. Buttons without
		/// a UIEffect are toggled at once. In every case the listener is switched immediately, so a
		/// hiding button stops taking clicks before it vanishes.
		/// </summary>
		public void ShowButton(string name, bool show = true)
		{
			GameObject btnObj = GetButton (name);
			if (btnObj) {
				UIEffect uiEffect = btnObj.GetComponent<UIEffect> ();
				btnObj.transform.localScale = Vector3.one;
				if (uiEffect) {
					if (show) {
						btnObj.SetActive (show);
						uiEffect.delayShow (0.3f);
					} else {
						uiEffect.disAppear ();
						// The button is deactivated only once the disappear effect ends. Each
						// handler runs once and then removes itself.
						System.Action onEnd = null;
						onEnd = delegate{
							uiEffect.OnDisAppearEnd -= onEnd;
							btnObj.SetActive (show);
						};
						uiEffect.OnDisAppearEnd += onEnd;
					}
				} else {
					btnObj.SetActive (show);
				}
				EventTriggerListener.Get (btnObj).enabled = show;
			}
		}

		public enum GameUIType{
			HomeUI = 0,
			NormalUI,
			ShareUI,
		}

		/// <summary>
		/// HomeUI reveals the four home-screen buttons; NormalUI and ShareUI reveal nothing.
		/// </summary>
		public void ShowUILayer(GameUIType type){
			switch (type) {

			case GameUIType.HomeUI:
				ShowButton (sHomeShop);
				ShowButton (sHomeRate);
				ShowButton (sHomePolicy);
				ShowButton (sHomeStart);
				break;
			case GameUIType.NormalUI:

				break;
			case GameUIType.ShareUI:


				break;

			}
		}
	}
}
