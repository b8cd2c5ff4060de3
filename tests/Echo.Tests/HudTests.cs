// Issue 11, the HUD: the reticle, the score fly-up, the distance signs, the width slider, the quit
// button and the resume countdown, in the booted game.
using System;
using System.Collections.Generic;
using Echo.Start;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Echo.Tests
{
	public class HudTests
	{
		static GameObject Hud() { return UIManager.singleton.GetChildDialog("GameHud", false).gameObject; }

		// The score fly-up pops, rises and fades, then reports its score and goes.
		[Fact]
		public void FlyUpTextRisesFadesAndReportsItsScore()
		{
			Harness.Boot();
			List<int> reported = new List<int>();
			EchoSignalManager.Instance.SubscribeToSignal<int>("kUpdateScoreNow", reported.Add);
			HudFlyUpText flyUp = UnityEngine.Object.Instantiate(Screens.FlyUpTextPrefab().gameObject, Hud().transform).GetComponent<HudFlyUpText>();
			flyUp.FlyUpText(30);
			Assert.Equal("30", flyUp.m_text.text);
			Assert.Equal(flyUp.m_threshhold2Color, flyUp.m_text.color);

			EngineHost.Run(0.1f);
			Assert.True(flyUp.transform.localScale.x > 1f, "pops");
			EngineHost.Run(0.15f);
			Assert.Equal(100f, flyUp.transform.localPosition.y, 3);
			Assert.Empty(reported);
			EngineHost.Run(0.2f);
			Assert.InRange(flyUp.m_text.color.a, 0.01f, 0.99f);
			EngineHost.Run(0.2f);
			Assert.Equal(new[] { 30 }, reported);
			Assert.True(flyUp == null);
		}

		// After the tutorial the pause button stops the car and the clock under the pause dialog, whose
		// resume button counts 3, 2, 1 back into the run; a kill flies up its score, which the HUD's
		// score label then shows.
		[Fact]
		public void PauseResumesByTheCountdownAndAKillFliesUpItsScore()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			Transform car = esl.PlayerCar.transform;
			GarageTests.Tap(Hud().transform.Find("PauseButton"));
			(float z, float time) = (car.position.z, Time.time);
			EngineHost.Run(1f);
			Assert.Equal((z, time), (car.position.z, Time.time));
			GarageTests.Tap(UIManager.singleton.GetChildDialog("PauseDialog", false).transform.Find("ResumeButton"));
			Text count = UIManager.singleton.GetChildDialog("ResumeCountdownDialog", false).GetComponentInChildren<Text>();
			string counted = "";
			for (int i = 0; i < 300 && Harness.Shown("ResumeCountdownDialog"); i++, EngineHost.Step())
				counted += counted.EndsWith(count.text) ? "" : count.text;
			Assert.Equal("321", counted);
			EngineHost.Run(0.5f);
			Assert.True(Hud().activeSelf && car.position.z > z && Time.time > time);

			GameObject ai = esl.PrefabFactory.GetSpecific("AI Behemoths", "Behemoth", car.position + new Vector3(0f, 0f, 30f));
			string points = ai.GetComponent<ScoreData>().OnDestroyPoints.ToString();
			ai.GetComponent<HealthComp>().TakeDamage(1000f, ai.transform.position, car.gameObject, "homingWeapon");
			Assert.Equal(points, Hud().GetComponentInChildren<HudFlyUpText>().m_text.text);
			EngineHost.Run(1f);
			Assert.Equal(points, Hud().transform.Find("Score").GetComponent<Text>().text);
		}

		// The width slider sizes its bar between its widths by its value.
		[Fact]
		public void WidthSliderSizesItsBar()
		{
			Harness.Boot();
			UIManager.singleton.ShowDialog("GameHud");
			WidthSlider bar = Hud().GetComponentInChildren<WidthSlider>();
			bar.Value = 0.5f;
			EngineHost.Step();
			Assert.Equal(155f, ((RectTransform)bar.transform).sizeDelta.x, 3);
			bar.Value = 0f;
			EngineHost.Step();
			Assert.Equal(10f, ((RectTransform)bar.transform).sizeDelta.x, 3);
		}

		// The resume countdown counts 3, 2, 1 in real time while the game is paused, swaps back to
		// the HUD and then runs the action it was shown with.
		[Fact]
		public void ResumeCountdownCountsInRealTimeThenResumes()
		{
			Harness.Boot();
			UIManager ui = UIManager.singleton;
			ui.CloseDialog("GameHud");
			Time.timeScale = 0f;
			bool hudShownWhenResumed = false;
			ui.ShowDialog("ResumeCountdownDialog", (Action)(() => { hudShownWhenResumed = Hud().activeSelf; Time.timeScale = 1f; }));
			Text count = ui.GetChildDialog("ResumeCountdownDialog", false).GetComponentInChildren<Text>();
			Assert.Equal("3", count.text);
			EngineHost.Run(0.75f);
			Assert.Equal("2", count.text);
			EngineHost.Run(0.7f);
			Assert.Equal("1", count.text);
			Assert.Equal(0f, Time.timeScale);
			EngineHost.Run(0.7f);
			Assert.True(hudShownWhenResumed);
			Assert.False(ui.GetChildDialog("ResumeCountdownDialog", false).gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
		}

		// The reticle sits on the target's screen position and steps through its lock stages while
		// the target is in sight, back through them when it is not; slip: stepping back refilled the
		// timer with the duration of the stage left, so the stage entered drained on its clock.
		[Fact]
		public void ReticleLocksOnInSightAndStepsBackOnItsStagesClock()
		{
			EchoServiceLocator esl = Harness.Boot();
			esl.AiSpawner.enabled = false;
			Image reticle = Hud().transform.Find("Reticle").GetComponent<Image>();
			GameObject target = new GameObject("Target");
			target.layer = LayerMask.NameToLayer("AiCar");
			Kit.Box(target, new Vector3(2f, 1f, 4f));
			target.transform.SetParent(esl.PlayerCar.transform, false);
			target.transform.localPosition = new Vector3(0f, 0.5f, 15f);
			esl.Target = target;

			EngineHost.Step();
			Assert.Equal("Reticle stage 0", reticle.sprite.name);
			// Within the frame's move of the camera, which follows the car after the HUD's update.
			Vector3 screen = Camera.main.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center);
			Assert.True(Vector3.Distance(new Vector3(screen.x, screen.y, 0f), reticle.transform.position) < 10f);
			EngineHost.Run(0.6f);
			Assert.Equal("Reticle stage 1", reticle.sprite.name);
			EngineHost.Run(1.5f);
			Assert.Equal("Reticle stage 2", reticle.sprite.name);

			target.transform.localPosition = new Vector3(0f, 0.5f, 300f);
			EngineHost.Run(1.25f);
			Assert.Equal("Reticle stage 1", reticle.sprite.name);
			EngineHost.Run(0.55f);
			Assert.Equal("Reticle stage 0", reticle.sprite.name);

			// With no player car it waits (it threw on the car's gameObject).
			List<string> errors = Harness.Errors();
			esl.PlayerCar = null;
			reticle.SendMessage("Update");
			Assert.Empty(errors);
		}

		// The quit button ends the run: the results replace the HUD.
		[Fact]
		public void QuitButtonEndsTheRun()
		{
			Harness.Boot();
			Assert.True(Hud().activeSelf);
			GarageTests.Tap(Hud().transform.Find("QuitButton"));
			Assert.False(Hud().activeSelf);
			Assert.True(UIManager.singleton.GetChildDialog("ResultsDialog2", false).gameObject.activeSelf);
		}
	}
}
