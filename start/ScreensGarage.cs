// The garage ("GarageUI": Garage with its car carousel, skins and colorizer, and its PlayMaker FSM),
// the garage cars ("Garage Cars": "<CodeName>_Garage" with GarageCarController2 and SkinController)
// and the weapon upgrade screen ("WeaponsDialog": WeaponsDialogController with its weapon strip).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using VelvaLia;

namespace Echo.Start
{
	public static partial class Screens
	{
		/// <summary>
		/// These must match the catalogue's CodeNames, because GarageCarPrefab looks each one up
		/// with Progress.SkinsFor, which throws for an unknown code; BuildCatalogue has to run
		/// first.
		/// </summary>
		public static readonly string[] GarageCarCodes = { "Spectre", "Roadster", "Bruiser" };

		// The garage's catalogue: the map that holds "Garage Cars", registered by the
		// GaragePrefabMapRegistrar beside it. It is the level's own map, so registering it leaves the
		// level's prefabs in place for the restart that leaving the garage makes.
		public static void AddGarage(GameObject modeRoot)
		{
			// The PrefabMap must already be on modeRoot; the garage category is appended to its
			// categories.
			PrefabMap map = modeRoot.GetComponent<PrefabMap>();
			PrefabMap.Category cars = new PrefabMap.Category { name = "Garage Cars" };
			// One prefab per code, in GarageCarCodes order.
			foreach (string code in GarageCarCodes)
				cars.prefabs.Add(GarageCarPrefab(code));
			map.Categories.Add(cars);
			modeRoot.AddComponent<GaragePrefabMapRegistrar>();
		}

		public static GameObject GarageCarPrefab(string code)
		{
			GameObject car = Kit.Prefab(code + "_Garage");
			GameObject body = Kit.Child(car, "Body", typeof(MeshRenderer));
			// Example: code "Spectre" gives "Spectre_Garage", whose Body renders a material named
			// "Spectre Garage".
			body.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = code + " Garage" };
			GarageCarController2 controller = car.AddComponent<GarageCarController2>();
			// The body is the only object in the controller's colorizable list.
			controller.m_colorizableStuff.Add(body);
			SkinController skins = car.AddComponent<SkinController>();
			// The skin list is a copy of the car's list in the catalogue.
			Kit.Set(skins, "m_skins", new List<SkinManifest>(Progress.SkinsFor(code)));
			Kit.Set(skins, "m_defaultColor", Color.white);
			return car;
		}

		public static Garage GarageUI(GameObject root)
		{
			Garage garage = Dialog<Garage>(root, "GarageUI");
			GameObject go = garage.gameObject;
			// The GameObject carries the "GarageUI" tag as well as the dialog name.
			go.tag = "GarageUI";
			garage.m_coinText = Label(go, "Coins");
			Button(go, "CoinsButton", garage.OnCoinsButtonPressed);
			Button(go, "BackButton", garage.OnBackButtonPressed);
			garage.m_selectedCarNameText = Label(go, "SelectedCarName");
			garage.m_selectedCarParent = Ui(go, "SelectedCar").transform;
			garage.m_leftScreenYRotation = -160f;
			garage.m_rightScreenYRotation = -110f;

			// The carousel: one cell per car, snapping to the tapped one.
			GameObject cell = Kit.Prefab("CarSelectCell", typeof(RectTransform), typeof(Image), typeof(Button), typeof(SignalButton));
			cell.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 300f);
			// Every cell made from this prefab sends "kCarSelect_SelectCar" through its
			// SignalButton.
			Kit.Set(cell.GetComponent<SignalButton>(), "m_buttonType", "kCarSelect_SelectCar");
			garage.CarSelectCellPrefab = cell;
			garage.CarSelectScrollRect = ScrollStrip(go, "CarSelect");

			// The panels that the FSM turns on: the skins and colorizer of an owned car, the price of a locked one.
			GameObject panels = Ui(go, "Panels");
			GameObject customize = Ui(panels, "Customize");
			// Four skin thumbs are built, each with an Image, a Button and a SkinThumbController.
			for (int i = 0; i < 4; i++)
				garage.m_skinThumbs.Add(Ui(customize, "SkinThumb" + i, typeof(Image), typeof(Button), typeof(SkinThumbController)).GetComponent<SkinThumbController>());
			garage.m_buyColorizerButton = Button(customize, "BuyColorizerButton", garage.OnBuyColorizerButtonPressed);
			// The colorizer price label starts with the text "150".
			garage.m_buyColorizerText = Label(customize, "BuyColorizerText", "150");
			garage.m_ColorSwatch = Ui(customize, "ColorSwatch", typeof(Image)).GetComponent<Image>();
			garage.m_ColorHue = Ui(customize, "Hue", typeof(Slider)).GetComponent<Slider>();
			garage.m_ColorSaturation = Ui(customize, "Saturation", typeof(Slider)).GetComponent<Slider>();
			garage.m_ColorValue = Ui(customize, "Value", typeof(Slider)).GetComponent<Slider>();
			// The sliders start at white (Awake's SetColorizor(Color.white), before the cars exist, moves none); a drag recolours the car.
			garage.m_ColorValue.value = 1f;
			garage.m_ColorHue.onValueChanged.AddPersistentListener(garage.OnHueChange);
			garage.m_ColorSaturation.onValueChanged.AddPersistentListener(garage.OnSaturationChange);
			garage.m_ColorValue.onValueChanged.AddPersistentListener(garage.OnValueChange);
			GameObject price = Ui(panels, "PriceToPay");
			garage.m_buyMessageText = Label(price, "BuyMessage");
			garage.m_buyButton = Button(price, "BuyButton", garage.OnBuyButtonPressed);
			garage.m_buyText = Label(price, "BuyText");

			// The transitions are global, so each event reaches its state from any state.
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			fsm.FsmName = "Garage";
			fsm.AddState("Idle");
			// Options and PriceToPay each show one of the two panels and hide the other.
			fsm.AddState("Options").Do(f => { customize.SetActive(true); price.SetActive(false); });
			fsm.AddState("PriceToPay").Do(f => { customize.SetActive(false); price.SetActive(true); });
			// The fades toggle only the Panels parent, so after FadeAllOn the child last shown by
			// Options or PriceToPay is visible again.
			fsm.AddState("FadedOff").Do(f => panels.SetActive(false));
			fsm.AddState("FadedOn").Do(f => panels.SetActive(true));
			fsm.AddGlobalTransition("TurnOnOptions", "Options");
			fsm.AddGlobalTransition("TurnOnPriceToPay", "PriceToPay");
			fsm.AddGlobalTransition("FadeAllOff", "FadedOff");
			fsm.AddGlobalTransition("FadeAllOn", "FadedOn");
			return garage;
		}

		// A horizontal strip: a ScrollRect with a snap and its content.
		static ScrollRect ScrollStrip(GameObject parent, string name)
		{
			GameObject strip = Ui(parent, name, typeof(ScrollRect), typeof(HorizontalScrollSnap));
			ScrollRect scroll = strip.GetComponent<ScrollRect>();
			// The content child is where the strip's cells go, and the ScrollRect moves it.
			scroll.content = Ui(strip, "Content").GetComponent<RectTransform>();
			return scroll;
		}

		public static WeaponsDialogController WeaponsDialog(GameObject root)
		{
			WeaponsDialogController dialog = Dialog<WeaponsDialogController>(root, "WeaponsDialog");
			GameObject go = dialog.gameObject;
			dialog.WeaponNameLabel = Label(go, "WeaponName");
			dialog.WeaponImage = Ui(go, "WeaponImage", typeof(Image)).GetComponent<Image>();
			dialog.WeaponStageTitleLabel = Label(go, "StageTitle");
			dialog.WeaponStageTitleButton = SignalButton(go, "StageTitleButton", "WeaponsDialog_StageTitleButton");
			// Three stage images, one per paid upgrade level that Progress.Weapon adds after the
			// stock level.
			dialog.WeaponStageImages = new Image[3];
			for (int i = 0; i < dialog.WeaponStageImages.Length; i++)
				dialog.WeaponStageImages[i] = Ui(go, "Stage" + i, typeof(Image)).GetComponent<Image>();
			dialog.WeaponStageEarnedColor = Color.yellow;
			GameObject info = Ui(go, "InfoBacking");
			dialog.WeaponInfoBacking = info;
			dialog.WeaponStageDescriptionLabel = Label(info, "StageDescription");
			dialog.WeaponStageCostLabel = Label(info, "StageCost");
			dialog.WeaponUpgradeButtonGameObject = SignalButton(go, "UpgradeButton", "WeaponsDialog_UpgradeButton").gameObject;
			GameObject unlock = Ui(go, "UnlockAtLevel", typeof(Image), typeof(Button));
			dialog.WeaponUnlockAtLevelButtonGameObject = unlock;
			dialog.WeaponUnlockAtLevelLabel = Label(unlock, "UnlockAtLevelText");
			dialog.TotalCoinLabel = Label(go, "TotalCoins");
			// MoreWeapons is a label with the fixed text "More weapons soon".
			dialog.WeaponMoreGameObject = Label(go, "MoreWeapons", "More weapons soon").gameObject;
			dialog.MoreSprite = new Sprite { name = "More" };
			Button(go, "CoinsButton", dialog.OnCoinsButtonPressed);
			// Back swaps this dialog for "TitleUI" through the UIManager singleton.
			dialog.BackButton = Button(go, "BackButton", () => UIManager.singleton.SwapDialogs("TitleUI", "WeaponsDialog"));

			GameObject cell = Kit.Prefab("WeaponSelectCell", typeof(RectTransform), typeof(Image), typeof(Button), typeof(SignalButton), typeof(WeaponSelectCell));
			cell.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
			Kit.Set(cell.GetComponent<SignalButton>(), "m_buttonType", "WeaponsDialog_SelectWeaponButton");
			// The badge is a child of the cell prefab and is set as WeaponSelectCell's
			// m_badgeImage.
			Kit.Set(cell.GetComponent<WeaponSelectCell>(), "m_badgeImage", Kit.Child(cell, "Badge", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
			dialog.WeaponSelectCellPrefab = cell;
			dialog.WeaponSelectScrollRect = ScrollStrip(go, "WeaponSelect");
			return dialog;
		}
	}
}
