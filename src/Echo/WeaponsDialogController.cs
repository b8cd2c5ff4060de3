/*
 * Drives a weapon selection and upgrade dialog. On show it rebuilds a horizontal snapping scroll
 * with one cell per inventory weapon plus a trailing "more" cell, and makes a hidden large 3D
 * preview for each weapon that has a 3D icon. selectedWeaponIndex is the shared state: it is set
 * from the show parameter and from scroll snap changes, and read by RefreshUI and the upgrade
 * purchase. Upgrades spend TotalCoins through GameInfo and emit WeapLevelUpgrade; any upgrade that
 * can't go ahead opens the coin purchase dialog instead. A one-time forced tutorial locks
 * navigation and points at the upgrade button until that button is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using VelvaLia;

namespace Echo
{
	public class WeaponsDialogController : UIDialogBase
	{
		//Input
		public Text WeaponNameLabel;
		public Image WeaponImage;
		/// <summary>
		/// Multiplier on the 3D icon's scale for the large preview clones under WeaponImage; the
		/// small cell clones use the icon's own scale.
		/// </summary>
		public float Weapon3DImageScale = 2.0f;
		public Text WeaponStageTitleLabel;
		public SignalButton WeaponStageTitleButton;
		/// <summary>
		/// One pip per stage: the first weaponLevel entries get WeaponStageEarnedColor and the rest
		/// white, so level 2 with four pips colors indices 0 and 1.
		/// </summary>
		public Image[] WeaponStageImages;
		public Color WeaponStageEarnedColor;
		public Text WeaponStageDescriptionLabel;
		public Text WeaponStageCostLabel;
		public GameObject WeaponUpgradeButtonGameObject;
		public Text WeaponUnlockAtLevelLabel;
		public GameObject WeaponUnlockAtLevelButtonGameObject;
		public Text TotalCoinLabel;
		public GameObject WeaponInfoBacking;
		public GameObject WeaponMoreGameObject;
		public Sprite MoreSprite;
		/// <summary>
		/// Each clone is expected to have a RectTransform, a child Image, a child SignalButton and
		/// a WeaponSelectCell with a BadgeImage.
		/// </summary>
		public GameObject WeaponSelectCellPrefab;
		/// <summary>
		/// Needs a HorizontalScrollSnap component, and RefreshUI finds a weapon's cell with
		/// content.GetChild(index), so child order must match weapon index.
		/// </summary>
		public ScrollRect WeaponSelectScrollRect;
		public Button BackButton;
		
		//Private State
		private int selectedWeaponIndex = -1;
		/// <summary>
		/// True from ShowUpgradeForceFlow until HideUpgradeForceFlow, so the restore and the
		/// seen-flag writes run once per flow.
		/// </summary>
		private bool inForceFlow;
		/// <summary>
		/// Large preview clones keyed by weapon index, only for weapons with an Icon3D; filled in
		/// SetupScrollViewContent and destroyed in ClearScrollViewContent.
		/// </summary>
		private Dictionary<int, GameObject> weaponImage3DObjects = new Dictionary<int, GameObject>();

		public override void OnShow(object parameter = null)
		{
			// The show parameter is not passed to the base; it is used here as the weapon index.
			base.OnShow(null);

			//A lot of the weapon display is on exclusive layers and rendered to texture
			//So just set the ortho flag until the layering is resolved
			GetComponentInParent<Canvas>().worldCamera.orthographic = true;
			
			if(parameter != null)
			{
				// A non-null parameter must be a boxed int or the cast throws; out-of-range values
				// are reset to 0 in SetupScrollViewContent, and a null parameter keeps the index
				// from the last show.
				selectedWeaponIndex = (int)parameter;
			}

			// Content must exist before RefreshUI, which indexes both the preview dictionary and
			// the scroll content children.
			SetupScrollViewContent();
			RefreshUI();

			// OnClose removes this handler, so reopening the dialog does not add another.
			WeaponSelectScrollRect.GetComponent<HorizontalScrollSnap>().OnScreenChange += OnScrollCellChange;
		}
		
		public override void OnClose()
		{
			base.OnClose();

			WeaponSelectScrollRect.GetComponent<HorizontalScrollSnap>().OnScreenChange -= OnScrollCellChange;

			// Undoes the orthographic switch made in OnShow.
			GetComponentInParent<Canvas>().worldCamera.orthographic = false;
		}

        protected override void OnUIButtonPressed(string buttonType, System.Object parameter)
        {
            switch (buttonType)
            {
                case "WeaponsDialog_UpgradeButton":

                    // Runs before the purchase attempt, so the tutorial is recorded as finished
                    // even when coins are short and the coin dialog opens.
                    HideUpgradeForceFlow();

                    OnWeaponUpgradeClicked();

                    break;

                case "WeaponsDialog_SelectWeaponButton":

                    // The parameter is the cell's SignalButton IntParam, which
                    // SetupScrollViewContent sets to the weapon index.
                    OnWeaponSelectCellClicked((int)parameter);

                    break;
            }
        }

		void OnWeaponUpgradeClicked()
		{
			WeaponManifest weapon = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(selectedWeaponIndex);
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

			int weaponLevel = gameInfo.GetWeaponLevel(weapon.Id);
			int totalCoins = gameInfo.GetRequiredInfoItemInt("TotalCoins");

			// Upgrade levels are indexed from 0, so the last is GetNumberUpgradeLevels() - 1: with
			// 4 levels, level 2 can buy level 3 and level 3 cannot. A negative level, the max
			// level or too few coins all fall through to the coin dialog.
			if (weaponLevel >= 0 && weaponLevel < (weapon.GetNumberUpgradeLevels() - 1) && totalCoins >= weapon.GetUpgradeLevel(weaponLevel + 1).UpgradeCost)
			{
				//Upgrade weapon to next level, charge the player
				gameInfo.SetWeaponLevel(weapon.Id, weaponLevel + 1);

				// Coins are stored as a string info item; 500 coins minus a 120 cost stores "380".
				gameInfo.SetInfoItem("TotalCoins", (totalCoins - weapon.GetUpgradeLevel(weaponLevel + 1).UpgradeCost).ToString());

				//Fire off upgrade signal
				EchoSignalManager.Instance.EmitSignal<string>("WeapLevelUpgrade", weapon.Id);

				RefreshUI();
			}
			else
			{
				//Show the dialog to purchase coins
				UIManager.singleton.SwapDialogs("CoinPurchaseDialog", "WeaponsDialog", null);
			}
		}

		/// <summary>
		/// Cells are laid side by side by adding each cell's rect width to the next
		/// anchoredPosition.x, and the sum becomes the content width: three weapon cells 200 wide
		/// plus the more cell give 800. The more cell ends up at child index equal to the weapon
		/// count.
		/// </summary>
		public void SetupScrollViewContent()
		{
			//Clear the existing content of our scroll view
			ClearScrollViewContent();

			// Weapon indices whose cells show a notification badge.
			List<int> notifications = EchoServiceLocator.singleton.FTUEManager.GetWeaponsWithUpgradeFTUENotifications();

			//Make our scroll view width large enough to hold all of our content cells
			float currentWidth = 0;
			
			//Iterate over the number of weapons and instantiate a cell for each
			for(int i = 0; i < EchoServiceLocator.singleton.InventoryManager.GetWeaponCount(); ++i)
			{
				//Get the manifest data for the current weapon and generate a clone
				WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(i);
				GameObject newCell = GameObject.Instantiate(WeaponSelectCellPrefab);
				
				RectTransform cloneTransform = newCell.GetComponent<RectTransform>();
				// Passing false keeps the prefab's local layout instead of its world position.
				cloneTransform.SetParent(WeaponSelectScrollRect.content, false);
				cloneTransform.anchoredPosition = new Vector2(currentWidth, cloneTransform.anchoredPosition.y);
				currentWidth += cloneTransform.rect.width;

				if (weaponManifest.Icon3D != null)
				{
					//Set the image color to transparent, we're going to use a 3D clone instead
					newCell.GetComponentInChildren<Image>().color = Color.clear;

					// This cell clone keeps its world transform when parented, then its local
					// position is overwritten: x centers it in the cell, while y and z come from
					// the icon prefab.
					WeaponUIItem new3DCell = GameObject.Instantiate(weaponManifest.Icon3D).GetComponent<WeaponUIItem>();
					new3DCell.transform.SetParent(cloneTransform);
					new3DCell.transform.localPosition = new Vector3(cloneTransform.rect.width / 2.0f, weaponManifest.Icon3D.transform.localPosition.y, weaponManifest.Icon3D.transform.localPosition.z);
					// Sets the world rotation from the prefab's local angles.
					new3DCell.transform.eulerAngles = weaponManifest.Icon3D.transform.localEulerAngles;
					new3DCell.transform.localScale = weaponManifest.Icon3D.transform.localScale;

					// Locked weapons are fully grayed with their default effects off.
					if(!EchoServiceLocator.singleton.GameInfo.GetWeaponUnlocked(weaponManifest.Id))
					{
						new3DCell.EnableDefaultEffects(false);
						new3DCell.SetGrayness(1.0f);
					}
					else
					{
						new3DCell.SetGrayness(0.0f);
					}

					// A second clone per weapon becomes the large preview under WeaponImage, with
					// its z doubled and its scale multiplied by Weapon3DImageScale.
					new3DCell = GameObject.Instantiate(weaponManifest.Icon3D).GetComponent<WeaponUIItem>();
					new3DCell.transform.SetParent(WeaponImage.transform);
					new3DCell.transform.localPosition = new Vector3(weaponManifest.Icon3D.transform.localPosition.x, weaponManifest.Icon3D.transform.localPosition.y, weaponManifest.Icon3D.transform.localPosition.z * 2.0f);
					new3DCell.transform.eulerAngles = weaponManifest.Icon3D.transform.localEulerAngles;
                    new3DCell.transform.localScale = weaponManifest.Icon3D.transform.localScale * Weapon3DImageScale;

					if(EchoServiceLocator.singleton.GameInfo.GetWeaponUnlocked(weaponManifest.Id))
                    {
                        new3DCell.EnableSelectedEffects(true);
                        new3DCell.SetGrayness(0.0f);
                    }
                    else
                    {
						new3DCell.EnableDefaultEffects(false);
						new3DCell.SetGrayness(1.0f);
					}

                    // Stays hidden until RefreshUI activates the selected weapon's preview.
                    new3DCell.gameObject.SetActive(false);

					// Add throws on a duplicate key, so the dictionary must be emptied first,
					// which ClearScrollViewContent does.
					weaponImage3DObjects.Add(i, new3DCell.gameObject);
				}
				else
				{
					// Flat icon path: the cell image shows Icon at full color.
					newCell.GetComponentInChildren<Image>().color = Color.white;
					newCell.GetComponentInChildren<Image>().sprite = weaponManifest.Icon;
				}

				//Set the properties on the button in our clone. We have some custom code to handle updating button states
				//after the scrollrect has finished its interpolation
				newCell.GetComponentInChildren<SignalButton>().IntParam = i;

				// The badge shows only for indices in the notification list.
				newCell.GetComponent<WeaponSelectCell>().BadgeImage.gameObject.SetActive(notifications.Contains(i));
			}

			//Buy more weapons cell
			GameObject buyMoreWeaponsCell = GameObject.Instantiate(WeaponSelectCellPrefab);
			RectTransform buyMoreWeaponsCellTransform = buyMoreWeaponsCell.GetComponent<RectTransform>();
			buyMoreWeaponsCellTransform.SetParent(WeaponSelectScrollRect.content, false);
			buyMoreWeaponsCellTransform.anchoredPosition = new Vector2(currentWidth, buyMoreWeaponsCellTransform.anchoredPosition.y);
			currentWidth += buyMoreWeaponsCellTransform.rect.width;
			// The more cell gets no IntParam or badge setup; RefreshUI shows its panel when
			// selectedWeaponIndex equals the weapon count.
			buyMoreWeaponsCell.GetComponentInChildren<Image>().color = Color.white;
			buyMoreWeaponsCell.GetComponentInChildren<Image>().sprite = MoreSprite;

			//Assign our calculated width to the scroll view
			WeaponSelectScrollRect.content.sizeDelta = new Vector2(currentWidth, WeaponSelectScrollRect.content.sizeDelta.y);

			//Finally, check to see if we have valid starting data
			if(selectedWeaponIndex < 0 || selectedWeaponIndex >= EchoServiceLocator.singleton.InventoryManager.GetWeaponCount())
			{
				// With 5 weapons, both a missing index and 5 (the more cell) reset to 0.
				selectedWeaponIndex = 0;
			}
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, so the old children are detached first and
		/// no longer count in childCount.
		/// </summary>
		void ClearScrollViewContent()
		{
			//We have to cache the transforms to avoid destroying content we're still iterating over
			List<Transform> destroyList = new List<Transform>();
			// Children are collected first because detaching each one inside this loop would shift
			// childCount and the indices.
			for(int i = 0; i < WeaponSelectScrollRect.content.childCount; ++i)
			{
				destroyList.Add(WeaponSelectScrollRect.content.GetChild(i));
			}

			//Iterate over the cached gameobjects and destroy them
			for(int i = 0; i < destroyList.Count; ++i)
			{
				destroyList[i].SetParent(null);
				GameObject.Destroy(destroyList[i].gameObject);
			}

			// The preview clones are parented under WeaponImage and not under the scroll content,
			// so they are destroyed here before the dictionary is cleared.
			foreach(GameObject preview in weaponImage3DObjects.Values)
			{
				GameObject.Destroy(preview);
			}
			weaponImage3DObjects.Clear();
		}

		/// <summary>
		/// Only moves the scroll; selectedWeaponIndex changes in OnScrollCellChange.
		/// </summary>
		void OnWeaponSelectCellClicked(int index)
		{
			//Fetch the cell that was pressed and center it in our view
			WeaponSelectScrollRect.GetComponent<HorizontalScrollSnap>().SetCurrentSnapItem(index, true);
		}

		void OnScrollCellChange(int index)
		{
            // The snapped index is the weapon index, or the weapon count when the more cell is
            // snapped.
            selectedWeaponIndex = index;
            RefreshUI();

            EchoServiceLocator.singleton.SoundManager.PlayClip("Garage Car cycle", 128, 1f, false, true, true, true);
        }

        /// <summary>
        /// Rebuilds every label and visibility flag from selectedWeaponIndex and saved GameInfo
        /// state, so it can run any time after SetupScrollViewContent.
        /// </summary>
        void RefreshUI()
        {
            InventoryManager inventoryManager = EchoServiceLocator.singleton.InventoryManager;

            //Special case for the Buy More Weapons Cell
            if (selectedWeaponIndex >= inventoryManager.GetWeaponCount())
            {
                // More cell selected: all weapon panels and previews are hidden.
                WeaponNameLabel.text = string.Empty;
                WeaponUpgradeButtonGameObject.SetActive(false);
                WeaponUnlockAtLevelButtonGameObject.SetActive(false);
                WeaponInfoBacking.SetActive(false);
                WeaponMoreGameObject.SetActive(true);

                // The dictionary is keyed by weapon index; weapons without a 3D icon have no key.
                for (int i = 0; i < inventoryManager.GetWeaponCount(); ++i)
                {
                    WeaponManifest weapon = inventoryManager.GetWeaponManifest(i);
                    if (weapon.Icon3D != null)
                    {
                        weaponImage3DObjects[i].SetActive(false);
                    }
                }

                return;
            }

            WeaponMoreGameObject.SetActive(false);

            GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
            WeaponManifest weaponManifest = inventoryManager.GetWeaponManifest(selectedWeaponIndex);

            WeaponNameLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(weaponManifest.Name);
            
            if (weaponManifest.Icon3D != null)
            {
                // The 3D preview takes the image's place, so the image is made transparent.
                WeaponImage.color = Color.clear;
            }
            else
            {
                WeaponImage.color = Color.white;
                WeaponImage.sprite = weaponManifest.Icon;
            }

            //Enable the correct 3d weapon display given the selected weapon
            for (int i = 0; i < inventoryManager.GetWeaponCount(); ++i)
            {
                WeaponManifest weapon = inventoryManager.GetWeaponManifest(i);
                if (weapon.Icon3D != null)
                {
                    // Only the selected weapon's preview is active.
                    weaponImage3DObjects[i].SetActive(i == selectedWeaponIndex);
                }
            }

            //Set up our upgrade UI
            int weaponLevel = gameInfo.GetWeaponLevel(weaponManifest.Id);
            if (weaponLevel == 0)
            {
                WeaponStageTitleLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_STOCK");
            }
            else
            {
                // Level 2 reads as the STAGE text followed by " 2".
                WeaponStageTitleLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_STAGE") + " " + weaponLevel;
            }
            WeaponStageTitleButton.IntParam = selectedWeaponIndex;

            for (int i = 0; i < WeaponStageImages.Length; ++i)
            {
                if (i < weaponLevel)
                {
                    WeaponStageImages[i].color = WeaponStageEarnedColor;
                }
                else
                {
                    WeaponStageImages[i].color = Color.white;
                }
            }

            // These defaults stay for locked weapons, so locked and maxed weapons both show a cost
            // of 0.
            string weaponUpgradeDescription = "loc_null_string";
            int weaponUpgradeCost = 0;
            // Uses the same range as the purchase check, so the upgrade button shows only when a
            // next level exists.
            if (weaponLevel >= 0 && weaponLevel < (weaponManifest.GetNumberUpgradeLevels() - 1))
            {
                if (gameInfo.GetWeaponUnlocked(weaponManifest.Id))
                {
                    weaponUpgradeDescription = weaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeDescription;
                    weaponUpgradeCost = weaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeCost;
                    WeaponUpgradeButtonGameObject.SetActive(true);
                    WeaponUnlockAtLevelButtonGameObject.SetActive(false);
                    WeaponInfoBacking.SetActive(true);
                }
                else
                {
                    // Locked weapons show their unlock level instead of the upgrade button.
                    WeaponUnlockAtLevelLabel.text =
                        EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_UNLOCKS_AT_LEVEL") + " " +
                        gameInfo.GetWeaponUnlockLevel(weaponManifest.Id);
                    WeaponUpgradeButtonGameObject.SetActive(false);
                    WeaponUnlockAtLevelButtonGameObject.SetActive(true);
                    WeaponInfoBacking.SetActive(false);
                }
            }
            else
            {
                // Reached for the max level and also for a negative level.
                weaponUpgradeDescription = "loc_MAX";
                WeaponUpgradeButtonGameObject.SetActive(false);
                WeaponUnlockAtLevelButtonGameObject.SetActive(false);
                WeaponInfoBacking.SetActive(true);
            }

            WeaponStageDescriptionLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(weaponUpgradeDescription);
            WeaponStageCostLabel.text = weaponUpgradeCost.ToString();
            // "N0" gives group separators and no decimals, so 12345 shows as "12,345" under an
            // English culture.
            TotalCoinLabel.text = gameInfo.GetRequiredInfoItemInt("TotalCoins").ToString("N0");

            List<int> notifications = EchoServiceLocator.singleton.FTUEManager.GetWeaponsWithUpgradeFTUENotifications();
            if (notifications.Contains(selectedWeaponIndex))
            {
                // Looks the cell up by child position, which matches the weapon index.
                WeaponSelectCell cell = WeaponSelectScrollRect.content.GetChild(selectedWeaponIndex).GetComponent<WeaponSelectCell>();
                cell.BadgeImage.gameObject.SetActive(false);

                // The flag is stored as a string and compared with "True".
                bool hasSeenForceFlow = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", "HasSeenForceWeaponUpgradeFTUE") == true.ToString();
                if(!hasSeenForceFlow)
                {
                    // First time only: the notification is marked seen later, in
                    // HideUpgradeForceFlow, once the upgrade button is pressed.
                    ShowUpgradeForceFlow();
                }
                else
                {
                    // Once the tutorial has been seen, viewing the weapon clears its notification
                    // at once.
                    EchoServiceLocator.singleton.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(selectedWeaponIndex);
                }
            }
        }

        void ShowUpgradeForceFlow()
        {
            inForceFlow = true;

            // Locks navigation so the only way forward is the upgrade button.
            EnableStuffForForceUpgradeFlow(false);

            //Add a force flow pointer and point at upgrade button
            FTUEForceFlowPointer.PointerParameters parameters = new FTUEForceFlowPointer.PointerParameters();
            // The pointer sits 300 units left of the upgrade button and is rotated -90 degrees
            // around z.
            parameters.Offset = new Vector3(-300.0f, 0.0f);
            parameters.Target = WeaponUpgradeButtonGameObject.transform as RectTransform;
            parameters.Rotation = new Vector3(0.0f, 0.0f, -90);

            FTUEForceFlowPointer pointer = UIManager.singleton.GetChildDialog("FTUEForceFlowPointer", true) as FTUEForceFlowPointer;
            pointer.Setup(parameters);
        }

        void HideUpgradeForceFlow()
        {
            // Outside the tutorial this does nothing, so ordinary upgrade presses skip it.
            if(inForceFlow)
            {
                inForceFlow = false;

                EnableStuffForForceUpgradeFlow(true);

                EchoServiceLocator.singleton.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(selectedWeaponIndex);

                //Remove our pointer
                UIManager.singleton.CloseDialog("FTUEForceFlowPointer");

                // A single global flag, so the tutorial appears only once across all weapons.
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", true.ToString());
            }
        }

        void EnableStuffForForceUpgradeFlow(bool enabled)
        {
            BackButton.interactable = enabled;
            WeaponSelectScrollRect.enabled = enabled;
            // Includes every cell's button, so cells can't be tapped while locked.
            Button[] scrollRectButtons = WeaponSelectScrollRect.GetComponentsInChildren<Button>();
            for(int i = 0; i < scrollRectButtons.Length; ++i)
            {
                scrollRectButtons[i].interactable = enabled;
            }
        }

        public void OnCoinsButtonPressed()
        {
            // Opens the same dialog an unaffordable upgrade falls back to.
            UIManager.singleton.SwapDialogs("CoinPurchaseDialog", "WeaponsDialog", null);
        }
    }
}
