/*
 * Runs the step where the player makes four dimsum wrappers by flavoring dough in a machine. A
 * flavor picked from the scroll view appears as a bottle, and tilting the device or tapping the
 * bottle pours it, tinting the dough in the machine. Pressing the machine button stores that
 * flavor in GameDatas.Instance.m_flavorsIndex[m_wrapperCount], which MakeDimsumLayer later reads.
 * The button press then animates a wrapper onto the board and, after the fourth, calls
 * OnNextStep(1). The flags m_canDragBottle, m_isPour and m_accEnable gate input so that one pour
 * runs at a time.
 */
using DG.Tweening;
using UnityEngine;

namespace JALVETRO
{
	public class MakeDimsumWrapperLayer : BaseLayer {
		public WrapperMachine m_machine;
		public GameObject m_board;
		public GameObject m_dough;
		public GameObject m_flavorBottle;
		public GameObject m_flavorScrollView;
		
		GameObject m_curBottle;
		
		/// <summary>
		/// Wrappers already made; it indexes m_flavorsIndex and the board offsets, and the step
		/// ends at 4.
		/// </summary>
		int m_wrapperCount = 0;
		/// <summary>
		/// Flavor of the last poured bottle, taken from the bottle item's BaseObject.tag; it is -1
		/// until the first pour.
		/// </summary>
		int m_flavorIndex = -1;
		/// <summary>
		/// Enables tilt-to-pour in Update.
		/// </summary>
		bool m_accEnable = false;
		bool m_isPour;
		/// <summary>
		/// Cleared while pouring or while a wrapper is being made, so new bottle choices are sent
		/// back and new pours are refused.
		/// </summary>
		bool m_canDragBottle = true;
		


        protected override void Start() {
            base.Start();
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_slide_sight , 1, 0);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_dimsum , 1, 0.3f);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_so_many_flavors , 1, 3.5f);
            ModuleManager.Instance.EnterModule("food1.0_core_dimsum", false);
			// The same mask texture is set as both the main texture and the mask texture on the
			// machine's material.
			ResManager.Instance.LoadAsset(new ResManager.Asset(AppConfigs.RootPath+"dimsum/1/mask.png" , ResManager.AssetType.Sprite , ResManager.AssetPath.StreamingAssets , false) , (asset) => {
						m_machine.m_maskMat.SetTexture("_MainTex" , asset.sprite.texture);
						m_machine.m_maskMat.SetTexture("_MaskTex" , asset.sprite.texture);
					} , null);
			m_machine.onButtonClick = () => {
				GameDatas.Instance.m_flavorsIndex[m_wrapperCount] = m_flavorIndex;
				m_canDragBottle = false;
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_hit);
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_yo_ho , 1, 0.5f);
				AudioManager.Instance.PlayMusic(SoundConifgs.Sound_freezer_running, 1, true ,false , true);
				GuideManager.Instance.RemoveAllGuides();
				m_machine.m_wrapper.GetComponent<DynamicAsset>().url = AppConfigs.RootPath+"dimsum/1/wrapper" + (m_flavorIndex + 1) + ".png";
				// The shake loops forever and is stopped by DOKill when the wrapper reaches the
				// board.
				m_machine.transform.DOShakePosition(0.3f , new Vector2 (0.06f , 0.06f), 10).SetLoops(-1);
				// These are the same offsets MakeDimsumLayer uses when it rebuilds the board, so
				// the positions match between the two steps.
				Vector3 offset = new Vector3(0.7f - 0.4f * m_wrapperCount, -0.1f + 0.1f * m_wrapperCount);
				Sequence seq = DOTween.Sequence();
				// Each press lowers the machine's food root further, relative to where it is: 0.05
				// for the first press, then 0.10, and so on.
				seq.Append(m_machine.GetComponent<Container>().foodRoot.transform.DOMoveY(-0.05f * (m_wrapperCount + 1) , 1).SetRelative(true));
				seq.AppendCallback(
					() => {
						m_machine.m_wrapper.SetActive(true);
					});
				seq.Append(m_machine.m_wrapper.transform.DOMove(new Vector3(1 , -0.3f) , 1).SetRelative(true));
				seq.AppendCallback(
					() => {
						m_machine.m_wrapper.GetComponent<SpriteRenderer>().sortingOrder = 50;
					});
				seq.Append(m_machine.m_wrapper.transform.DOMove(m_board.transform.position + offset , 2));   
				seq.Join(m_machine.m_wrapper.transform.DOScale(Vector3.one * 0.8f , 2));   
				seq.AppendCallback( 
					() => {
						m_machine.transform.DOKill(false);
						AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_freezer_running);
						GameObject go = m_board.GetComponent<Container>().AddFood(AppConfigs.RootPath+"dimsum/1/wrapper" + (m_flavorIndex+1) +".png", null, false , 1 , offset );
						go.transform.localScale = Vector3.one * 0.8f;
						m_wrapperCount ++;
						// Below four, the machine resets and the flavor list returns for the next
						// wrapper.
						if (m_wrapperCount < 4) {
							m_machine.Reset();
							GuideManager.Instance.ShowGuideTouch(m_machine.m_button.transform.position , true);
							m_machine.machineEnable = true;
							m_flavorScrollView.SetActive(true);
							m_canDragBottle = true;
                        m_machine.transform.position = m_machine.GetComponent<UIEffect>().targetPos;
                    } else {
							m_flavorScrollView.SetActive(false);
							OnNextStep(1);
						}
					});
				// The four dumpling images for this flavor, _1 to _4, are loaded here;
				// MakeDimsumLayer shows them while filling and folding.
				for(int i = 0 ; i < 4 ; i ++)
				{
					LoadAssetURL("dimsum/2/dumpling" + (m_flavorIndex + 1) + "_" + (i +1)  + ".png");
				}
			};
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().onDragActionTriggerEvent += OnFlavorSelected;
			// Dragging a flavor item turns off tilt and straightens the bottle; dropping it turns
			// tilt back on only while a bottle is shown and no pour is running.
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().m_onDragBegin += (go) => {
								m_accEnable = false;
								m_flavorBottle.transform.localEulerAngles = Vector3.zero;
							};
			m_flavorScrollView.GetComponent<DragItemScrollViewController>().m_onDragEnd += (go) => {
								if (m_flavorBottle.activeSelf && !m_isPour) {
									m_accEnable = true;
									m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = true;
								}
							};
			m_dough.GetComponent<UIEffect>().OnShowEnd += () => {
        		AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bread_fall);
				m_dough.transform.SetParent(m_machine.GetComponent<Container>().foodRoot.transform);
					  	GuideManager.Instance.ShowGuideTouch(m_machine.m_button.transform.position , true);
						m_flavorScrollView.SetActive(true);
								m_machine.machineEnable = true;
							m_machine.GetComponent<Container>().AddSpritMask(m_dough , m_machine.m_maskMat);
				};
        }
		/// <summary>
		/// Only a leftward tilt counts. The angle is -acc.x * 90, so acc.x = -0.2 gives 18°. Below
		/// -0.3 (27°) the bottle pours once, and m_accEnable is cleared so it does not pour again
		/// on later frames.
		/// </summary>
		void Update () {
			if (m_accEnable == false) {
				return;
			}
			Vector3 acc = Input.acceleration;
			if (acc.x < 0) {
				m_flavorBottle.transform.localRotation = Quaternion.Euler(new Vector3(0 , 0 , - acc.x * 90));
				if (acc.x < -0.3f) {
					m_accEnable = false;
					PourFlavor();
				}
			}
		}

		/// <summary>
		/// The chosen item is hidden and shown through the shared m_flavorBottle at a fixed spot. A
		/// previously chosen item is sent back to the list. The bottle image uses tag + 1, and the
		/// cap returns to its "cappos" anchor.
		/// </summary>
		void OnFlavorSelected(GameObject go, Collider2D col) {
			if (m_canDragBottle == false) {
				go.GetComponent<UGUIDrag>().BackPosition();
				return;
			}
			if (m_isPour) {
				go.GetComponent<UGUIDrag>().BackPosition();
				return;
			}
			m_accEnable = true;
			m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = true;
			m_flavorBottle.transform.position = new Vector3(-0.48f, 2.03f);
			m_flavorBottle.SetActive(true);
			m_flavorBottle.transform.localEulerAngles = Vector3.zero;
			go.transform.position = m_flavorBottle.transform.position;
			GuideManager.Instance.ShowGuideDisplay("tilt" , m_flavorBottle.transform.position + new Vector3(-1 , 1) , true);
			if (m_curBottle != null) {
				m_curBottle.SetActive(true);
				m_curBottle.transform.position = m_flavorBottle.transform.position;
				m_curBottle.GetComponent<UGUIDrag>().BackPosition();
			}
			go.transform.position = m_flavorBottle.transform.position;
			m_curBottle = go;
			GuideManager.Instance.RemoveGuideMove(-1);
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice());
			m_flavorBottle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath+"dimsum/1/color" + (m_curBottle.GetComponent<BaseObject>().tag + 1) + "_bottle2.png";
			Transform cap = m_flavorBottle.transform.Find("cap");
			if (cap) {
				cap.transform.localPosition = m_flavorBottle.transform.Find("cappos").localPosition;
			}
			AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
			m_curBottle.SetActive(false);
		}

		public void OnFlavorBottleClick() {
			PourFlavor();
		}

		/// <summary>
		/// This needs m_curBottle set by OnFlavorSelected. Checking and clearing m_canDragBottle
		/// first means a tap and a tilt in the same pour start it only once.
		/// </summary>
		void PourFlavor() {
			if (m_canDragBottle == false) {
				return;
			}
			m_canDragBottle = false;
			m_machine.machineEnable = false;
			m_isPour = true;
			m_accEnable = false;
			GameObject tempBottle = m_flavorBottle;
			m_flavorIndex = m_curBottle.GetComponent<BaseObject>().tag;
			tempBottle.GetComponent<SpriteTouchEvent>().enabled = false;
			GuideManager.Instance.RemoveAllGuides();
			Transform cap = tempBottle.transform.Find("cap");
			if (cap) {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open);
				cap.DOMove(new Vector3(0 , 10) , 0.6f);
			}
			GameObject particle = Instantiate( Resources.Load(AppConfigs.RootPath+"Prefab/CornDrop") as GameObject );
			particle.GetComponent<Particle2DSystem>().configValues.texture = Resources.Load(AppConfigs.RootPath+"Texture/dimsum/drop" + (m_flavorIndex + 1)) as Texture2D;
			particle.transform.SetParent(tempBottle.transform.parent , false);
			particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
			// Each pour callback places a flavor blob at (-0.8, 1.5), grows it to 1.5 times its
			// size and fades it to half. It then adds flavored dough under the machine mask at the
			// dough's local position, and fades the blob away.
			tempBottle.GetComponent<PourIngredient>().onPouring = () => {
				AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop);
				particle.transform.position = tempBottle.GetComponent<PourIngredient>().triggle.transform.position;
				particle.GetComponent<Particle2DSystem>().Play();
				GameObject go = m_machine.GetComponent<Container>().AddFood(AppConfigs.RootPath+"dimsum/1/color" + (m_flavorIndex +1)  + ".png" , null, true , 1 , new Vector2(-0.8f , 1.5f));
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.8f);
				seq.Append(go.transform.DOScale(Vector3.one * 1.5f , 1));
				seq.Append(go.GetComponent<SpriteRenderer>().DOFade(0.5f , 1));
				seq.AppendCallback(
					() => {
						m_machine.GetComponent<Container>().AddFood(AppConfigs.RootPath+"dimsum/1/dough" + (m_flavorIndex +1) + ".png" , m_machine.m_maskMat , true , 2 , m_dough.transform.localPosition );
					});
				seq.Append(go.GetComponent<SpriteRenderer>().DOFade(0 , 1.5f));
			};
			// After a pour the bottle item returns to the list and m_curBottle is cleared. After a
			// 0.5 s delay, input unlocks, the particle is destroyed and the button is enabled
			// again.
			tempBottle.GetComponent<PourIngredient>().onPourFinish = () => {
				particle.GetComponent<Particle2DSystem>().Stop(false);
				if (m_curBottle != null) {
					m_curBottle.SetActive(true);
					m_curBottle.transform.position = tempBottle.transform.position;
					m_curBottle.GetComponent<UGUIDrag>().BackPosition();
				}
				tempBottle.SetActive(false);
				m_curBottle = null;
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(0.5f);
				seq.AppendCallback(
					() => {
						m_isPour = false;
						m_canDragBottle = true;
						Destroy(particle);
						GuideManager.Instance.ShowGuideTouch(m_machine.m_button.transform.position , true);
						m_machine.machineEnable = true;
					});
			};
			// Both callbacks are assigned before DoPourIngredient starts, so they are in place
			// when the pour begins.
			PourIngredient ing = tempBottle.GetComponent<PourIngredient>();
			ing.DoPourIngredient();
		}
	}
}
