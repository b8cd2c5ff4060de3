using System;
using System.Collections.Generic;
using System.Linq;
using Echo.Start;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	// Issue 15: the debug menu and its pages, driven through the immediate-mode GUI as a tester's
	// clicks and typing would.
	public class DebugMenuTests
	{
		static List<string> Texts(string kind)
		{
			return GUIHost.Drawn.Where(c => c.Kind == kind).Select(c => c.Text).ToList();
		}

		static EchoServiceLocator BootWithPage(string page)
		{
			EchoServiceLocator esl = Harness.Boot();
			GUIHost.Click(page);
			EngineHost.Step();
			EngineHost.Step();
			return esl;
		}

		// A button per page; a page's button opens it below them and closes it again.
		[Fact]
		public void MenuOpensAndClosesItsPages()
		{
			Harness.Boot();
			EngineHost.Step();
			Assert.Equal(new[] { "Car", "Energy", "Fodder", "Game Config" }, Texts("Button"));
			GUIHost.Click("Energy");
			EngineHost.Step();
			EngineHost.Step();
			Assert.Contains("Refill", Texts("Button"));
			GUIHost.Click("Fodder");
			EngineHost.Step();
			EngineHost.Step();
			Assert.Equal(new[] { "Spawn Fodder" }, Texts("Toggle"));
			GUIHost.Click("Fodder");
			EngineHost.Step();
			EngineHost.Step();
			Assert.Equal(new[] { "Car", "Energy", "Fodder", "Game Config" }, Texts("Button"));
		}

		// The car page: swipe sensitivity, god mode, killer and infinite weapons, the level shown, and
		// the weapon editor for the fire managers of the player's car.
		[Fact]
		public void CarPageTunesThePlayersCar()
		{
			float sensitivity = PlayerDyn.SwipeSensitivity;
			try
			{
				EchoServiceLocator esl = BootWithPage("Car");
				CarScript car = esl.PlayerCar;
				GUIHost.SetNextValue("HorizontalSlider", 0, 9f);
				GUIHost.Click("God Mode");
				GUIHost.Click("Killer Weapons");
				GUIHost.Click("Infinite Weapons");
				EngineHost.Step();
				Assert.Equal(9f, PlayerDyn.SwipeSensitivity);
				Assert.True(car.GetComponent<HealthComp>().GodMode && car.KillerWeapons && car.InfiniteWeapons);
				Assert.Contains("Current XP Level: 1", Texts("Label"));

				FireManager[] managers = car.GetComponentsInChildren<FireManager>();
				int k = Array.FindIndex(managers, m => m is FixedRateFireManager && m.m_managedShots.Count > 0);
				for (int i = 0; i < k; i++)
				{
					GUIHost.Click("Fire Manager: " + managers[i].name);
					EngineHost.Step();
				}
				FixedRateFireManager fixedRate = (FixedRateFireManager)managers[k];
				Assert.Contains("Fire Manager: " + fixedRate.name, Texts("Button"));
				int shots = fixedRate.m_managedShots.Count;
				GUIHost.SetNextValue("TextField", 1, "0.25");
				GUIHost.Click("Add Managed Shot");
				EngineHost.Step();
				Assert.Equal(0.25f, fixedRate.FireInterval);
				Assert.Equal(shots + 1, fixedRate.m_managedShots.Count);
				EngineHost.Step();
				Assert.Contains(car.GetComponentInChildren<WeaponLauncher>().name, Texts("Label"));
			}
			finally
			{
				PlayerDyn.SwipeSensitivity = sensitivity;
			}
		}

		// A burst fire manager is edited through its own fields (the burst branch used to read the
		// double-tap manager, null there).
		[Fact]
		public void CarPageEditsABurstFireManager()
		{
			EchoServiceLocator esl = BootWithPage("Car");
			List<string> errors = new List<string>();
			Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
			Application.logMessageReceived += log;
			try
			{
				CarScript car = esl.PlayerCar;
				GameObject turret = Kit.Child(car.gameObject, "BurstTurret");
				BurstFireManager burst = turret.AddComponent<BurstFireManager>();
				burst.m_managedShots.Add(new ManagedShot { m_launcher = car.GetComponentInChildren<WeaponLauncher>(), m_projectileType = "homingWeapon" });
				FireManager[] managers = car.GetComponentsInChildren<FireManager>();
				for (int i = 0; managers[i] != burst; i++)
				{
					GUIHost.Click("Fire Manager: " + managers[i].name);
					EngineHost.Step();
				}
				GUIHost.SetNextValue("TextField", 1, "4");
				GUIHost.SetNextValue("TextField", 3, "2.5");
				GUIHost.Click("Use Tap To Shoot");
				EngineHost.Step();
				Assert.Equal(4, burst.ProjectilesPerSec);
				Assert.Equal(2.5f, burst.BurstInterval);
				Assert.Equal(2.5f, burst.BurstTimer, 1);
				Assert.True(burst.UseTapToShoot);
				Assert.Empty(errors);
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}

		// The energy page shows and sets the lives and refills them.
		[Fact]
		public void EnergyPageSetsAndRefillsLives()
		{
			EchoServiceLocator esl = BootWithPage("Energy");
			GUIHost.SetNextValue("TextField", 0, "2");
			EngineHost.Step();
			Assert.Equal(2, esl.GameInfo.GetNumLives());
			EngineHost.Step();
			Assert.Contains("2", Texts("TextField"));
			GUIHost.Click("Refill");
			EngineHost.Step();
			Assert.Equal(GameInfo.MAX_LIVES, esl.GameInfo.GetNumLives());
		}

		// The fodder page switches spawning and sets the spread and range of the traffic.
		[Fact]
		public void FodderPageControlsTheTraffic()
		{
			EchoServiceLocator esl = BootWithPage("Fodder");
			EndlessFodderSpawner spawner = esl.FodderSpawner;
			bool spawning = spawner.SpawnFodder;
			GUIHost.Click("Spawn Fodder");
			GUIHost.SetNextValue("TextField", 0, "30");
			GUIHost.SetNextValue("TextField", 1, "200");
			EngineHost.Step();
			Assert.Equal(!spawning, spawner.SpawnFodder);
			Assert.Equal(30f, spawner.FodderSpread);
			Assert.Equal(200f, spawner.SpawnRange);

			EngineHost.Run(5f);
			float playerZ = esl.PlayerCar.transform.position.z;
			Assert.NotEmpty(spawner.FodderCars);
			Assert.All(spawner.FodderCars, c => Assert.InRange(c.transform.position.z - playerZ, -40f, 200f + 30f));
			Assert.Contains(spawner.FodderCars, c => c.transform.position.z > playerZ + 150f);
		}

		// The game config page: orientation, the FPS display, half resolution, the frame time cap,
		// the environment, and the day or night override of the level.
		[Fact]
		public void GameConfigPageChangesTheRunningGame()
		{
			EchoServiceLocator esl = BootWithPage("Game Config");
			FPSDisplay fps = UnityEngine.Object.FindObjectOfType<FPSDisplay>();
			Assert.False(fps.enabled);
			GUIHost.Click("Landscape mode");
			GUIHost.Click("Display FPS");
			GUIHost.Click("Render Half Res");
			GUIHost.Click("MaxDeltaTime = 1/60 for debug");
			EngineHost.Step();
			Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
			Assert.True(fps.enabled);
			Assert.Equal(640, Screen.width);
			Assert.Equal(1f / 60f, Time.maximumDeltaTime);
			EngineHost.Step();
			Assert.Contains(GUIHost.Drawn, c => c.Text.StartsWith("FPS: "));

			// Night is the level's own; the override turns it to day, and the road is laid by day.
			Assert.False(esl.IsDayLevel);
			GUIHost.Click(">>");
			EngineHost.Step();
			GUIHost.Click(">>");
			EngineHost.Step();
			Assert.Contains(GUIHost.Drawn, c => c.Text == "     Day" && c.ContentColor == Color.yellow);
			Assert.True(esl.GameInfo.DayLevelOverride && esl.IsDayLevel);
			EngineHost.Run(3f);
			MeshRenderer road = esl.LaneBuilder.Blocks.Last().transform.Find("Road").GetComponent<MeshRenderer>();
			Assert.Equal("Freeway", road.sharedMaterial.GetTexture("_MainTex").name);
			MeshRenderer first = esl.LaneBuilder.Blocks.First().transform.Find("Road").GetComponent<MeshRenderer>();
			Assert.Equal("FreewayNoStripes", first.sharedMaterial.GetTexture("_MainTex").name);

			GUIHost.Click("Draw Environment");
			EngineHost.Step();
			Assert.False(esl.LaneBuilder.gameObject.activeSelf);
		}
	}
}
