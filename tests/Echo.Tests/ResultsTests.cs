// Issue 12: the results screens (ResultsDialog2 with its FSM, the older ResultsDialogController)
// and ResultsLightning.
using System.Collections.Generic;
using DigitalRuby.ThunderAndLightning;
using Echo.Start;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Echo.Tests
{
	public class ResultsTests
	{
		static UIDialogBase Dialog(string name) { return UIManager.singleton.GetChildDialog(name, false); }

		// A finished run as the stats manager describes it.
		static SessionStatsEarnedData Session(EchoServiceLocator esl, int level, int xp, int xpEarned, int coinsEarned)
		{
			SessionStatsEarnedData s = new SessionStatsEarnedData
			{
				baseExpLevel = level, baseExpPtsLevel = xp, expPtsFromDestructionEarned = xpEarned - 20, expPtsFromMissionsEarned = 20,
				baseCoins = 500, coinsEarned = coinsEarned, distanceTraveled = 1200, destructionScore = 300, bonusScore = 50, prevHighScore = 1000,
				expPtsNeededForThis = esl.StatsManager.GetExperienceNeededForLevel(level), expPtsNeededForNext = esl.StatsManager.GetExperienceNeededForLevel(level + 1),
			};
			Kit.Set(esl.StatsManager, "m_lastSessionStats", s);
			return s;
		}

		// When the player dies (past the tutorial run) the results replace the HUD and count the run that the stats
		// manager recorded; their coins and high score agree with the save file; play starts the
		// next run, done goes to the title.
		[Fact]
		public void ResultsFollowTheRunAndLeadToTheNextRunOrTheTitle()
		{
			string save = Harness.NewSaveFolder();
			EchoServiceLocator esl = Harness.Boot(save);
			esl.FTUEManager.CompleteGameFTUE();   // the first-run tutorial records no stats
			EngineHost.Run(6f);
			CarScript first = esl.PlayerCar;
			first.GetComponent<HealthComp>().TakeDamage(1e6f, first.transform.position, null, "Hazard");
			EngineHost.Run(1.5f);
			Assert.True(Dialog("GameHud").gameObject.activeSelf);
			EngineHost.Run(0.6f);
			Assert.False(Dialog("GameHud").gameObject.activeSelf);
			ResultsDialog2Controller dialog = (ResultsDialog2Controller)Dialog("ResultsDialog2");
			Assert.True(dialog.gameObject.activeSelf);

			SessionStatsEarnedData s = esl.StatsManager.LastSessionStats;
			int total = s.distanceTraveled + s.destructionScore + s.bonusScore;
			Assert.True(s.distanceTraveled > 100);
			for (int i = 0; i < 1200 && !dialog.m_okButton.activeSelf; i++)
				EngineHost.Step();
			Assert.Equal(total.ToString("N0"), dialog.m_scoreTotalText.text);
			Assert.Equal("New high score " + total.ToString("N0"), dialog.m_highScoreText.text);
			int coins = esl.GameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins);
			Assert.Equal(coins.ToString("N0"), dialog.m_coinsText.text);

			GarageTests.Tap(dialog.m_okButton.transform.Find("PlayButton"));
			Assert.False(dialog.gameObject.activeSelf);
			Assert.True(Dialog("GameHud").gameObject.activeSelf);
			EngineHost.Run(2f);
			Assert.True(esl.PlayerCar != first);
			Assert.True(esl.PlayerCar.transform.position.z > 50f);

			GarageTests.Tap(Dialog("GameHud").transform.Find("QuitButton"));
			for (int i = 0; i < 1200 && !dialog.m_okButton.activeSelf; i++)
				EngineHost.Step();
			GarageTests.Tap(dialog.m_okButton.transform.Find("DoneButton"));
			Assert.False(dialog.gameObject.activeSelf);
			Assert.True(Dialog("TitleUI").gameObject.activeSelf);

			int highScore = esl.GameInfo.GetRequiredInfoItemInt(GameInfo.kHighScore);
			Assert.True(highScore >= total);
			coins = esl.GameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins);
			GameInfo reread = Harness.Boot(save).GameInfo;
			Assert.Equal(highScore, reread.GetRequiredInfoItemInt(GameInfo.kHighScore));
			Assert.Equal(coins, reread.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
		}

		// Rules of the XP fill: the bar rolls over each level reached (with lightning, the loot
		// won once), then the bonus coins are tallied and the buttons appear; loot opens the crate.
		[Fact]
		public void ExperienceRollsOverEachLevelThenCoinsAreTallied()
		{
			EchoServiceLocator esl = Harness.Boot();
			Session(esl, 1, 80, 300, 40);   // 100 to level 2, 250 to level 3: ends at 30 / 500
			UIManager.singleton.ShowDialog("ResultsDialog2");
			ResultsDialog2Controller dialog = (ResultsDialog2Controller)Dialog("ResultsDialog2");
			Assert.Equal("CountScore", dialog.m_fsm.ActiveStateName);
			Assert.True(dialog.m_fsm.FsmVariables.GetFsmBool("rollover").Value);
			Assert.Equal(1550, dialog.m_fsm.FsmVariables.GetFsmInt("scoreTotal").Value);
			Assert.False(dialog.m_okButton.activeSelf);

			EngineHost.Run(1.5f);
			Assert.Equal("1,550", dialog.m_scoreTotalText.text);
			Assert.Equal("New high score 1,550", dialog.m_highScoreText.text);
			Assert.Equal("FillXP", dialog.m_fsm.ActiveStateName);

			// The bar's mask spans the bar; the sizzle line wears its animated colours.
			Assert.Equal(400f, dialog.m_bar.transform.Find("Mask").localScale.x);
			LineRenderer sizzle = dialog.m_electricBarSizzle.GetComponent<LineRenderer>();
			Color sizzleColor = Color.clear;
			LightningBoltScript bolts = dialog.GetComponent<LightningBoltScript>();
			int boltsSeen = 0;
			for (int i = 0; i < 1200 && !dialog.m_okButton.activeSelf; i++)
			{
				EngineHost.Step();
				boltsSeen = Mathf.Max(boltsSeen, bolts.ActiveBolts.Count);
				if (dialog.m_electricBarSizzle.activeSelf)
					sizzleColor = sizzle.startColor;
			}
			Assert.Equal(Color.cyan, sizzleColor);
			Assert.Equal("3", dialog.m_levelText.text);
			Assert.Equal("30 / 500", dialog.m_barxpText.text);
			Assert.Equal(0.06f, dialog.m_bar.value, 3);
			Assert.Equal(new[] { "WonLoot" }, dialog.GetComponent<Animator>().TriggersSet);
			Assert.True(boltsSeen >= 5, "lightning at each rollover");
			Assert.Equal("540", dialog.m_coinsText.text);
			Assert.Equal("+ 40", dialog.m_bonusCoinsText.text);

			GarageTests.Tap(dialog.m_okButton.transform.Find("LootButton"));
			EngineHost.Run(1.2f);
			Assert.True(Dialog("LootCrateDialog").gameObject.activeSelf);
			Assert.False(dialog.gameObject.activeSelf);
		}

		// A run below the best shows the best so far, not a new high score.
		[Fact]
		public void ALowerRunShowsTheEarlierBest()
		{
			EchoServiceLocator esl = Harness.Boot();
			Session(esl, 2, 0, 50, 0).prevHighScore = 2000;
			UIManager.singleton.ShowDialog("ResultsDialog2");
			ResultsDialog2Controller dialog = (ResultsDialog2Controller)Dialog("ResultsDialog2");
			EngineHost.Run(1.5f);
			Assert.Equal("1,550", dialog.m_scoreTotalText.text);
			Assert.Equal("High score 2,000", dialog.m_highScoreText.text);
		}

		// Without a level-up there is no loot; without bonus coins the buttons appear straight
		// after the fill; done ends the game and goes to the title.
		[Fact]
		public void WithoutLevelUpOrCoinsTheButtonsComeAtOnceAndDoneEndsTheGame()
		{
			EchoServiceLocator esl = Harness.Boot();
			Session(esl, 2, 0, 50, 0);
			UIManager.singleton.ShowDialog("ResultsDialog2");
			ResultsDialog2Controller dialog = (ResultsDialog2Controller)Dialog("ResultsDialog2");
			Assert.False(dialog.m_fsm.FsmVariables.GetFsmBool("rollover").Value);
			EngineHost.Run(1.25f + 1.5f + 0.1f);
			Assert.True(dialog.m_okButton.activeSelf);
			Assert.Equal("50 / 250", dialog.m_barxpText.text);
			Assert.False(dialog.m_bonusCoinsText.gameObject.activeSelf);
			Assert.Empty(dialog.GetComponent<Animator>().TriggersSet);

			GarageTests.Tap(dialog.m_okButton.transform.Find("LootButton"));
			EngineHost.Run(1.2f);
			Assert.Equal("FillXP", dialog.m_fsm.ActiveStateName);
			Assert.True(dialog.gameObject.activeSelf);

			GarageTests.Tap(dialog.m_okButton.transform.Find("DoneButton"));
			Assert.False(dialog.gameObject.activeSelf);
			Assert.True(Dialog("TitleUI").gameObject.activeSelf);
		}

		// From the results' done the title leads on: garage and weapons open and come back, the coin
		// store's back returns to the title, a gift due meanwhile is given on the title, play starts a run.
		[Fact]
		public void TheTitleLeadsToTheScreensTheGiftAndARun()
		{
			EchoServiceLocator esl = Harness.Boot();
			Session(esl, 2, 0, 50, 0);
			UIManager.singleton.ShowDialog("ResultsDialog2");
			EngineHost.Run(2.9f);
			GarageTests.Tap(Dialog("ResultsDialog2").transform.Find("OKButtons/DoneButton"));
			Transform title = Dialog("TitleUI").transform;
			GarageTests.Tap(title.Find("WeaponsButton"));
			Assert.False(title.gameObject.activeSelf);
			GarageTests.Tap(Dialog("WeaponsDialog").transform.Find("BackButton"));
			GarageTests.Tap(title.Find("GarageButton"));
			Assert.True(Harness.Shown("GarageUI"));
			GarageTests.Tap(Dialog("GarageUI").transform.Find("CoinsButton"));
			GarageTests.Tap(Dialog("CoinPurchaseDialog").transform.Find("BackButton"));
			Assert.False(Harness.Shown("CoinPurchaseDialog"));
			Assert.True(title.gameObject.activeSelf);
			Assert.Equal("Title", esl.GetComponent<EchoStateMachine>().CurrentState);

			GarageTests.Tap(title.Find("GarageButton"));
			esl.GameInfo.SetInfoItem(GameInfo.kNextDailyGift, System.DateTime.UtcNow.AddHours(-1).ToBinary().ToString());
			EngineHost.Run(0.1f);
			int coins = esl.GameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins);
			GarageTests.Tap(Dialog("GarageUI").transform.Find("BackButton"));
			Assert.False(title.gameObject.activeSelf);
			GarageTests.Tap(Dialog("DailyGiftDialog").transform.Find("CollectButton"));
			Assert.Equal(coins + esl.GameInfo.GetDailyGiftAmount(), esl.GameInfo.GetRequiredInfoItemInt(GameInfo.kTotalCoins));
			Assert.True(title.gameObject.activeSelf);

			CarScript car = esl.PlayerCar;
			GarageTests.Tap(title.Find("PlayButton"));
			Assert.False(title.gameObject.activeSelf);
			Assert.True(Harness.Shown("GameHud"));
			EngineHost.Run(2f);
			Assert.True(esl.PlayerCar != car && esl.PlayerCar.transform.position.z > 20f);
		}

		// The older screen counts distance, destruction and bonus into the total frame by frame,
		// then the XP, shows the level-up panel and the buttons.
		[Fact]
		public void OlderResultsCountUpAndShowTheLevelUp()
		{
			EchoServiceLocator esl = Harness.Boot();
			Session(esl, 1, 80, 200, 0);
			Dialog("ResultsDialog2").gameObject.name = "ResultsDialog2 (new)";
			ResultsDialogController dialog = Screens.OlderResultsDialog(UIManager.singleton.gameObject);
			UIManager.singleton.ShowDialog("ResultsDialog2");
			Text total = dialog.transform.Find("Results/TotalScore").GetComponent<Text>();
			Text highScore = dialog.transform.Find("Results/HighScore").GetComponent<Text>();
			Assert.Equal("1000", highScore.text);

			EngineHost.Run(0.3f);
			Assert.InRange(int.Parse(total.text), 1, 1199);
			Assert.Equal("1000", highScore.text);
			EngineHost.Run(3f);
			Assert.Equal("1200", dialog.transform.Find("Results/Distance").GetComponent<Text>().text);
			Assert.Equal("1550", total.text);
			Assert.Equal("1550", highScore.text);
			Assert.Equal("2", dialog.transform.Find("Level").GetComponent<Text>().text);
			Assert.Equal("160/250", dialog.transform.Find("NextLevelXP").GetComponent<Text>().text);
			Assert.True(dialog.transform.Find("LevelUp").gameObject.activeSelf);
			Assert.False(dialog.transform.Find("Results").gameObject.activeSelf);
			Assert.True(dialog.transform.Find("OKButtons").gameObject.activeSelf);

			GarageTests.Tap(dialog.transform.Find("OKButtons/LootButton"));
			Assert.True(Dialog("LootCrateDialog").gameObject.activeSelf);
			Assert.False(dialog.gameObject.activeSelf);

			// Play starts the next run; done goes to the title.
			UIManager.singleton.CloseDialog("LootCrateDialog");
			UIManager.singleton.ShowDialog("ResultsDialog2");
			EngineHost.Run(3.3f);
			CarScript car = esl.PlayerCar;
			GarageTests.Tap(dialog.transform.Find("OKButtons/PlayButton"));
			Assert.False(dialog.gameObject.activeSelf);
			EngineHost.Step();
			Assert.True(esl.PlayerCar != car, "a new run");
			UIManager.singleton.ShowDialog("ResultsDialog2");
			EngineHost.Run(3.3f);
			GarageTests.Tap(dialog.transform.Find("OKButtons/DoneButton"));
			Assert.False(dialog.gameObject.activeSelf);
			Assert.True(Dialog("TitleUI").gameObject.activeSelf);

			// Fewer XP than frames still level up (the truncated steps never moved).
			Session(esl, 1, 80, 50, 0);
			dialog.transform.Find("LevelUp").gameObject.SetActive(false);
			UIManager.singleton.ShowDialog("ResultsDialog2");
			EngineHost.Run(3.3f);
			Assert.Equal("2", dialog.transform.Find("Level").GetComponent<Text>().text);
			Assert.Equal("10/250", dialog.transform.Find("NextLevelXP").GetComponent<Text>().text);
			Assert.True(dialog.transform.Find("LevelUp").gameObject.activeSelf);
		}

		// ResultsLightning draws a bolt between its two points, alive from its delay for its
		// lifetime; slip: the first bolt lost its exact lifetime to the random factor.
		[Fact]
		public void LightningBoltSpansItsPointsForItsLifetime()
		{
			Harness.Boot();
			GameObject go = new GameObject("Lightning", typeof(LightningBoltScript), typeof(ResultsLightning));
			ResultsLightning lightning = go.GetComponent<ResultsLightning>();
			Random.InitState(7);
			float lifetime = Mathf.Max(1f / 30f, Random.Range(0.1f, 0.25f));
			Random.InitState(7);
			lightning.MakeLightning(new Vector3(-1, 0, 0), new Vector3(1, 2, 0), 0.5f);
			LightningBolt bolt = lightning.Bolt;
			Assert.Equal(new Vector3(-1, 0, 0), bolt.Parameters.Start);
			Assert.Equal(new Vector3(1, 2, 0), bolt.Parameters.End);
			Assert.Equal(0.5f, bolt.Parameters.Delay);
			Assert.Equal(lifetime, bolt.Parameters.LifeTime);
			EngineHost.Run(0.5f + lifetime - 0.05f);
			Assert.True(bolt != null);
			EngineHost.Run(0.1f);
			Assert.True(bolt == null);
		}
	}
}
