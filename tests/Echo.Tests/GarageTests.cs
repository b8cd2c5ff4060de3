// Issue 13: the garage and the weapon upgrade screen, opened through the UIManager by name and
// driven by their buttons as a player's taps would.
using System.Collections.Generic;
using Echo.Start;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Echo.Tests
{
	public class GarageTests
	{
		internal static T Open<T>(string dialog, object parameter = null) where T : UIDialogBase
		{
			UIManager.singleton.ShowDialog(dialog, parameter);
			EngineHost.Step();
			EngineHost.Step();
			return (T)UIManager.singleton.GetChildDialog(dialog, false);
		}

		// A player's tap: only on a button that is on screen and enabled.
		internal static void Tap(Component button)
		{
			Assert.True(button.gameObject.activeInHierarchy, button.name + " is on screen");
			Assert.True(button.GetComponent<Button>().interactable, button.name + " is enabled");
			button.GetComponent<Button>().onClick.Invoke();
		}

		static Transform Find(Component dialog, string path) { return dialog.transform.Find(path); }

		static GarageCarController2 CellCar(Garage garage, int index)
		{
			return garage.CarSelectScrollRect.content.GetChild(index).GetComponentInChildren<GarageCarController2>();
		}

		// How many of the sound manager's sources are playing the named clip.
		static int Plays(EchoServiceLocator esl, string clip)
		{
			return System.Linq.Enumerable.Count(esl.SoundManager.GetComponents<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == clip);
		}

		// Garage: choosing a car, buying a skin and the colorizer spend coins and are saved, a slider
		// drag recolours the shown car, and the next run's car is the chosen one; back returns to the title.
		[Fact]
		public void GarageChoicesAreBoughtSavedAndDriveTheNextRun()
		{
			EchoServiceLocator esl = Harness.Boot();
			GameInfo info = esl.GameInfo;
			info.SetInfoItem(GameInfo.kTotalCoins, "1000");
			Garage garage = Open<Garage>("GarageUI");
			Assert.Equal(3, garage.CarSelectScrollRect.content.childCount);
			Assert.Equal("Roadster", garage.m_selectedCarNameText.text);
			Assert.Equal("1,000", garage.m_coinText.text);

			Tap(garage.CarSelectScrollRect.content.GetChild(0));
			EngineHost.Run(0.5f);
			Assert.Equal("Spectre", garage.m_selectedCarNameText.text);
			Assert.True(Find(garage, "Panels/Customize").gameObject.activeInHierarchy);
			string saved;
			info.GetInfoItem("PlayerCar", out saved);
			Assert.Equal("Spectre", saved);

			Tap(garage.m_skinThumbs[1]);
			Assert.Equal(900, info.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.Equal("1", info.GetInventoryValueForKey("CarSkinsUnlocked", "Spectre_Red"));
			Assert.Equal("Spectre_Red", info.GetInventoryValueForKey("LastCarSkins", "Spectre_lastskin"));
			Assert.Equal("Spectre_Red", CellCar(garage, 0).Skin.CodeName);

			Assert.False(garage.m_ColorHue.gameObject.activeSelf);
			Tap(garage.m_buyColorizerButton);
			Assert.Equal(750, info.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.True(info.IsKeyInInventory("CarColorizerCategory", "Spectre"));
			Assert.True(garage.m_ColorHue.gameObject.activeSelf);
			Color before = CellCar(garage, 0).SkinColor;
			garage.m_ColorHue.value = 0.5f;
			Color chosen = CellCar(garage, 0).SkinColor;
			Assert.NotEqual(before, chosen);
			Assert.Equal(chosen, garage.m_selectedCarParent.GetComponentInChildren<GarageCarController2>().SkinColor);

			Tap(Find(garage, "BackButton"));
			Assert.False(Harness.Shown("GarageUI"));
			Assert.True(Harness.Shown("TitleUI"));
			Assert.Equal(chosen.g.ToString(), info.GetInventoryValueForKey("CarColors", "Spectre_skm_Spectre_RedG"));
			EngineHost.Step();
			Assert.StartsWith("Spectre", esl.PlayerCar.name);
			Material paint = ((List<Renderer>)Kit.Get(esl.PlayerCar.GetComponent<PlayerSkinController>(), "m_renderers"))[0].material;
			Assert.StartsWith("Spectre_Red", paint.name);
			Assert.Equal(chosen, paint.GetColor("_Color"));

			garage = Open<Garage>("GarageUI");
			Tap(Find(garage, "CoinsButton"));
			Assert.True(Harness.Shown("CoinPurchaseDialog"));
			Assert.False(Harness.Shown("GarageUI"));
		}

		// Ownership: the garage answers from the cars the save file records; a locked car shows its
		// price, its purchase fails with the store that answers unpaid, and it stays locked; a car
		// won later is usable at the next visit.
		[Fact]
		public void OwnedCarsAreUsableAndALockedOneStaysLocked()
		{
			EchoServiceLocator esl = Harness.Boot();
			Garage garage = Open<Garage>("GarageUI");
			Assert.False(CellCar(garage, 0).CarIsGrey);
			Assert.False(CellCar(garage, 1).CarIsGrey);
			Assert.True(CellCar(garage, 2).CarIsGrey);

			Tap(garage.CarSelectScrollRect.content.GetChild(2));
			EngineHost.Run(0.5f);
			Assert.True(Find(garage, "Panels/PriceToPay").gameObject.activeInHierarchy);
			Assert.False(Find(garage, "Panels/Customize").gameObject.activeInHierarchy);
			Assert.Equal("Limited edition", garage.m_buyMessageText.text);
			List<bool> answers = new List<bool>();
			EchoSignalManager.Instance.SubscribeToSignal<bool, string>("PurchaseVehicleUnlock", (ok, car) => answers.Add(ok));
			Tap(garage.m_buyButton);
			EngineHost.Step();
			Assert.Equal(new[] { false }, answers);
			Assert.True(CellCar(garage, 2).CarIsGrey);
			Assert.False(esl.EconomyManager.IsVehicleUnlocked("Bruiser"));
			string saved;
			esl.GameInfo.GetInfoItem("PlayerCar", out saved);
			Assert.NotEqual("Bruiser", saved);

			Tap(Find(garage, "BackButton"));
			esl.GameInfo.AddInventoryItemToCategory(GameInfo.kPlayerCarsCategory, "Bruiser", "Bruiser");
			garage = Open<Garage>("GarageUI");
			Assert.False(CellCar(garage, 2).CarIsGrey);
		}

		// Weapon upgrades: the strip lists the weapons, the selected one shows its stage, text and
		// cost; the upgrade spends coins and raises the level that the weapon's modifiers follow;
		// a locked weapon shows its unlock level; too few coins opens the coin store.
		[Fact]
		public void WeaponsAreUpgradedWithCoins()
		{
			EchoServiceLocator esl = Harness.Boot();
			GameInfo info = esl.GameInfo;
			info.SetInfoItem(GameInfo.kTotalCoins, "300");
			WeaponsDialogController dialog = Open<WeaponsDialogController>("WeaponsDialog");
			Assert.Equal(4, dialog.WeaponSelectScrollRect.content.childCount);
			Assert.Equal("Homing missiles", dialog.WeaponNameLabel.text);
			Assert.Equal("Stock", dialog.WeaponStageTitleLabel.text);
			Assert.Equal("More damage", dialog.WeaponStageDescriptionLabel.text);
			Assert.Equal("100", dialog.WeaponStageCostLabel.text);
			// The forced first upgrade: the pointer shows the upgrade button and nothing else can be tapped.
			Assert.True(Harness.Shown("FTUEForceFlowPointer"));
			Assert.Equal(dialog.WeaponUpgradeButtonGameObject.transform.position + new Vector3(-300f, 0f, 0f), UIManager.singleton.GetChildDialog("FTUEForceFlowPointer", false).transform.position);
			Assert.False(dialog.WeaponSelectScrollRect.content.GetChild(0).GetComponent<WeaponSelectCell>().BadgeImage.gameObject.activeSelf);
			Assert.False(dialog.BackButton.interactable);
			Assert.False(dialog.WeaponSelectScrollRect.content.GetChild(1).GetComponent<Button>().interactable);

			List<string> upgraded = new List<string>();
			EchoSignalManager.Instance.SubscribeToSignal<string>("WeapLevelUpgrade", upgraded.Add);
			Tap(dialog.WeaponUpgradeButtonGameObject.GetComponent<Button>());
			Assert.Equal(1, info.GetWeaponLevel("homingWeapon"));
			Assert.Equal(200, info.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.Equal(new[] { "homingWeapon" }, upgraded);
			Assert.Equal(1.25f, info.GetWeaponDamageModifier("homingWeapon"));
			Assert.Equal("Stage 1", dialog.WeaponStageTitleLabel.text);
			Assert.Equal(dialog.WeaponStageEarnedColor, dialog.WeaponStageImages[0].color);
			Assert.Equal("250", dialog.WeaponStageCostLabel.text);
			Assert.False(Harness.Shown("FTUEForceFlowPointer"));
			Assert.True(dialog.BackButton.interactable);
			Assert.Equal("True", info.GetInventoryValueForKey("FTUECategory", "HasSeenForceWeaponUpgradeFTUE"));

			Tap(dialog.WeaponSelectScrollRect.content.GetChild(2));
			EngineHost.Run(0.5f);
			Assert.False(dialog.WeaponUpgradeButtonGameObject.activeSelf);
			Assert.True(dialog.WeaponUnlockAtLevelButtonGameObject.activeSelf);
			Assert.False(info.GetWeaponUnlocked("lightningWeapon"));
			Assert.Equal("Unlocks at level " + info.GetWeaponUnlockLevel("lightningWeapon"), dialog.WeaponUnlockAtLevelLabel.text);

			Tap(dialog.WeaponSelectScrollRect.content.GetChild(0));
			EngineHost.Run(0.5f);
			Tap(dialog.WeaponUpgradeButtonGameObject.GetComponent<Button>());
			Assert.Equal(1, info.GetWeaponLevel("homingWeapon"));
			Assert.True(Harness.Shown("CoinPurchaseDialog"));
			Assert.False(Harness.Shown("WeaponsDialog"));
		}
	
		// Slip: leaving and reopening the garage rebuilt its cells beside the old ones (the old
		// cells' Transforms were destroyed, which the engine refuses) and kept the first visit's cars;
		// and each opening added its carousel handlers again, so one swipe played the cycle sound twice.
		[Fact]
		public void ReopeningTheGarageReplacesItsCellsAndCars()
		{
			EchoServiceLocator esl = Harness.Boot();
			Garage garage = Open<Garage>("GarageUI");
			Tap(Find(garage, "BackButton"));
			garage = Open<Garage>("GarageUI");
			Assert.Equal(3, garage.CarSelectScrollRect.content.childCount);
			List<GarageCarController2> cars = (List<GarageCarController2>)Kit.Get(garage, "m_cars");
			Assert.Equal(new[] { CellCar(garage, 0), CellCar(garage, 1), CellCar(garage, 2) }, cars);
			int shown = 0, copies = garage.m_selectedCarParent.childCount;
			foreach (Transform copy in garage.m_selectedCarParent)
				if (copy.gameObject.activeSelf) shown++;
			Assert.Equal("1 of 3", shown + " of " + copies);

			int playing = Plays(esl, "Garage Car cycle");
			Tap(garage.CarSelectScrollRect.content.GetChild(0));
			Assert.Equal(playing + 1, Plays(esl, "Garage Car cycle"));
		}

		// Slip: reopening the weapon screen added its strip handler again (one swipe played the cycle
		// sound twice), kept the old large previews, and cleared the badge of the selected weapon (its
		// upgrade now affordable) on a dying old cell instead of the new one.
		[Fact]
		public void ReopeningTheWeaponsDialogReplacesItsCellsAndPreviews()
		{
			EchoServiceLocator esl = Harness.Boot();
			esl.GameInfo.SetInfoItem(GameInfo.kTotalCoins, "50");
			esl.GameInfo.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", true.ToString());
			WeaponsDialogController dialog = Open<WeaponsDialogController>("WeaponsDialog");
			Tap(dialog.BackButton);
			esl.GameInfo.SetInfoItem(GameInfo.kTotalCoins, "300");
			dialog = Open<WeaponsDialogController>("WeaponsDialog");
			Assert.Equal(4, dialog.WeaponSelectScrollRect.content.childCount);
			Assert.Equal(3, dialog.WeaponImage.transform.childCount);
			Assert.False(dialog.WeaponSelectScrollRect.content.GetChild(0).GetComponent<WeaponSelectCell>().BadgeImage.gameObject.activeSelf);

			Tap(dialog.WeaponSelectScrollRect.content.GetChild(1));
			Assert.Equal(1, Plays(esl, "Garage Car cycle"));
		}

		// Slip: a saved skin that no car has any more stopped the garage from opening, and a car with
		// no garage model shifted the later cars onto the wrong names.
		[Fact]
		public void TheGarageOpensWithAGoneSkinOrAMissingGarageModel()
		{
			EchoServiceLocator esl = Harness.Boot();
			esl.GameInfo.AddInventoryItemToCategory("LastCarSkins", "Spectre_lastskin", "Spectre_Blue");
			CarManifest phantom = ScriptableObject.CreateInstance<CarManifest>();
			phantom.CodeName = "Phantom";
			phantom.DisplayName = "loc_car_Phantom";
			phantom.GarageIndex = -1;
			esl.InventoryManager.AddAvailableCarManifest(phantom);
			Garage garage = Open<Garage>("GarageUI");
			Assert.Equal(3, garage.CarSelectScrollRect.content.childCount);
			Assert.Equal("Roadster", garage.m_selectedCarNameText.text);

			Tap(garage.CarSelectScrollRect.content.GetChild(0));
			Assert.Equal("Spectre", garage.m_selectedCarNameText.text);
		}

		// Slip: with a weapon that has no 3D icon, the preview loops stopped at the number of icons,
		// so the last weapon's preview was never shown or hidden.
		[Fact]
		public void WeaponPreviewsFollowTheSelectionWhenAWeaponHasNoIcon()
		{
			EchoServiceLocator esl = Harness.Boot();
			esl.GameInfo.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", true.ToString());
			esl.InventoryManager.GetWeaponManifest(0).Icon3D = null;
			WeaponsDialogController dialog = Open<WeaponsDialogController>("WeaponsDialog");
			Transform images = dialog.WeaponImage.transform;
			Assert.Equal(2, images.childCount);
			GameObject lightning = images.GetChild(1).gameObject;
			Assert.StartsWith("lightningWeapon", lightning.name);

			Tap(dialog.WeaponSelectScrollRect.content.GetChild(2));
			EngineHost.Run(0.5f);
			Assert.True(lightning.activeSelf);
			Assert.False(images.GetChild(0).gameObject.activeSelf);
			// A swipe to the "more" cell (its button selects nothing of its own).
			dialog.WeaponSelectScrollRect.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().SetCurrentSnapItem(3, true);
			EngineHost.Run(0.5f);
			Assert.True(dialog.WeaponMoreGameObject.activeSelf);
			Assert.False(lightning.activeSelf);
		}
	}
}
