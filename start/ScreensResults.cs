// The results screens: "ResultsDialog2" (ResultsDialog2Controller with its PlayMaker FSMs, whose
// graph is scene data) and the older ResultsDialogController under the same dialog name.
using DigitalRuby.ThunderAndLightning;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;

namespace Echo.Start
{
	public static partial class Screens
	{
		public static ResultsDialog2Controller ResultsDialog2(GameObject root)
		{
			// LightningBoltScript first: ResultsLightning looks it up in Awake.
			ResultsDialog2Controller dialog = Dialog<ResultsDialog2Controller>(root, "ResultsDialog2");
			GameObject go = dialog.gameObject;
			go.AddComponent<Animator>();
			go.AddComponent<LightningBoltScript>();
			go.AddComponent<ResultsLightning>();

			dialog.m_highScoreText = Label(go, "HighScore");
			dialog.m_scoreTotalText = Label(go, "ScoreTotal", "0");
			dialog.m_levelText = Label(go, "Level");
			dialog.m_barxpText = Label(go, "BarXP");
			GameObject barAnim = Ui(go, "XPBar");
			dialog.m_barAnim = barAnim.transform;
			dialog.m_bar = Ui(barAnim, "Slider", typeof(Slider)).GetComponent<Slider>();
			dialog.m_BarStart = Ui(barAnim, "BarStart").transform;
			dialog.m_BarStart.localPosition = new Vector3(-200f, 0f, 0f);
			dialog.m_BarEnd = Ui(barAnim, "BarEnd").transform;
			dialog.m_BarEnd.localPosition = new Vector3(200f, 0f, 0f);
			// The bar's mask spans the bar's width; the sizzle is a line whose colours are animated.
			Ui(dialog.m_bar.gameObject, "Mask", typeof(Fox.ScaleMaskRT)).GetComponent<Fox.ScaleMaskRT>().ParentRect = (RectTransform)dialog.m_bar.transform;
			((RectTransform)dialog.m_bar.transform).sizeDelta = new Vector2(400f, 20f);
			dialog.m_electricBarSizzle = Ui(barAnim, "ElectricSizzle", typeof(LineRenderer), typeof(LineAnimScript));
			LineAnimScript sizzleLine = dialog.m_electricBarSizzle.GetComponent<LineAnimScript>();
			sizzleLine.startColor = Color.cyan;
			sizzleLine.endColor = Color.white;
			dialog.m_electricBarBurst = Ui(barAnim, "ElectricBurst");
			dialog.m_levelUpText = Label(go, "LevelUp", "LEVEL UP!").gameObject;
			dialog.m_coinsText = Label(go, "Coins");
			dialog.m_bonusCoinsText = Label(go, "BonusCoins");
			dialog.m_bonusCoinEffect = Ui(go, "BonusCoinEffect");
			dialog.m_lookPrizeFxParent = Ui(go, "LootPrizeFxParent").transform;
			dialog.m_lootPrizeFx = Kit.Prefab("LootPrizeFx");

			// The buttons appear with the OK panel at the end of the tally: play again, done, open the loot crate.
			GameObject ok = Ui(go, "OKButtons");
			dialog.m_okButton = ok;
			Button(ok, "PlayButton", dialog.ResultsPlayButtonPressed);
			Button(ok, "DoneButton", dialog.ResultsDoneButtonPressed);
			Button(ok, "LootButton", dialog.ResultsLootButtonPressed);

			// The results FSM (the controller takes the first PlayMakerFSM on its object).
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			fsm.FsmName = "Results";
			dialog.m_fsm = fsm;
			fsm.AddState("Idle").On("BeginResults", "CountScore");
			// Count the total score up, the total's label enlarged meanwhile; the high score label
			// shows the best so far until the count passes it.
			fsm.AddState("CountScore")
				.Do(f => Debug.Log("Results: score " + Int(f, "scoreTotal") + " (distance " + Int(f, "scoreDistance") + ", enemies " + Int(f, "scoreEnemies")
					+ "), high score before " + Int(f, "highScore") + ", xp +" + Int(f, "xpTotal") + (f.FsmVariables.GetFsmBool("rollover").Value ? ", level up" : "")))
				.Do(f => dialog.m_highScoreText.text = "High score " + Int(f, "highScore").ToString("N0"))
				.Do(f => dialog.MakeBig(dialog.m_scoreTotalText.gameObject, 1f))
				.CallMethod("UpdateTotalScore")
				.SendEventAfter("FINISHED", 1.25f)
				.On("FINISHED", "FillXP");
			// Fill the XP bar: the controller rolls over each level (lightning, loot) and goes on to the
			// bonus coin tally and the OK panel by itself.
			fsm.AddState("FillXP")
				.Do(f => dialog.MakeBarBig(1.5f, f.FsmVariables.GetFsmBool("rollover").Value))
				.CallMethod("SetExperience");
			// Play again: the play button moves the FSM straight here.
			fsm.AddState("LeaveResults").Do(f => Debug.Log("Results: play again")).CallMethod("ResultsPlayButtonPressedDoIt");
			// Done: the done button sends "LeaveResults".
			fsm.AddState("Done").Do(f => Debug.Log("Results: done")).CallMethod("ResultsDoneButtonPressedDoIt");
			// Loot: the prize grows, then the loot crate opens.
			fsm.AddState("HandleLootBox")
				.CallMethod("SpawnLootParticle")
				.SendEventAfter("FINISHED", 1f)
				.On("FINISHED", "OpenLootCrate");
			fsm.AddState("OpenLootCrate").Do(f => Debug.Log("Results: open the loot crate")).CallMethod("ResultsLootButtonPressedDoIt");
			fsm.AddGlobalTransition("LeaveResults", "Done");
			fsm.AddGlobalTransition("HandleLootBox", "HandleLootBox");

			// The message pop-up's FSM: it shows the messages that the controller hands it.
			GameObject popup = Ui(go, "MessagePopup");
			Text message = Label(popup, "Message");
			PlayMakerFSM messageFsm = popup.AddComponent<PlayMakerFSM>();
			messageFsm.FsmName = "Messages";
			dialog.m_messageFsm = messageFsm;
			messageFsm.AddState("Idle").On("ShowMessages", "Show");
			messageFsm.AddState("Show")
				.Do(f => message.text = string.Join("\n", f.FsmVariables.GetFsmArray("messages").Values))
				.SendEventAfter("FINISHED", 3f)
				.On("FINISHED", "Idle");
			return dialog;
		}

		static int Int(PlayMakerFSM fsm, string name) { return fsm.FsmVariables.GetFsmInt(name).Value; }

		// The older results screen, under the dialog name that both screens use.
		public static ResultsDialogController OlderResultsDialog(GameObject root)
		{
			ResultsDialogController dialog = Dialog<ResultsDialogController>(root, "ResultsDialog2");
			GameObject go = dialog.gameObject;
			GameObject results = Ui(go, "Results");
			Kit.Set(dialog, "m_resultsGameObject", results);
			Kit.Set(dialog, "m_totalScore", Label(results, "TotalScore"));
			Kit.Set(dialog, "m_distance", Label(results, "Distance"));
			Kit.Set(dialog, "m_killScore", Label(results, "KillScore"));
			Kit.Set(dialog, "m_bonus", Label(results, "Bonus"));
			Kit.Set(dialog, "m_highScore", Label(results, "HighScore"));
			Kit.Set(dialog, "m_level", Label(go, "Level"));
			Kit.Set(dialog, "m_levelBar", Ui(go, "LevelBar", typeof(Slider)).GetComponent<Slider>());
			Kit.Set(dialog, "m_nextLevelXP", Label(go, "NextLevelXP"));
			Kit.Set(dialog, "m_xpEarned", Label(go, "XPEarned"));
			GameObject levelUp = Label(go, "LevelUp", "LEVEL UP!").gameObject;
			levelUp.SetActive(false);
			Kit.Set(dialog, "m_levelUpGameObject", levelUp);
			GameObject ok = Ui(go, "OKButtons");
			Kit.Set(dialog, "m_okButtonGameObject", ok);
			Button(ok, "PlayButton", dialog.ResultsPlayButtonPressed);
			Button(ok, "DoneButton", dialog.ResultsDoneButtonPressed);
			Button(ok, "LootButton", dialog.ResultsLootButtonPressed);
			return dialog;
		}
	}
}
