// The UI root of the level scene: the UIManager and its dialogs, the game's own and the blank
// placeholders for the names that src shows and no class implements. The results screens are in
// ScreensResults.cs, the garage and the weapons screen in ScreensGarage.cs.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VelvaLia;

namespace Echo.Start
{
	public static partial class Screens
	{
		public static GameObject UiRoot()
		{
			GameObject root = new GameObject("UI", typeof(RectTransform));
			Canvas canvas = root.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			// The canvas's camera (the weapons screen switches it to orthographic); it draws only the UI,
			// so it is not a candidate for Camera.main.
			Camera uiCamera = Kit.Child(root, "UICamera", typeof(Camera)).GetComponent<Camera>();
			uiCamera.enabled = false;
			canvas.worldCamera = uiCamera;
			root.AddComponent<UIManager>();

			GameHud(root);
			ResultsDialog2(root);
			GarageUI(root);
			WeaponsDialog(root);
			ResumeCountdownDialog(root);
			FTUEForceFlowPointer(root);
			DailyGiftDialog(root);
			LootCrateDialog(root);
			TitleUI(root);
			CoinPurchaseDialog(root);
			foreach (string name in new[] { "FTUEGameDragDialog", "FTUEGameFireSpecialDialog", "FTUENewWeaponDialog", "FTUEWeaponUpgradeDialog", "PopupMenuLeft", "PopupMenuRight" })
				Dialog<UIDialogBase>(root, name);
			return root;
		}

		// ---- the tools of the UI builders ----

		// A dialog: an inactive object under the root, so its scripts wake when it is first shown.
		public static T Dialog<T>(GameObject root, string name) where T : Component
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.SetActive(false);
			go.transform.SetParent(root.transform, false);
			return go.AddComponent<T>();
		}

		public static GameObject Ui(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent.transform, false);
			foreach (Type t in components)
				go.AddComponent(t);
			return go;
		}

		public static Text Label(GameObject parent, string name, string text = "")
		{
			Text label = Ui(parent, name, typeof(Text)).GetComponent<Text>();
			label.text = text;
			return label;
		}

		// A button wired in the Inspector to a method of the scene.
		public static Button Button(GameObject parent, string name, UnityAction onClick)
		{
			Button button = Ui(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
			if (onClick != null)
				button.onClick.AddPersistentListener(onClick);
			return button;
		}

		// A button whose press reaches the shown dialogs as kUIButtonPressed(buttonType, IntParam).
		public static SignalButton SignalButton(GameObject parent, string name, string buttonType)
		{
			GameObject go = Ui(parent, name, typeof(Image), typeof(Button));
			SignalButton signal = go.AddComponent<SignalButton>();
			Kit.Set(signal, "m_buttonType", buttonType);
			return signal;
		}

		// ---- the in-game HUD ----

		public static void GameHud(GameObject root)
		{
			UIDialogBase hud = Dialog<UIDialogBase>(root, "GameHud");
			GameObject go = hud.gameObject;
			InGameHudInputHandler input = go.AddComponent<InGameHudInputHandler>();
			Kit.Set(input, "m_pauseButton", Button(go, "PauseButton", input.PauseButtonPressed).gameObject);
			Kit.Set(input, "m_flyUpTextPrefab", FlyUpTextPrefab());
			Kit.Set(input, "m_scoreLabel", Label(go, "Score", "0"));

			QuitButtonPressed quit = Ui(go, "QuitButton", typeof(Image), typeof(Button), typeof(QuitButtonPressed)).GetComponent<QuitButtonPressed>();
			quit.GetComponent<Button>().onClick.AddPersistentListener(quit.Quit);

			// The pause dialog, a blank placeholder: resume counts down back into the run, quit ends it.
			GameObject pause = Dialog<UIDialogBase>(root, "PauseDialog").gameObject;
			Button(pause, "ResumeButton", input.PauseResumeButtonPressed);
			QuitButtonPressed pauseQuit = Button(pause, "QuitButton", input.PauseQuitButtonPressed).gameObject.AddComponent<QuitButtonPressed>();
			pauseQuit.GetComponent<Button>().onClick.AddPersistentListener(pauseQuit.Quit);

			// The lock-on reticle: three stages, each held for its duration while the target is in sight.
			Reticle reticle = Ui(go, "Reticle", typeof(Image)).AddComponent<Reticle>();
			Type stageType = typeof(Reticle).GetNestedType("Stage", System.Reflection.BindingFlags.NonPublic);
			IList stages = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(stageType));
			foreach (float duration in new[] { 0.5f, 0.5f, 1f })
			{
				object stage = Activator.CreateInstance(stageType, true);
				Kit.Set(stage, "sprite", new Sprite { name = "Reticle stage " + stages.Count });
				Kit.Set(stage, "duration", duration);
				stages.Add(stage);
			}
			Kit.Set(reticle, "m_stages", stages);
			Kit.Set(reticle, "m_range", 100f);
			Kit.Set(reticle, "m_losRefreshInterval", 0.1f);
			reticle.GetComponent<Image>().sprite = (Sprite)Kit.Get(stages[0], "sprite");

			// A bar sized by its value (no script of src sets the value).
			WidthSlider bar = Ui(go, "Bar", typeof(Image)).AddComponent<WidthSlider>();
			bar.MinWidth = 10f;
			bar.MaxWidth = 300f;
			bar.Value = 0f;
		}

		// The score pop-up that the HUD flies up from where a score was earned.
		public static HudFlyUpText FlyUpTextPrefab()
		{
			GameObject go = Kit.Prefab("HudFlyUpText", typeof(RectTransform), typeof(Text), typeof(HudFlyUpText));
			HudFlyUpText flyUp = go.GetComponent<HudFlyUpText>();
			flyUp.m_text = go.GetComponent<Text>();
			return flyUp;
		}

		// ---- the small dialogs ----

		public static void ResumeCountdownDialog(GameObject root)
		{
			ResumeCountdownDialog dialog = Dialog<ResumeCountdownDialog>(root, "ResumeCountdownDialog");
			Kit.Set(dialog, "CountLabel", Label(dialog.gameObject, "Count"));
			Kit.Set(dialog, "StartCount", 3);
			Kit.Set(dialog, "TimeBetweenCount", 0.7f);
		}

		public static void FTUEForceFlowPointer(GameObject root)
		{
			Dialog<FTUEForceFlowPointer>(root, "FTUEForceFlowPointer").gameObject.AddComponent<Image>();
		}

		public static void DailyGiftDialog(GameObject root)
		{
			DailyGiftDialog dialog = Dialog<DailyGiftDialog>(root, "DailyGiftDialog");
			Kit.Set(dialog, "m_amountText", Label(dialog.gameObject, "Amount"));
			SignalButton(dialog.gameObject, "CollectButton", Echo.DailyGiftDialog.kCollectButton);
		}

		public static void LootCrateDialog(GameObject root)
		{
			LootCrateDialog dialog = Dialog<LootCrateDialog>(root, "LootCrateDialog");
			Kit.Set(dialog, "m_rewardText", Label(dialog.gameObject, "Reward"));
			Kit.Set(dialog, "m_coinsText", Label(dialog.gameObject, "Coins"));
			SignalButton(dialog.gameObject, "OKButton", Echo.LootCrateDialog.kOkButton);
		}

		public static void TitleUI(GameObject root)
		{
			GameObject go = Dialog<TitleDialog>(root, "TitleUI").gameObject;
			SignalButton(go, "PlayButton", TitleDialog.kPlayButton);
			SignalButton(go, "GarageButton", TitleDialog.kGarageButton);
			SignalButton(go, "WeaponsButton", TitleDialog.kWeaponsButton);
		}

		// The coin store stays a placeholder (the store sells no coins); its back button returns to the title.
		public static void CoinPurchaseDialog(GameObject root)
		{
			Button(Dialog<UIDialogBase>(root, "CoinPurchaseDialog").gameObject, "BackButton", () =>
			{
				UIManager.singleton.CloseDialog("CoinPurchaseDialog");
				EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Exit Coin Store");
			});
		}
	}
}
