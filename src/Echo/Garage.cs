/*
 * Drives the garage screen. Each time it is shown, it rebuilds a horizontal, snapping lineup of
 * car cells from the available car manifests and their matching "_Garage" prefabs. It restores the
 * saved car and each car's last skin and colour from GameInfo, then wires the scroll-snap events.
 * Snapping to a cell changes m_selectedCarIdx, swaps which car shows its large copy, and shows
 * either the skin and HSV colorizer panel or the purchase panel, depending on whether the car is
 * unlocked. m_carManifests, m_carPrototypes and m_cars are parallel lists that share one car
 * index. m_initializing blocks colour saving until the one-frame-delayed setup has finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using VelvaLia;
using DG.Tweening;

namespace Echo
{
    public class Garage : UIDialogBase
    {

        /// <summary>
        /// Which customization panel is active. UpdateCustomizePanel only refreshes for kSkins or
        /// kColorize, so kUpgrade leaves the thumbs and colorizer as they are.
        /// </summary>
        public enum ActivePanelEnum
        {
            kSkins,
            kColorize,
            kUpgrade
        }

        /// <summary>
        /// Replaced on every SetupScrollViewContent from the InventoryManager list, then pruned to
        /// the manifests that have a garage prefab, so its indexes match m_carPrototypes and
        /// m_cars.
        /// </summary>
        [SerializeField] private List<CarManifest> m_carManifests;

        /// <summary>
        /// One garage prefab per kept manifest, in manifest order; cleared and refilled on each
        /// rebuild.
        /// </summary>
        [SerializeField] private List<GameObject>   m_carPrototypes = new List<GameObject>();
        /// <summary>
        /// The lineup controllers instantiated from m_carPrototypes, at the same indexes; each one
        /// owns a large selected copy under m_selectedCarParent.
        /// </summary>
        [SerializeField] private List<GarageCarController2>  m_cars = new List<GarageCarController2>();

        /// <summary>
        /// UpdateCustomizePanel clears entries 0 to 3 by index and then fills one entry per skin,
        /// so the list needs at least four entries and at least as many as any car's SkinCount.
        /// </summary>
        public List<SkinThumbController> m_skinThumbs = new List<SkinThumbController>();

        public Material     m_xrayMaterial          = null;

        public Text         m_coinText;

        public GameObject   CarSelectCellPrefab;
        public ScrollRect   CarSelectScrollRect;
        public Transform    m_selectedCarParent;
        public Text         m_selectedCarNameText;

        /// <summary>
        /// OrientCars blends a car's Y rotation from this value at world x = -50 to
        /// m_rightScreenYRotation at x = 50.
        /// </summary>
        public float        m_leftScreenYRotation;
        public float        m_rightScreenYRotation;

        /// <summary>
        /// Passed to each car's Init as the scale of its large selected copy; m_lineupCarScale is
        /// the scale of the small lineup model.
        /// </summary>
        public float        m_selectedCarScale      = 18f;
        public float        m_lineupCarScale        = 8f;

        public Text         m_buyMessageText        = null;
        public Button       m_buyButton             = null;
        public Text         m_buyText               = null;

        public Button       m_buyColorizerButton    = null;
        public Text         m_buyColorizerText      = null;

        /// <summary>
        /// Holds the colour most recently given to SetColorizor; the sliders are not read back into
        /// it.
        /// </summary>
        public Color        m_colorizeColor         = Color.white;
        public Image        m_ColorSwatch;
        public Slider       m_ColorHue;
        public Slider       m_ColorSaturation;
        public Slider       m_ColorValue;

        /// <summary>
        /// The car whose large copy is currently shown, so RefreshUI knows which one to hide. It
        /// stays -1 until SetupScrollViewContent sets it.
        /// </summary>
        private int         m_lastSelectedCarIdx    = -1;
        /// <summary>
        /// Index into all three parallel lists; it is set from the saved PlayerCar and then by
        /// scroll-snap screen changes.
        /// </summary>
        private int         m_selectedCarIdx        = 0;

        private ActivePanelEnum     m_activePanel;

        /// <summary>
        /// True from Awake or OnShow until OneFrameDelay finishes; while it is true,
        /// RecordCurrentSelectedCarColor writes nothing.
        /// </summary>
        private bool                m_initializing = false;

        public ActivePanelEnum ActivePanel

        {
            get { return m_activePanel; }
            set { m_activePanel = value; }
        }


        /// <summary>
        /// Subscribes to the in-garage skin change signal, which OnDestroy removes, and resets the
        /// sliders to white (hue 0, saturation 0, value 1).
        /// </summary>
        protected override void Awake ()
        {
            base.Awake ();

            EchoSignalManager.Instance.SubscribeToSignal<SkinManifest>("kChangeCarSkinInGarage", OnSkinChange);

            m_activePanel = ActivePanelEnum.kSkins;
            SetColorizor(Color.white);
            m_activePanel = ActivePanelEnum.kSkins;
            m_initializing = true;
        }

        private void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal<SkinManifest>("kChangeCarSkinInGarage", OnSkinChange);
        }


        /// <summary>
        /// The order matters. Setting m_initializing first stops colour saving, the lineup is
        /// rebuilt before the snap handlers are attached, and the selection itself waits one frame.
        /// </summary>
        public override void OnShow(object parameter = null)
        {
            m_initializing = true;
            base.OnShow(null);

            // Coins are shown with thousands grouping and no decimals.
            m_coinText.text = EchoServiceLocator.singleton.GameInfo.GetRequiredInfoItemInt("TotalCoins").ToString("N0");

            SetupScrollViewContent();


            HorizontalScrollSnap scrollSnap = CarSelectScrollRect.GetComponent<HorizontalScrollSnap>();
            // Unsubscribed first, so each reopening keeps one copy of each handler.
            scrollSnap.OnScreenChange -= OnScrollCellChange;
            scrollSnap.OnScreenChange += OnScrollCellChange;
            scrollSnap.OnMoving -= OnMoving;
            scrollSnap.OnMoving += OnMoving;
            scrollSnap.OnStopped -= OnStopped;
            scrollSnap.OnStopped += OnStopped;
            scrollSnap.OnStarted -= OnStarted;
            scrollSnap.OnStarted += OnStarted;

            // The snap and car selection run a frame later, after Unity has carried out the
            // deferred Destroy of the old cells, so only the new lineup is in the content.
            StartCoroutine(OneFrameDelay());

            EchoServiceLocator.singleton.GameInfo.SetInfoItem("HasNewCarNotification", false.ToString());
        }


        /// <summary>
        /// Jumps to the saved car without animation, selects it and updates its panels, orients the
        /// lineup, and only then turns colour saving back on.
        /// </summary>
        private IEnumerator OneFrameDelay()
        {
            yield return null;

            CarSelectScrollRect.GetComponent<HorizontalScrollSnap>().SetCurrentSnapItem(m_selectedCarIdx, false);
            RefreshUISetCar();
            OrientCars();
            m_initializing = false;
        }


        /// <summary>
        /// Saves the car as PlayerCar only when it is unlocked, and stores the selected car's
        /// colour under its current skin before the dialog closes.
        /// </summary>
        public void OnBackButtonPressed()
        {
            SetInGameSelectedCar();
            RecordCurrentSelectedCarColor(m_cars[m_selectedCarIdx].SkinColor);
            EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
            UIManager.singleton.CloseDialog("GarageUI");
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Exit Garage");
        }


        /// <summary>
        /// Cell buttons send "kCarSelect_SelectCar" with the IntParam set during setup, which is
        /// the car's index, so the parameter is cast back to int.
        /// </summary>
        protected override void OnUIButtonPressed (string buttonType, object parameter)
        {
            switch (buttonType)
            {
                case "kCarSelect_SelectCar":
                    OnCarSelectCellClicked((int)parameter);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only starts an animated snap; the selection itself changes when the snap reports the new
        /// screen to OnScrollCellChange.
        /// </summary>
        private void OnCarSelectCellClicked(int index)
        {
            CarSelectScrollRect.GetComponent<HorizontalScrollSnap>().SetCurrentSnapItem(index, true);
        }

        /// <summary>
        /// Fired by the scroll snap when it lands on a new cell; RefreshUI swaps the selected car
        /// only when the index actually changed.
        /// </summary>
        private void OnScrollCellChange(int index)
        {
            m_selectedCarIdx = index;
            RefreshUI();

            EchoServiceLocator.singleton.SoundManager.PlayClip("Garage Car cycle");
        }

        /// <summary>
        /// When scrolling starts, the dialog's PlayMaker FSM fades its panels out; OnStopped fades
        /// them back in.
        /// </summary>
        private void OnStarted()
        {
            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
            fsm.SendEvent("FadeAllOff");
        }

        /// <summary>
        /// Reorients every car on each move event so the rotation follows the scroll position.
        /// </summary>
        private void OnMoving()
        {
            OrientCars();
        }

        /// <summary>
        /// Each stop also commits the car under the snap to PlayerCar, but only if that car is
        /// unlocked.
        /// </summary>
        private void OnStopped()
        {
            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
            fsm.SendEvent("FadeAllOn");
            SetInGameSelectedCar();
        }

        /// <summary>
        /// Maps each car's world x to a rotation. For example, x = -50 gives 0 and the left
        /// rotation, x = 0 gives 0.5 and the midpoint, and x = 25 gives 75 / 100 = 0.75. Any x
        /// beyond ±50 is clamped to the edge rotation.
        /// </summary>
        private void OrientCars()
        {
            for (int a = 0; a < m_cars.Count; a++)
            {
                Vector3 pos = m_cars[a].transform.position;
                pos.x = Mathf.Clamp(pos.x, -50, 50);
                pos.x += 50;
                float percent = pos.x / 100;

                Vector3 rot = m_cars[a].transform.eulerAngles;
                rot.y = Mathf.Lerp(m_leftScreenYRotation, m_rightScreenYRotation, percent);
                m_cars[a].transform.eulerAngles = rot;
            }
        }

        /// <summary>
        /// Linear search by CodeName that returns the first match. An unknown or null name gives 0,
        /// so the first car is selected.
        /// </summary>
        private int GetInGameSelectedCarIndex(string _name)
        {
            int index = 0;

            // determine which index it is
            for (int a = 0; a < m_carManifests.Count; a++)
            {
                if( m_carManifests[a].CodeName == _name )
                {
                    index = a;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// A locked selection leaves the previously saved PlayerCar unchanged.
        /// </summary>
        public void SetInGameSelectedCar()
        {
            if (EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(m_carManifests[m_selectedCarIdx].CodeName))
            {
                EchoServiceLocator.singleton.GameInfo.SetInfoItem("PlayerCar", m_carManifests[m_selectedCarIdx].CodeName);
            }
        }

        /// <summary>
        /// Keeps manifest order and looks for a prefab named CodeName + "_Garage". A manifest with
        /// no match is dropped, so each prototype stays paired with its manifest.
        /// </summary>
        private void  CreatCarPrototypesPrefabsList()
        {
            List<GameObject> garageCars = EchoServiceLocator.singleton.PrefabMap.GetAllPrefabsOfCatagory("Garage Cars");
            m_carManifests.RemoveAll(manifest => !garageCars.Exists(car => car.name == manifest.CodeName + "_Garage"));

            foreach (CarManifest manifest in m_carManifests)
            {
                foreach (GameObject car in garageCars)
                {
                    // Does this car correspond to the required manifest?
                    if (car.name == (manifest.CodeName + "_Garage"))
                    {
                        m_carPrototypes.Add(car);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the previous car's large copy before the new one is selected. When the index has
        /// not changed, it does nothing, so the copy's scale-in tween is not restarted.
        /// </summary>
        private void RefreshUI()
        {
            if (m_lastSelectedCarIdx != m_selectedCarIdx) {
                m_cars[m_lastSelectedCarIdx].DeselectMe();
                RefreshUISetCar();
            }
        }


        /// <summary>
        /// Shows the selected car's large copy and localized name, then branches on unlock: owned
        /// cars get the options and customize panel, locked cars get the price and purchase panel.
        /// </summary>
        private void RefreshUISetCar()
        {
            m_cars[m_selectedCarIdx].SelectMe();
            m_lastSelectedCarIdx = m_selectedCarIdx;

            m_selectedCarNameText.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(m_carManifests[m_selectedCarIdx].DisplayName);

            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();

            if (EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(m_carManifests[m_selectedCarIdx].CodeName))
            {
                fsm.SendEvent("TurnOnOptions");
                UpdateCustomizePanel();
            }
            else
            {
                fsm.SendEvent("TurnOnPriceToPay");
                UpdatePurchasePanel();
            }
        }


        public void    SetupScrollViewContent()
        {
            // Called on every OnShow. The old cells and selected copies, m_carPrototypes and m_cars are
            // cleared first.
            ClearScrollViewContent();

            // The whole manifest list is replaced here, which discards the pruning done on the
            // previous show.
            m_carManifests = EchoServiceLocator.singleton.InventoryManager.GetListOfAvailableCarManifests();

            CreatCarPrototypesPrefabsList();

            // Get last selected car from game info
            string lastSelectedCarName;
            // A missing or unknown PlayerCar makes GetInGameSelectedCarIndex return 0.
            EchoServiceLocator.singleton.GameInfo.GetInfoItem("PlayerCar", out lastSelectedCarName);

            m_selectedCarIdx = GetInGameSelectedCarIndex(lastSelectedCarName);
            // Set equal to the selected index so that the later RefreshUISetCar call has no
            // earlier car to hide.
            m_lastSelectedCarIdx = m_selectedCarIdx;

            // build UI
            float rollingx = 0;
            // Cells are laid out left to right by their own widths. For example, with 300-unit
            // cells the x positions are 0, 300 and 600, and rollingx ends at 900.
            for (int a = 0; a < m_carPrototypes.Count; a++)
            {
                GameObject cellObj = Instantiate(CarSelectCellPrefab);
                RectTransform carRect = cellObj.GetComponent<RectTransform>();
                carRect.SetParent(CarSelectScrollRect.content, false);
                carRect.anchoredPosition = new Vector2(rollingx, carRect.anchoredPosition.y);
                rollingx += carRect.rect.width;

                GameObject carObj = Instantiate(m_carPrototypes[a]);

                carObj.transform.SetParent(carRect);
                // The model is centred horizontally in its cell and pulled forward to z = -100.
                carObj.transform.localPosition = new Vector3(carRect.rect.width * 0.5f, 0, -100);

                GarageCarController2 car = carObj.GetComponent<GarageCarController2>();
                // Init also clones the car as its large selected copy, so the gray or colourful
                // state set next reaches both models.
                car.Init(m_selectedCarParent, m_lineupCarScale, m_selectedCarScale);

                if (EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(m_carManifests[a].CodeName))
                {
                    car.MakeCarColorful();
                }
                else
                {
                    car.MakeCarGray();
                }

                // Must be added before SetLastSkin, which reads m_cars at this index.
                m_cars.Add(car);

                // Set up car controller to last car/skin used (or just the first skin in the list for the first boot)
                SetLastSkin(a);

                // Set up SignalButton to allow us to touch this cell and launch the control dialog
                cellObj.GetComponentInChildren<SignalButton>().IntParam = a;
            }

            // size scrollview for correct snapping
            CarSelectScrollRect.content.sizeDelta = new Vector2((rollingx), CarSelectScrollRect.content.sizeDelta.y);

            // An index outside the built lineup falls back to the first car.
            if (m_selectedCarIdx < 0 || m_selectedCarIdx >= m_carPrototypes.Count)
            {
                m_selectedCarIdx = 0;
            }
        }

        /// <summary>
        /// Reads the skin name saved under "&lt;CodeName&gt;_lastskin" and uses "Default" when
        /// nothing is stored. The skin and its saved colour are applied only if the car's
        /// SkinController knows that name. A car without a SkinController gets white.
        /// </summary>
        private void    SetLastSkin(int _carIndex)
        {
            GarageCarController2 car = m_cars[_carIndex];
            SkinController skinController = car.GetComponent<SkinController>();

            if( skinController != null )
            {
                string key = GetLastSkinKey(_carIndex);
                string lastskin = string.Empty;

                lastskin = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("LastCarSkins", key);
                if(lastskin == null || lastskin == string.Empty)
                {
                    lastskin = "Default";
                }

                SkinManifest entry = skinController.GetSkin(lastskin);
                // Only a matched skin is applied and coloured; OnColorizerChange reads the entry.
                if(entry != null)
                {
                    car.ChangeSkin(entry);
                    OnColorizerChange(_carIndex, entry);
                }
            }
            else
            {
                // No SkinController.  Set Default Color.
                if( Debug.isDebugBuild )
                {
                    Debug.LogWarning(m_carManifests[_carIndex] + " is missing a SkinController. This needs to be fixed!");
                }
                car.ChangeColor(Color.white);
                SetColorizor(Color.white);
            }
        }

        /// <summary>
        /// Signal handler for picking a skin. If the skin has no stored value in CarSkinsUnlocked,
        /// it costs coins: for example, 500 coins and a cost of 200 leave 300, which is shown and
        /// saved, and the skin is marked "1". With too few coins, it opens the coin store and
        /// changes nothing.
        /// </summary>
        public void OnSkinChange(SkinManifest _skinentry)
        {
            GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

            if(gameInfo.GetInventoryValueForKey("CarSkinsUnlocked", _skinentry.CodeName) == string.Empty)
            {
                int coins = gameInfo.GetRequiredInfoItemInt("TotalCoins");

                if (coins < _skinentry.Cost)
                {
                    OnCoinsButtonPressed();
                    return;
                }

                coins -= _skinentry.Cost;
                m_coinText.text = coins.ToString("N0");
                gameInfo.SetInfoItem("TotalCoins", coins.ToString());

                gameInfo.AddInventoryItemToCategory("CarSkinsUnlocked", _skinentry.CodeName, "1");
            }


            // Must run before ChangeSkin. The car's Skin is still the old one here, so the current
            // colour is saved under the old skin's key.
            RecordCurrentSelectedCarColor(m_cars[m_selectedCarIdx].SkinColor);

            // Loads the new skin's saved colour, or its default colour, into the sliders and onto
            // the car before the skin material is swapped.
            OnColorizerChange(m_selectedCarIdx, _skinentry);

            m_cars[m_selectedCarIdx].ChangeSkin(_skinentry);

            string key = GetLastSkinKey(m_selectedCarIdx);
            // Remembers this skin for the next SetLastSkin of this car.
            EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("LastCarSkins", key, _skinentry.CodeName);
        }

        /// <summary>
        /// The key is "&lt;CodeName&gt;_skm_&lt;skin CodeName&gt;". The selected car also updates
        /// the sliders and swatch; other cars only get the colour applied.
        /// </summary>
        private void OnColorizerChange(int _carIndex, SkinManifest _skinentry)
        {
            GarageCarController2 car = m_cars[_carIndex];

            // if there is a color in gameinfo for this skin of this vehicle, use it.  else, the skin's default color.

            string key = GetLastSkinColorKey(_carIndex, _skinentry);

            Color c;
            if(GetColorFromSkinColorKey(key, out c) == false)
            {
                c = _skinentry.DefaultColor;
            }

            if (m_selectedCarIdx == _carIndex)
            {
                SetColorizor(c);
                PushColorChange(c);
            }
            else
            {
                car.ChangeColor(c);
            }
        }

        /// <summary>
        /// Children are gathered into a list first, then destroyed; after that, the large copies
        /// under m_selectedCarParent go too.
        /// </summary>
        private void ClearScrollViewContent()
        {
            List<Transform> transforms = new List<Transform>();

            for(int a = 0; a < CarSelectScrollRect.content.childCount; a++)
            {
                transforms.Add(CarSelectScrollRect.content.GetChild(a));
            }

            for(int b = 0; b < transforms.Count; b++)
            {
                Destroy(transforms[b].gameObject);
            }

            // The cars' large selected copies go with them.
            for(int c = 0; c < m_selectedCarParent.childCount; c++)
            {
                Destroy(m_selectedCarParent.GetChild(c).gameObject);
            }

            m_carPrototypes.Clear();
            m_cars.Clear();
        }

        /// <summary>
        /// A car without a SkinController gets empty thumbs and a white colorizer. Otherwise, the
        /// first four thumbs are cleared and one thumb is filled per skin index, skipping null
        /// entries.
        /// </summary>
        public void UpdateCustomizePanel()
        {
            if (m_activePanel == ActivePanelEnum.kSkins || m_activePanel == ActivePanelEnum.kColorize)
            {
                SkinController controller = m_cars[m_selectedCarIdx].GetComponent<SkinController>();
                if (controller == null)
                {
                    // Clear out textures
                    for (int a = 0; a < m_skinThumbs.Count; a++)
                    {
                        m_skinThumbs[a].InitSkin(null);
                        SetColorizor(Color.white);
                    }
                }
                else
                {
                    GarageCarController2 car = m_cars[m_selectedCarIdx];

                    for (int b = 0; b < 4; b++)
                    {
                        m_skinThumbs[b].InitSkin(null);
                    }

                    for (int b = 0; b < controller.SkinCount; b++)
                    {

                        SkinManifest entry = controller.GetSkin(b);
                        if (entry != null)
                        {
                            m_skinThumbs[b].InitSkin(entry);
                        } 
                    }

                    Color c = car.SkinColor;
                    // The alpha is forced to 1 so the swatch is opaque whatever alpha the stored
                    // or default colour has.
                    c.a = 1;
                    SetColorizor(c);
                }

                UpdateColorizerPanel();
            }
        }

        /// <summary>
        /// Subscribes before starting the purchase so that the "PurchaseVehicleUnlock" reply
        /// reaches OnVehicleUnlockPurchased, which unsubscribes again.
        /// </summary>
        public void OnBuyButtonPressed()
        {
            if (Debug.isDebugBuild)  Debug.Log("OnBuyButtonPressed");

            string vehicleID = m_carManifests[m_selectedCarIdx].CodeName;

            EchoSignalManager.Instance.SubscribeToSignal<bool, string>("PurchaseVehicleUnlock", OnVehicleUnlockPurchased);
            EchoServiceLocator.singleton.EconomyManager.PurchaseVehicleUnlock(vehicleID);
        }

        /// <summary>
        /// On success, the car and its copy lose their gray state. In both cases, RefreshUISetCar
        /// re-checks the unlock and shows the matching panel.
        /// </summary>
        public void OnVehicleUnlockPurchased(bool success, string vehicleID)
        {
            if (Debug.isDebugBuild) Debug.Log(String.Format("Garage OnVehicleUnlockPurchased({0}, {1})", success, vehicleID));
            EchoSignalManager.Instance.UnsubscribeToSignal<bool, string>("PurchaseVehicleUnlock", OnVehicleUnlockPurchased);
            if (success)
            {
                m_cars[m_selectedCarIdx].MakeCarColorful();
            }
            RefreshUISetCar();
        }


        /// <summary>
        /// The buy button is shown only when the unlock can be bought. Its label is the localized
        /// buy word followed by the price string, and the message depends on IsLootable.
        /// </summary>
        public void UpdatePurchasePanel()
        {
            string vehicleID = m_carManifests[m_selectedCarIdx].CodeName;
            bool   isAvailableForPurchase = EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlockAvailableToPurchase(vehicleID);

            m_buyButton.gameObject.SetActive(isAvailableForPurchase);

            if (isAvailableForPurchase)
            {
                EchoLocalizationManager loc = EchoServiceLocator.singleton.LocMgr;
                bool isLootableCar = m_carManifests[m_selectedCarIdx].IsLootable;

                string msg = isLootableCar ? loc.GetLocalizedString("loc_Only_Available_etc") : loc.GetLocalizedString("loc_Limited_Edition");
                string price = EchoServiceLocator.singleton.EconomyManager.GetVehicleUnlockPrice(vehicleID);

                m_buyMessageText.text = msg;
                m_buyText.text = string.Format("{0} {1}", loc.GetLocalizedString("loc_BUY"), price);
            }
        }

        /// <summary>
        /// The colorizer costs a fixed 150 coins per car; for example, 200 coins leave 50.
        /// Ownership is recorded by storing the car's CodeName in "CarColorizerCategory". With too
        /// few coins, it opens the coin store.
        /// </summary>
        public void OnBuyColorizerButtonPressed()
        {
            if (Debug.isDebugBuild) Debug.Log("OnBuyColorizerButtonPressed");

            // check for coins...
            GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

            int coins = gameInfo.GetRequiredInfoItemInt("TotalCoins");

            if( coins >= 150 ) 
            {
                coins -= 150;
                m_coinText.text = coins.ToString("N0");
                gameInfo.SetInfoItem("TotalCoins", coins.ToString());

                string key = m_carManifests[m_selectedCarIdx].CodeName;
            
                gameInfo.AddInventoryItemToCategory("CarColorizerCategory", key, key);
                UpdateColorizerPanel();
            }
            else
            {
                OnCoinsButtonPressed();
            }
        }

        /// <summary>
        /// The buy controls and the HSV controls are exclusive: an owned colorizer shows the
        /// sliders and swatch and hides the buy button and text.
        /// </summary>
        public void UpdateColorizerPanel()
        {
            bool isAvailable = EchoServiceLocator.singleton.GameInfo.IsKeyInInventory("CarColorizerCategory", m_carManifests[m_selectedCarIdx].CodeName);

            m_buyColorizerButton.gameObject.SetActive(isAvailable == false);
            m_buyColorizerText.gameObject.SetActive(isAvailable == false);

            m_ColorHue.gameObject.SetActive(isAvailable);
            m_ColorSaturation.gameObject.SetActive(isAvailable);
            m_ColorValue.gameObject.SetActive(isAvailable);

            m_ColorSwatch.gameObject.SetActive(isAvailable);
        }


        /// <summary>
        /// Moves the sliders to the colour's HSV values; for example, pure red (1, 0, 0) gives hue
        /// 0, saturation 1, value 1. It does not recolour the car; OnColorizerChange follows it
        /// with PushColorChange.
        /// </summary>
        public void SetColorizor(Color _color)
        {
            float h,s,v;
            h = s = v = 0;
            Color.RGBToHSV(_color, out h, out s, out v);

            m_ColorHue.value = h;
            m_ColorSaturation.value = s;
            m_ColorValue.value = v;

            m_ColorSwatch.color = _color;
            m_colorizeColor = _color;
        }

        private Color HSVSlidersToColor()
        {
            return Color.HSVToRGB(m_ColorHue.value, m_ColorSaturation.value, m_ColorValue.value);

        }

        /// <summary>
        /// Each slider handler rebuilds the whole colour from all three sliders and applies it to
        /// the selected car.
        /// </summary>
        public void OnHueChange()
        {
            Color c = HSVSlidersToColor();
            PushColorChange(c);
        }

        public void OnSaturationChange()
        {
            Color c = HSVSlidersToColor();
            PushColorChange(c);
        }

        public void OnValueChange()
        {
            Color c = HSVSlidersToColor();
            PushColorChange(c);
        }

        /// <summary>
        /// Colours the swatch and the selected car, which forwards the colour to its large copy.
        /// Nothing is saved here; saving happens in RecordCurrentSelectedCarColor.
        /// </summary>
        public void PushColorChange(Color _newCarColor)
        {
            m_ColorSwatch.color = _newCarColor;
            m_cars[m_selectedCarIdx].ChangeColor(_newCarColor);
        }

        /// <summary>
        /// For example, a car named "tanganika" gives "tanganika_lastskin" in the LastCarSkins
        /// category.
        /// </summary>
        public string GetLastSkinKey(int _carIndex)
        {
            return m_carManifests[_carIndex].CodeName + "_lastskin";
        }

        /// <summary>
        /// The channels are stored under this key with "R", "G" or "B" appended.
        /// </summary>
        public string GetLastSkinColorKey(int _carIndex, SkinManifest _skin)
        {
            // ex. "tanganika_skm_default"
            return m_carManifests[_carIndex].CodeName + "_" + "skm" + "_" + _skin.CodeName;
        }

        /// <summary>
        /// Reads the three CarColors channels. Any null channel returns false, while an empty
        /// channel keeps white's 1. The result is true if at least one channel was parsed: for
        /// example, R "0.5" with G and B empty gives (0.5, 1, 1) and true.
        /// </summary>
        public bool GetColorFromSkinColorKey(string _key, out Color _color)
        {
            _color = Color.white;
            bool gotOne = false;

            string channelValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("CarColors", _key + "R");
            if(channelValue == null)
            {
                return false;
            }
            else if(channelValue != string.Empty)
            {
                _color.r = float.Parse(channelValue);
                gotOne = true;
            }

            channelValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("CarColors", _key + "G");
            if (channelValue == null)
            {
                return false;
            }
            else if (channelValue != string.Empty)
            {
                _color.g = float.Parse(channelValue);
                gotOne = true;
            }

            channelValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("CarColors", _key + "B");
            if (channelValue == null)
            {
                return false;
            }
            else if (channelValue != string.Empty)
            {
                _color.b = float.Parse(channelValue);
                gotOne = true;
            }

            return gotOne;
        }

        /// <summary>
        /// Saves the red, green and blue channels as strings under the selected car's current skin
        /// key; alpha is not stored. It writes nothing while m_initializing is true.
        /// </summary>
        public void RecordCurrentSelectedCarColor(Color _color)
        {
            if (m_initializing == false)
            {
                string val;

                string key = GetLastSkinColorKey(m_selectedCarIdx, m_cars[m_selectedCarIdx].Skin);

                val = _color.r.ToString();
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("CarColors", key + "R", val);

                val = _color.g.ToString();
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("CarColors", key + "G", val);

                val = _color.b.ToString();
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("CarColors", key + "B", val);
            }
        }

        /// <summary>
        /// Switches the state machine to the coin store and swaps this dialog for the coin purchase
        /// dialog.
        /// </summary>
        public void OnCoinsButtonPressed()
        {
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Coin Store");
            UIManager.singleton.SwapDialogs("CoinPurchaseDialog", "GarageUI");
        }
    }


}
