/*
 * Runs a staged mixing scene in which the player adds ingredients to a bowl by dragging, tapping,
 * shaking the device and tilting it, then stirs the batter with a chosen mixing tool. Drag
 * handlers on the ingredient objects start pours, and each pour's finish callback raises the
 * shared m_addCount. FinishAddIngredient then turns each completed stage into the setup of the
 * next one. The order is water and salt, then five butter taps, then three flour scoops into the
 * sieve, then three sieve steps, then a flavor poured by tilting, by a tap or skipped with Next,
 * then stirring. Update reads the accelerometer only while m_accEnable is set, and m_accStep picks
 * between sieve shaking and bottle tilting. Stirring comes from hover callbacks on the tool, which
 * feed MixMananger and the progress bar; moving too fast spills the batter and restarts the mix
 * from a snapshot taken before it began.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace JALVETRO {
    public class MixCookieFlourLayer : BaseLayer {
        public GameObject m_bowl;
        public GameObject m_Ingredients;
        public GameObject m_water;
        public GameObject m_salt;
        public GameObject m_butterPlate;
        public GameObject m_butter;
        public GameObject m_butterButton;
        public GameObject m_flour;
        public GameObject m_flourSpoon;
        public GameObject m_sieve;
        public GameObject m_flavorBottle;
        public GameObject m_flavorScrollView;
        /// <summary>
        /// Takes the snapshot of the bowl contents in ShowMixTool that m_mixtureTextrue keeps.
        /// </summary>
        public ScreenCaptureRect m_capture;
        /// <summary>
        /// Scroll view item of the flavor currently loaded into m_flavorBottle; it is hidden while
        /// chosen and sent back to its slot when another flavor replaces it or the pour ends.
        /// </summary>
        GameObject m_curBottle;
        GameObject m_mixture;
        /// <summary>
        /// Bowl image captured once before the first stir; after a spill the bowl food is reset to
        /// this texture, so mixing starts again from the unmixed look.
        /// </summary>
        Texture2D m_mixtureTextrue;
        public GameObject m_mixToolElectricIcon;
        public GameObject m_mixToolNormalIcon;
        public GameObject m_mixToolElectric;
        public GameObject m_mixToolNormal;
        public GameObject m_mixCollider;
        /// <summary>
        /// Whichever of m_mixToolNormal or m_mixToolElectric was picked; ResetMix, the hover
        /// handlers and OnFinish all act on it, so it must be set before any of them run.
        /// </summary>
        GameObject m_mixTool;
        public Material m_bowMat;
        public GameObject m_progress;
        /// <summary>
        /// Zero makes OnToolHoverCollision pass true to MixMananger.DoMix; any other value passes
        /// false.
        /// </summary>
        int m_mixCount;
        /// <summary>
        /// Shared progress counter for the add stages: water and salt bring it to 2, the fifth
        /// butter tap to 3, and each flour scoop raises it until it reaches 6.
        /// </summary>
        int m_addCount;
        /// <summary>
        /// Sieve steps done since the flour stage ended; it picks the image sieved into the bowl,
        /// and the stage ends at 3.
        /// </summary>
        int m_sieveCount;
        bool m_accEnable;
        /// <summary>
        /// Last accelerometer sample counted in sieve mode; a new sample counts only when its x
        /// differs from this one by more than 0.3.
        /// </summary>
        Vector3 m_startAcc = new Vector3();
        /// <summary>
        /// Number of counted swings; every 40th triggers one SieveFlour, and the count then
        /// restarts.
        /// </summary>
        int m_accCount;
        /// <summary>
        /// 0 while Update treats the accelerometer as sieve shaking, 1 once sieving is done and
        /// Update treats it as bottle tilt.
        /// </summary>
        int m_accStep;
        /// <summary>
        /// Chooses cornflour images at 0 and flour images otherwise; the flour stage sets it to 1
        /// before any sieving.
        /// </summary>
        int m_sieveType;
        /// <summary>
        /// True from the start of a flavor pour until its finish callback; flavor drops made in
        /// that time are sent back.
        /// </summary>
        bool m_isPour;
        /// <summary>
        /// Tool position at the previous hover callback; Vector3.zero marks that no sample is held
        /// yet, so the next callback measures zero movement.
        /// </summary>
        Vector3 m_toolPosition;
        /// <summary>
        /// Fast stirring moves counted in a row; reaching 6 triggers the spill, and the count
        /// resets when the drag ends or the tool leaves the bowl.
        /// </summary>
        int m_fastCount;
        private int m_butterCount;
        /// <summary>
        /// Values match BaseObject.tag on the draggable objects and are also reused as stage ids
        /// passed to FinishAddIngredient.
        /// </summary>
        enum IngredientTag {
            eMixToolNormal = 0,
            eMixTollElectric=1,
            eFloorSpoon=2,
            eSugar = 3,
            eWater=4,
            eButter=5,
        }
        /// <summary>
        /// -1 until a flavor is chosen; it picks the flavor image files and, plus one, the mixture
        /// image folder.
        /// </summary>
        int m_flavorIndex = -1;
        /// <summary>
        /// Subscribes the drag handlers of every child of m_Ingredients that has the matching
        /// components, so all ingredients share OnDragActionTrigger, OnDragBegin and OnDragEnd.
        /// </summary>
        protected override void Start() {
            base.Start();

            foreach (Transform item in m_Ingredients.transform) {
                if (item.GetComponent<CollisionSpriteTool>()) {
                    item.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
                }
                if (item.GetComponent<SpriteDrag>()) {
                    item.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
                    item.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
                }
            }
            m_progress.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_fortune_cookies, 1.0f, 0, true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_put_best_wishes, 1.0f, 3.0f, true);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1.0f, 0.3f, true);
            m_flourSpoon.GetComponent<Container>().AddFront(AppConfigs.RootPath + "Ingredient/aluminum_flour_scoop0.png",
                "front", new Vector2(-0.134f, -0.254f));
            ModuleManager.Instance.EnterModule("food1.0_core_fortunecookie", false);

            // Dropping a flavor item from the scroll view goes to OnFlavorSelected.
            m_flavorScrollView.GetComponent<DragItemScrollViewController>().onDragActionTriggerEvent += new DragItemScrollViewController.DragActionTrigger(OnFlavorSelected);
            // While a new flavor is dragged, tilt input is switched off and the shown bottle is
            // set upright, so it cannot pour mid-drag.
            m_flavorScrollView.GetComponent<DragItemScrollViewController>().m_onDragBegin += delegate (GameObject go) {
                m_accEnable = false;
                m_flavorBottle.transform.localEulerAngles = Vector3.zero;
            };
            // Tilt comes back only if a bottle is already on screen; for the first flavor,
            // OnFlavorSelected turns it on instead.
            m_flavorScrollView.GetComponent<DragItemScrollViewController>().m_onDragEnd += delegate (GameObject go) {
                if (m_flavorBottle.activeSelf) {
                    m_accEnable = true;
                    m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = true;
                }
            };
        }
        /// <summary>
        /// Polls the accelerometer every frame while m_accEnable is set, either counting sieve
        /// swings or tilting the flavor bottle, depending on m_accStep.
        /// </summary>
        protected void Update() {
            if (!m_accEnable) {
                return;
            }
            Vector3 acceleration = Input.acceleration;
            if (m_accStep == 0) {
                // Counts a swing only on a change of more than 0.3 on x from the last counted
                // sample, so holding still or drifting slowly adds nothing; 40 counted swings make
                // one sieve step.
                if (Mathf.Abs(acceleration.x - m_startAcc.x) > 0.3f ) {
                    m_startAcc = acceleration;
                    m_accCount++;
                    if (m_accCount % 40 == 0) {
                        m_accCount = 0;
                        SieveFlour();
                    }

                }
            } else {
                // Only a left tilt (negative x) moves the bottle: x of -0.2 rotates it 18 degrees
                // about z, and passing -0.3 (27 degrees) stops tilt input and starts the pour.
                // Tilting right leaves the last rotation in place.
                if (acceleration.x < 0.0f) {
                    m_flavorBottle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -acceleration.x * 90));
                    if (acceleration.x < -0.3f) {
                        m_accEnable = false;
                        PourFlavor();
                    }
                }
            }

        }
        /// <summary>
        /// Listens to game UI clicks for the Next button; OnEnd removes the same handler.
        /// </summary>
        protected override void OnStart() {
            base.OnStart();
            if (m_gameUI) {
                m_gameUI.GetComponent<GameUIManager>().onClick += OnGameUIClick;
            }

        }
        protected override void OnEnd() {
            if (m_gameUI) {
                m_gameUI.GetComponent<GameUIManager>().onClick -= OnGameUIClick;
            }
            // Stops the stirring loop in case the layer ends while the tool is still in the bowl.
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
        }
        /// <summary>
        /// Next skips the tilt pour: the bottle is disabled and slid away, the current
        /// m_flavorIndex is stored in GameDatas (it stays -1 if no flavor was dropped), and the
        /// scene moves straight to choosing a mixing tool.
        /// </summary>
        protected override void OnGameUIClick(GameObject go) {
            if (go.name == "Btn_Next") {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_click_button, 1.0f, 0, true);
                m_gameUI.ShowButton("Btn_Next", false);

                m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = false;
                m_accEnable = false;
                m_flavorBottle.transform.DOMoveX(6, 1, false);
                GuideManager.Instance.RemoveAllGuides();
                m_flavorScrollView.SetActive(false);
                GameDatas.Instance.m_flavorIndex = m_flavorIndex;
                FinishAddIngredient((int)IngredientTag.eWater);
            }
        }
        /// <summary>
        /// Handles a flavor item dropped from the scroll view: loads that flavor into
        /// m_flavorBottle, enables tilting and tapping, and swaps the previous item back into the
        /// list.
        /// </summary>
        void OnFlavorSelected(GameObject go, Collider2D col) {
            // Ignored while a pour runs, because the pour callbacks still use m_flavorIndex and
            // m_curBottle.
            if (m_isPour) {
                go.GetComponent<UGUIDrag>().BackPosition();
                return;
            }
            m_accEnable = true;
            m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = true;

            m_flavorBottle.transform.position = new Vector3(1.94f, -0.11f);
            m_flavorBottle.SetActive(true);
            m_flavorBottle.transform.localEulerAngles = Vector3.zero;
            go.transform.position = m_flavorBottle.transform.position;
            GuideManager.Instance.ShowGuideDisplay("tilt", m_flavorBottle.transform.position + new Vector3(-1, 1), true, 0, Vector2.zero, Vector3.zero);
            // The item's tag picks the flavor; it selects the bottle sprite below and later the
            // stream, drip and mixture images.
            m_flavorIndex = go.GetComponent<BaseObject>().tag;

            // Returns the previously chosen item to its slot before m_curBottle is replaced, so a
            // swapped-out flavor reappears in the list.
            if (m_curBottle != null) {
                m_curBottle.SetActive(true);
                m_curBottle.transform.position = m_flavorBottle.transform.position;
                m_curBottle.GetComponent<UGUIDrag>().BackPosition();
            }

            go.transform.position = m_flavorBottle.transform.position;
            m_curBottle = go;

            GuideManager.Instance.RemoveGuideMove(-1);
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.GreateChoice(), 1.0f, 0, true);

            m_flavorBottle.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/flavor/1/" + m_flavorIndex + ".png";
            Transform cap = m_flavorBottle.transform.Find("Cap");
            if (cap) {
                cap.gameObject.SetActive(true);
            }

            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open, 1.0f, 0, true);
            // The dropped item is hidden because m_flavorBottle now stands in for it.
            m_curBottle.SetActive(false);
        }
        /// <summary>
        /// Runs when an ingredient or tool is dropped onto its target and dispatches on
        /// BaseObject.tag; the pour branches install onPouring and onPourFinish before
        /// DoPourIngredient starts the pour.
        /// </summary>
        void OnDragActionTrigger(SpriteDrag dragSprite, CollisionSpriteTool tool) {
            GameObject go = dragSprite.gameObject;
            int tag = go.GetComponent<BaseObject>().tag;
            Debug.Log("==========tag=="+tag);
            // A drop made during another pour or egg crack is undone, since those static flags
            // mark an animation in progress.
            if (PourIngredient.isPouring || CrackEgg.isCracking) {
                dragSprite.BackPosition();
                return;
            }
            SortLayerManager layerManager = go.GetComponent<SortLayerManager>();
            if (layerManager) {
                layerManager.SetSortLayer("Make");
            }
            if (tag == (int)IngredientTag.eWater) {
                GameObject particleWater;
                GameObject particleWaterDrop;
                // The water and drop particles are looked up by name under this layer and created
                // only when missing, so later water pours reuse them.
                if (transform.Find("waterParticle")) {
                    particleWater = transform.Find("waterParticle").gameObject;
                } else {
                    particleWater = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Water") as GameObject);
                    particleWater.name = "waterParticle";
                    particleWater.transform.SetParent(transform, false);
                }
                particleWater.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                if (transform.Find("dropParticle")) {
                    particleWaterDrop = transform.Find("dropParticle").gameObject;
                } else {
                    particleWaterDrop = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/WaterDrop") as GameObject);
                    particleWaterDrop.name = "dropParticle";
                    particleWaterDrop.transform.SetParent(transform, false);
                }
                particleWaterDrop.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                // During the pour the kettle switches to its pouring sprite and water is added to
                // the bowl with m_bowMat; both particles are placed at the container's trigger
                // point.
                pourIngredient.onPouring = delegate () {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pouring_juice, 1.0f, 0, true);
                    go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/kettle1.png";
                    m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/water1.png", m_bowMat, true, 3.0f);

                    particleWater.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWater.GetComponent<Particle2DSystem>().Play();
                    particleWaterDrop.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particleWaterDrop.GetComponent<Particle2DSystem>().Play();
                };

                // Water and salt share m_addCount; whichever finishes second brings it to 2 and
                // opens the butter stage.
                pourIngredient.onPourFinish = delegate () {
                    particleWater.GetComponent<Particle2DSystem>().Stop(false);
                    particleWaterDrop.GetComponent<Particle2DSystem>().Stop(false);
                    m_addCount++;
                    if (m_addCount == 2) {
                        FinishAddIngredient((int)IngredientTag.eMixToolNormal);
                    }
                    go.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/kettle0.png";
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.GoodJob(), 1.0f, 0, true);
                };
                pourIngredient.DoPourIngredient();
            } else if (tag == (int)IngredientTag.eSugar) {
                // A new sugar particle is made for each pour, parented to the container and
                // counter-rotated by its pour angle.
                GameObject particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourSugar") as GameObject);
                particle.transform.SetParent(go.transform, false);
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                particle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -go.GetComponent<PourIngredient>().rotateAngle));
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                pourIngredient.onPouring = delegate () {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_salt_shaker, 1.0f, 0, true);
                    m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/bowl_salt.png", m_bowMat, true, 3.0f);

                    particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();
                };

                pourIngredient.onPourFinish = delegate () {
                    particle.GetComponent<Particle2DSystem>().Stop(false);
                    m_addCount++;
                    if (m_addCount == 2) {
                        FinishAddIngredient((int)IngredientTag.eMixToolNormal);
                    }
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_great, 1.0f, 0, true);
                };
                pourIngredient.DoPourIngredient();
            }else if(tag == (int)IngredientTag.eButter) {
                // Butter is not poured: the dragged piece hides and the butter button takes over,
                // and OnButterClick adds the butter tap by tap.
                go.SetActive(false);
                m_butterPlate.GetComponent<UIEffect>().disAppear(true);
                m_butterButton.SetActive(true);

                GuideManager.Instance.ShowGuideTouch(m_butterButton.transform.position, true, 0);
                m_butterButton.GetComponent<SpriteTouchEvent>().enabled = true;

            }else if(tag == (int)IngredientTag.eFloorSpoon) {
                GameObject particle = null;
                if (go.transform.parent.Find("PourFlour")) {
                    particle = go.transform.parent.Find("PourFlour").gameObject;
                } else {
                    particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/PourFlour") as GameObject);
                    particle.name = "PourFlour";
                    particle.transform.SetParent(go.transform.parent, false);
                }
                particle.GetComponent<Particle2DSystem>().sortingLayerName = "MakeFront";
                // Flour scoops follow the liquid and butter stages, so m_addCount is 3 for the
                // first scoop, and scoops are numbered by m_addCount minus 3.
                int preStep = 3;

                go.GetComponent<PourIngredient>().onPouring = delegate () {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_pour_flour, 1.0f, 0, true);
                    particle.transform.position = go.GetComponent<PourIngredient>().triggle.transform.position;
                    particle.GetComponent<Particle2DSystem>().Play();

                    m_flourSpoon.GetComponent<Container>().PourFood(true, 2.5f);
                    // Scoop n (0, 1, 2) adds sieve_flour image a[n], which is 4, then 2, then 1;
                    // the first scoop also lays down sieve_flour5 underneath.
                    int[] a = { 4, 2, 1 };
                    if (m_addCount == preStep) {
                        m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_flour5.png", null, true, 1);
                    }
                    m_sieve.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_flour" + a[m_addCount - preStep] + ".png", null, true, 1);
                };

                go.GetComponent<PourIngredient>().onPourFinish = delegate () {
                    particle.GetComponent<Particle2DSystem>().Stop(false);
                    m_addCount++;
                    // The third scoop brings m_addCount to 6: the flour and the scoop fade out and
                    // the sieving stage begins. Earlier scoops send the scoop back and refill it
                    // once its return move has had time to end.
                    if (m_addCount >= preStep + 3) {
                        m_flour.GetComponent<UIEffect>().disAppear(true);
                        go.GetComponent<UIEffect>().disAppear(true);
                        FinishAddIngredient((int)IngredientTag.eFloorSpoon);
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_fabulous, 1.0f, 0, true);
                        AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_sieve_flour, 1.0f, 0.8f, true);
                    } else {
                        go.GetComponent<SpriteDrag>().BackPosition();
                        Sequence s = DOTween.Sequence();
                        s.AppendInterval(go.GetComponent<SpriteDrag>().backDuring);
                        s.AppendCallback(() => {
                            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_spoon, 1.0f, 0, true);
                            go.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/bowl_flour.png", null, false, 0, new Vector2(-0.341f, -0.214f));
                        });
                    }
                };
                PourIngredient pourIngredient = go.GetComponent<PourIngredient>();
                pourIngredient.DoPourIngredient();
            } else if (tag == (int)IngredientTag.eMixTollElectric) {
                m_mixToolNormalIcon.GetComponent<UIEffect>().disAppear(true);
                m_mixToolElectric.SetActive(true);
                m_mixTool = m_mixToolElectric;
                m_mixTool.transform.position = m_bowl.transform.position+new Vector3(1,3);
                go.GetComponent<UIEffect>().Restart();
                go.SetActive(false);
            } else if (tag == (int)IngredientTag.eMixToolNormal) {
                m_mixToolElectricIcon.GetComponent<UIEffect>().disAppear(true);
                m_mixToolNormal.SetActive(true);
                m_mixTool = m_mixToolNormal;
                m_mixTool.transform.position = m_bowl.transform.position + new Vector3(1, 1);
                go.GetComponent<UIEffect>().Restart();
                go.SetActive(false);
            }
            // Either tool choice enables dragging the tool and sets up the mixer.
            if (tag == (int)IngredientTag.eMixToolNormal || tag == (int)IngredientTag.eMixTollElectric) {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_hit, 1.0f, 0, true);
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_know_what_want, 1.0f, 0.3f, true);
                m_mixTool.GetComponent<SpriteDrag>().enabled = true;
                ResetMix();
            }
        }
        /// <summary>
        /// Sets up MixMananger for a fresh stir; it runs on tool choice and again after a spill, so
        /// it must restore every setting that the mixer and the progress bar use.
        /// </summary>
        void ResetMix() {
            MixMananger.Instance.Reset();
            MixMananger.Instance.m_mixStartIndex = 0;
            // Four mixture images, one per step; the normal tool needs 300 counts per step and the
            // electric tool 200, so a full mix is 1200 or 800 counts.
            MixMananger.Instance.m_mixNumbs = 4;
            int tag = m_mixTool.GetComponent<BaseObject>().tag;
            if (tag == (int)IngredientTag.eMixToolNormal) {
                MixMananger.Instance.m_mixSpeed = 300;
            } else {
                MixMananger.Instance.m_mixSpeed = 200;
            }
            MixMananger.Instance.m_mixRotateSpeed = 0;
            // Mixture images are read from the folder for m_flavorIndex plus one, so the -1
            // default maps to folder 0.
            MixMananger.Instance.m_mixPath = AppConfigs.RootPath + "cookie/mix/" + (m_flavorIndex+1) + "/mixture";
            MixMananger.Instance.m_mixture = m_bowl.GetComponent<Container>().foodRoot;
            MixMananger.Instance.m_material = m_bowMat;
            // Finishing the mix hands over to OnFinish, which guards against being called twice.
            MixMananger.Instance.onMixFinishEvent = delegate () {
                Debug.Log("========mix finished =======");
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_nice, 1.0f, 0, true);
                OnFinish();
            };
            // Each step callback sets the bowl food to 0.9 scale; the spill path sets it back to
            // 1.
            MixMananger.Instance.onMixCallbackEvent = (int step) => {
                if(step == 1) {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_keep_stir_even, 1.0f, 0.3f, true);
                }
                m_bowl.GetComponent<Container>().foodRoot.transform.localScale = Vector3.one * 0.9f;
            };
            m_progress.SetActive(true);
            m_progress.GetComponent<UIEffect>().show();
            m_progress.GetComponent<Progress>().Reset();
            m_progress.GetComponent<Progress>().type = Progress.ProgressType.Normal;
        }
        /// <summary>
        /// Lifts the dragged object to the Tool sort layer; OnDragActionTrigger moves it to Make
        /// when it is dropped on its target.
        /// </summary>
        public void OnDragBegin(SpriteDrag drag) {
            GameObject go = drag.gameObject;
            SortLayerManager layerManager = go.GetComponent<SortLayerManager>();
            if (layerManager) {
                layerManager.SetSortLayer("Tool");
            }
            int tag = go.GetComponent<BaseObject>().tag;
            if (tag == (int)IngredientTag.eFloorSpoon) {
                // flag marks that the scoop was filled; only the first drag fills it here, and
                // later refills come from the flour pour finish.
                if (go.GetComponent<BaseObject>().flag == 0) {
                    go.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/bowl_flour.png", null, false, 0, new Vector2(-0.341f, -0.214f));
                }
                go.GetComponent<BaseObject>().flag = 1;
                m_flourSpoon.GetComponent<SpriteRenderer>().enabled = true;
            }
            // Clears the stir sample so the first hover after a new drag measures no movement.
            m_toolPosition = Vector3.zero;
        }
        /// <summary>
        /// Ending any drag stops the stir loop and clears the earlier fast moves.
        /// </summary>
        public void OnDragEnd(SpriteDrag go) {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            m_fastCount = 0;
        }
        /// <summary>
        /// Called repeatedly while a mixing tool hovers over the bowl; measures how far the tool
        /// moved since the last call and either advances the mix or, after too many fast moves,
        /// spills the batter and restarts.
        /// </summary>
        public void OnToolHoverCollision(Collider2D col, SpriteDrag drag) {
            
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_liquid_mix, 1.0f, true, false, true);
            GameObject go = drag.gameObject;
            if (m_toolPosition.Equals(Vector3.zero)) {
                m_toolPosition = go.transform.position;
            }
            Vector3 newPosition = go.transform.position;
            Vector3 delta = newPosition - m_toolPosition;
            // Movement is the larger of the x and y changes: a move of (0.2, -0.4) gives 0.4,
            // which is above 0.3 and counts as fast.
            float acc = Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y));
            m_toolPosition = newPosition;

            // A fast move shakes the bowl and is counted, but it still falls through to the mix
            // below unless it is the sixth.
            if (acc > 0.3f) {
                m_bowl.transform.DOShakePosition(0.3f, 0.1f, 5, 1, false, true);
                m_fastCount++;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 1.0f, 0, true);
            }
            if (m_fastCount >= 6) {
                // Completes the running bowl tweens so the stronger shake starts from the bowl's
                // rest position.
                DOTween.Kill(m_bowl.transform, true);
                m_bowl.transform.DOShakePosition(0.3f, 0.3f, 5, 1, false, true).SetLoops(3); ;
                m_fastCount = 0;
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_failure, 1.0f, 0, true);
                GameObject particle;
                if (go.transform.parent.Find("batter_particle")) {
                    particle = transform.parent.Find("batter_particle").gameObject;
                }
                else {
                    particle = Instantiate(Resources.Load(AppConfigs.RootPath + "Prefab/Batter") as GameObject);
                    particle.name = "batter_particle";
                    particle.transform.SetParent(transform.parent, false);
                }

                particle.GetComponent<Particle2DSystem>().sortingLayerName = "UI";
                particle.GetComponent<Particle2DSystem>().Play();
                // Dragging is disabled for the whole spill sequence, so hover callbacks cannot mix
                // during it.
                m_mixTool.GetComponent<SpriteDrag>().enabled = false;
                m_mixTool.GetComponent<SpriteDrag>().canDrag = false;
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
                // Sequence: wait 1 s, slide the bowl and tool 6 units right, reset the bowl
                // contents off screen, wait 0.5 s, slide the bowl back and move the tool to (0,
                // 2), then set up the mixer again and re-enable dragging.
                Sequence s = DOTween.Sequence();
                s.AppendInterval(1.0f);
                s.Append(m_bowl.transform.DOMoveX(6, 1, false).SetRelative(true));
                s.Join(m_mixTool.transform.DOMoveX(6, 1, false).SetRelative(true));
               
                s.AppendCallback(() => {
                    particle.GetComponent<Particle2DSystem>().Stop(false);
                    m_bowl.GetComponent<Container>().ResetFood();
                    // The snapshot from ShowMixTool replaces the mixed layers, so the bowl looks
                    // as it did before the first stir.
                    GameObject food = m_bowl.GetComponent<Container>().AddFood(m_mixtureTextrue, null, false, 3);

                    Vector3 scale = Vector3.one;
                    // Scales the snapshot by the ratio of the Native2dScreenUtil size to the pixel
                    // size, times 100, over the scene manager's x scale, and both axes divide by
                    // that x scale; for example, 10.8 over 1080 pixels times 100 with scene scale
                    // 1 gives 1.
                    scale.x *= Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width / m_sceneManager.transform.localScale.x;
                    scale.y *= Native2dScreenUtil.GetScreenHeight() * 100 / Screen.height / m_sceneManager.transform.localScale.x;
                    food.transform.localScale = scale;
                    m_bowl.GetComponent<Container>().foodRoot.transform.localScale = Vector3.one;
                    if (m_mixTool.GetComponent<BaseObject>().tag == (int)IngredientTag.eMixTollElectric) {
                        m_mixTool.GetComponent<Agitator>().StopStickAnimation();
                    }
                    m_mixTool.GetComponent<Agitator>().StopWork();

                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_try_again, 1.0f, 0, true);
                });
                s.AppendInterval(0.5f);
                s.Append(m_bowl.transform.DOMoveX(-6, 1f, false).SetRelative(true));
                s.Join(m_mixTool.transform.DOMove(new Vector3(0, 2), 1.0f, false));
                s.AppendCallback(()=> {
                    ResetMix();
                    m_mixTool.GetComponent<SpriteDrag>().enabled = true;
                    m_mixTool.GetComponent<SpriteDrag>().canDrag = true;
                });
            } else {
                // The normal tool needs a move of at least 0.01 to mix; the electric tool mixes on
                // every hover call, even when still.
                int tag = m_mixTool.GetComponent<BaseObject>().tag;
                float threshold = 0;
                if (tag == (int)IngredientTag.eMixToolNormal) {
                    threshold = 0.01f;
                }
                if (acc >= threshold) {
                    if (m_mixCount == 0) {
                        MixMananger.Instance.DoMix(true);
                    } else {
                        MixMananger.Instance.DoMix(false);
                    }
                    // Progress is counts done over all counts: 600 of 4 × 300 shows 50% for the
                    // normal tool, and 600 of 4 × 200 shows 75% for the electric one.
                    float count = MixMananger.Instance.m_mixNumbs * MixMananger.Instance.m_mixSpeed;
                    m_progress.GetComponent<Progress>().UpdateManualPercent(100f * MixMananger.Instance.mixCurrentCount / count);
                }

            }
        }

        /// <summary>
        /// Leaving the bowl stops the sound and resets the fast-move count, so the six fast moves
        /// must fall within one stay over the bowl.
        /// </summary>
        public void OnToolHoverOutCollision(Collider2D col, SpriteDrag drag) {
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            m_fastCount = 0;
        }
        /// <summary>
        /// Ending a drag of an actual tool stops its Agitator work (and the electric tool's stick
        /// animation) and clears the stir sample.
        /// </summary>
        public void OnSpriteDragToolEnd(SpriteDrag drag) {
            Debug.LogError("========OnSpriteDragToolEnd =======");
            GameObject go = drag.gameObject;
            int tag = go.GetComponent<BaseObject>().tag;
            if (tag == (int)IngredientTag.eMixTollElectric) {
                m_mixTool.GetComponent<Agitator>().StopStickAnimation();
                m_mixTool.GetComponent<Agitator>().StopWork();
            }
            if (tag == (int)IngredientTag.eMixToolNormal) {
                m_mixTool.GetComponent<Agitator>().StopWork();
            }
            AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_liquid_mix);
            m_toolPosition = Vector3.zero;
        }

        /// <summary>
        /// Each tap adds one butter piece to the bowl, stepping left by 0.32: tap 1 adds
        /// bowl_butter0 at x 1.0, tap 2 adds bowl_butter1 at 0.68, up to tap 5 with bowl_butter4 at
        /// -0.28.
        /// </summary>
        public void OnButterClick() {
            // The button is off while a piece is added and is turned back on below unless the
            // fifth tap ended the stage, so taps cannot stack.
            m_butterButton.GetComponent<SpriteTouchEvent>().enabled = false;
            m_butterCount++;
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_liquid_hit, 1.0f, 0, true);
            m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/bowl_butter"+(m_butterCount-1)+".png"
                , m_bowMat,true, 1, new Vector3( 1.0f - 0.32f *(m_butterCount-1), 0));
            if(m_butterCount == 5) {
                m_butterButton.SetActive(false);
                GuideManager.Instance.RemoveAllGuides();
                // The fifth tap also adds bowl_butter1 again, at x 1.0 − 1.6 = −0.6.
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/bowl_butter1.png"
                                , m_bowMat, true, 1, new Vector3(1.0f - 0.32f * m_butterCount, 0));
                m_addCount++;
                // This reaches 3 only once water and salt have both finished; it then opens the
                // flour stage.
                if (m_addCount == 3) {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_ah_ha, 1.0f, 0f, true);
                    FinishAddIngredient((int)IngredientTag.eMixTollElectric);
                }
            } else {
                m_butterButton.GetComponent<SpriteTouchEvent>().enabled = true;
                // The button image shows butter{count}, so after tap 1 it shows butter1.
                m_butterButton.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "Ingredient/butter"+m_butterCount+".png";
            }
        }
        /// <summary>
        /// Tapping the sieve does the same as 40 counted shakes.
        /// </summary>
        public void OnSieveClick() {
            SieveFlour();
        }
        /// <summary>
        /// Performs one sieve step: lowers the sieve's top layer, adds a flour layer to the bowl
        /// and shakes the sieve for 2 s. Input is off during the shake and comes back after it,
        /// until three steps end the stage.
        /// </summary>
        private void SieveFlour() {
            GameObject curSievel = m_sieve;
            GuideManager.Instance.RemoveAllGuides();
            curSievel.GetComponent<SpriteTouchEvent>().enabled = false;
            m_accEnable = false;
            AudioManager.Instance.PlayMusic(SoundConifgs.Sound_shake, 1.0f, true, false, true);
            curSievel.GetComponent<SpriteTouchEvent>().enabled = false;
            curSievel.GetComponent<Container>().PourFoodLastLayer(1.6f);
            // m_sieveCount 0, 1, 2 reads a[2], a[1], a[0], giving images 1, 2, 4, the reverse of
            // the order the scoop used.
            int[] a = { 4, 2, 1 };
            if (m_sieveType == 0) {
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_cornflour" + a[2 - m_sieveCount] + ".png",
                     m_bowMat, true, 1);
            } else {
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "Ingredient/inbowl/sieve_flour" + a[2 - m_sieveCount] + ".png",
                    m_bowMat, true, 1);
            }
            curSievel.GetComponent<FlourFall>().ShowAnimation();
            Sequence s = DOTween.Sequence();
            s.Append(curSievel.transform.DOShakePosition(2.0f, 0.5f, 5, 0, false, true));
            s.AppendCallback(() => {
                // The count is raised only after the shake, so the image chosen above used the old
                // value.
                m_sieveCount++;
                curSievel.GetComponent<FlourFall>().StopAnimation();
                AudioManager.Instance.StopMusicByPath(SoundConifgs.Sound_shake);
                // Third step: the sieve fades, the flavor stage opens and Next is shown;
                // m_accEnable stays false until a flavor is dropped.
                if (m_sieveCount >= 3) {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_good_job, 1.0f, 0, true);
                    curSievel.GetComponent<UIEffect>().disAppear(true);
                    FinishAddIngredient((int)IngredientTag.eSugar);
                    m_gameUI.ShowButton("Btn_Next", true);
                } else {
                    GuideManager.Instance.ShowGuideDisplay("shake", curSievel.transform.position + new Vector3(0, 1), true, 0, Vector2.zero, Vector3.zero);
                    curSievel.GetComponent<SpriteTouchEvent>().enabled = true;
                    m_accEnable = true;
                }
            });
        }

        /// <summary>
        /// Sets up the next stage; step reuses IngredientTag values as stage ids: 0 after water and
        /// salt, 1 after butter, 2 after flour, 3 after sieving and 4 after the flavor.
        /// </summary>
        void FinishAddIngredient(int step) {
            if (step == (int)IngredientTag.eMixToolNormal) {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1.0f, 0, true);
                m_butterPlate.SetActive(true);
                m_butter.SetActive(true);
            } else if(step == (int)IngredientTag.eMixTollElectric) {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1.0f, 0, true);

                m_flour.SetActive(true);
                m_flourSpoon.SetActive(true);
                m_sieve.SetActive(true);
                // The sieve stays untouchable until the flour is in.
                m_sieve.GetComponent<SpriteTouchEvent>().enabled = false;
            } else if (step == (int)IngredientTag.eFloorSpoon) {
                // Uses the flour images while sieving and restarts the step count; enabling
                // accelerometer input here starts shaking in Update, since m_accStep is still 0.
                m_sieveType = 1;
                m_sieveCount = 0;
                GuideManager.Instance.ShowGuideDisplay("shake", m_sieve.transform.position + new Vector3(0, 1), true, 0, Vector2.zero, Vector3.zero);
                m_sieve.GetComponent<SpriteTouchEvent>().enabled = true;
                m_accEnable = true;
            }else if (step == (int)IngredientTag.eSugar) {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1.0f, 0, true);
                m_flavorScrollView.SetActive(true);
                // Switches Update from shaking to tilting; input itself waits for a flavor to be
                // dropped.
                m_accStep = 1;

            } else if (step == (int)IngredientTag.eWater) {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_tool_slide, 1.0f, 0, true);
                ShowMixTool();
            }
        }
        /// <summary>
        /// Tapping the bottle pours without tilting.
        /// </summary>
        public void OnFlavorBottleClick() {
            PourFlavor();
        }
        /// <summary>
        /// Pours the chosen flavor: blocks new selections and the Next button, opens the cap, and
        /// on finish stores the flavor in GameDatas and passes to FinishAddIngredient.
        /// </summary>
        void PourFlavor() {
            m_isPour = true;
            m_accEnable = false;
            m_flavorBottle.GetComponent<SpriteTouchEvent>().enabled = false;
            GuideManager.Instance.RemoveAllGuides();
            m_flavorScrollView.SetActive(false);
            m_gameUI.ShowButton("Btn_Next", false);
            Transform cap = m_flavorBottle.transform.Find("Cap");
            if (cap) {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open, 1.0f, 0, true);
                cap.gameObject.SetActive(false);
            }

            // The stream child may be absent; each use checks for it.
            Transform stream = m_flavorBottle.transform.Find("Stream");

            m_flavorBottle.GetComponent<PourIngredient>().onPouring = delegate () {
                AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_water_drop, 1.0f, 0, true);
                if (stream) {
                    stream.GetComponent<DynamicAsset>().url = AppConfigs.RootPath + "cookie/flavor/2/flow" + m_flavorIndex + ".png";
                    stream.GetComponent<SpriteRenderer>().DOFade(1, 0.3f);
                }
                m_bowl.GetComponent<Container>().AddFood(AppConfigs.RootPath + "cookie/flavor/2/drip" + m_flavorIndex + ".png", null, true, 1, new Vector3(0, 0.5f));
            };
            m_flavorBottle.GetComponent<PourIngredient>().onPourFinish = delegate () {
                if (stream) {
                    AudioManager.Instance.PlaySoundEffect(SoundConifgs.Sound_bottle_open, 1.0f, 0, true);
                    stream.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
                }
                // Returns the poured flavor's item to the list and clears the pour flag before
                // moving on to the tool choice.
                if (m_curBottle != null) {
                    m_curBottle.SetActive(true);
                    m_curBottle.transform.position = m_flavorBottle.transform.position;
                    m_curBottle.GetComponent<UGUIDrag>().BackPosition();
                }
                m_curBottle = null;
                m_isPour = false;
                m_gameUI.ShowButton("Btn_Next", false);
                GameDatas.Instance.m_flavorIndex = m_flavorIndex;
                FinishAddIngredient((int)IngredientTag.eWater);
            };
            PourIngredient pourIngredient = m_flavorBottle.GetComponent<PourIngredient>();
            pourIngredient.DoPourIngredient();
        }
        /// <summary>
        /// Captures the bowl once, shows both tool icons, wires the drop and drag handlers for the
        /// icons and tools, and preloads the four mixture images for the chosen flavor.
        /// </summary>
        void ShowMixTool() {
            // The capture runs only while no snapshot exists, with the bowl still showing the
            // unmixed ingredients; the spill path reuses it.
            if (m_mixtureTextrue == null) {
                GameObject mask = m_bowl.GetComponent<Container>().foodMask;
                // The capture rectangle spans 4.8 by 4 units, centred on the bowl's food mask.
                m_capture.SetLefTopPosition(mask.transform.position + new Vector3(-2.4f, 2, 0));
                m_capture.SetRightBottomPosition(mask.transform.position + new Vector3(2.4f, -2, 0));
                m_capture.AddCaptureTarget(mask.transform);
                m_mixtureTextrue = m_capture.Capture(true);
            }
            AudioManager.Instance.PlaySoundEffect(SoundConifgs.Vo_try_automatic_mixer, 1.0f, 0.5f, true);
            m_mixCollider.SetActive(true);
            m_mixToolElectricIcon.SetActive(true);
            m_mixToolNormalIcon.SetActive(true);
            // Icon dragging waits until each icon's show effect ends.
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = false;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = false;
            m_mixToolNormalIcon.GetComponent<UIEffect>().OnShowEnd += () => {
                m_mixToolNormalIcon.GetComponent<SpriteDrag>().enabled = true;
            };
            m_mixToolElectricIcon.GetComponent<UIEffect>().OnShowEnd += () => {
                m_mixToolElectricIcon.GetComponent<SpriteDrag>().enabled = true;
            };
            // The icons use the same drop handler as the ingredients, which dispatches on tags 0
            // and 1.
            m_mixToolElectricIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
            m_mixToolNormalIcon.GetComponent<CollisionSpriteTool>().DragActionTriggerEvent = this.OnDragActionTrigger;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
            m_mixToolElectricIcon.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnBeginDragAction += this.OnDragBegin;
            m_mixToolNormalIcon.GetComponent<SpriteDrag>().OnEndDragAction += this.OnDragEnd;
            // Hover callbacks on the tools drive the stirring, and ending a tool's drag stops its
            // agitator.
            CollisionSpriteTool toolElectric = m_mixToolElectric.GetComponent<CollisionSpriteTool>();
            toolElectric.m_onHoverCollisions += this.OnToolHoverCollision;
            toolElectric.m_onHoverOutCollisions += this.OnToolHoverOutCollision;
            m_mixToolElectric.GetComponent<SpriteDrag>().OnEndDragAction += this.OnSpriteDragToolEnd;

            CollisionSpriteTool toolNormal = m_mixToolNormal.GetComponent<CollisionSpriteTool>();
            toolNormal.m_onHoverCollisions += this.OnToolHoverCollision;
            toolNormal.m_onHoverOutCollisions += this.OnToolHoverOutCollision;
            m_mixToolNormal.GetComponent<SpriteDrag>().OnEndDragAction += this.OnSpriteDragToolEnd;

            // i from 0 to 3 loads mixture1.png to mixture4.png, matching the four mix steps set in
            // ResetMix.
            for(int i= 0; i< 4;i++) {
                LoadAssetURL("cookie/mix/" + (m_flavorIndex + 1) + "/mixture" + (i + 1 )+ ".png");
            }
        }
        /// <summary>
        /// Set by the first OnFinish, so the mix-finish event advances the scene only once.
        /// </summary>
        bool finished;
        void OnFinish() {
            if(finished) {
                return;
            }
            finished = true;
            // The tool and the progress bar are put away before handing over to the base layer's
            // next step.
            m_mixTool.GetComponent<SpriteDrag>().enabled = false;
            m_mixTool.GetComponent<UIEffect>().disAppear(true);
            m_progress.GetComponent<UIEffect>().disAppear(true);
            OnNextStep(1,-1);
        }
    }
}
