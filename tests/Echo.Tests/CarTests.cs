using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	// Issue 7: the player's car: creation, driving, health, death, revive and restart.
	public class CarTests
	{
		// The run builds the saved car with its last skin and saved colour, registers it and drives
		// it with its nav brain; an unknown saved car falls back to the Spectre.
		[Fact]
		public void RunBuildsTheSavedCarWithItsSkinAndColour()
		{
			string folder = Harness.NewSaveFolder();
			GameInfo info = Harness.Boot(folder).GameInfo;
			info.SetInfoItem("PlayerCar", "Bruiser");
			info.AddInventoryItemToCategory("LastCarSkins", "Bruiser_lastskin", "Bruiser_Red");
			info.AddInventoryItemToCategory("CarColors", "Bruiser_skm_Bruiser_RedR", "0.5");
			info.AddInventoryItemToCategory("CarColors", "Bruiser_skm_Bruiser_RedG", "0.25");
			info.AddInventoryItemToCategory("CarColors", "Bruiser_skm_Bruiser_RedB", "1");

			EchoServiceLocator esl = Harness.Boot(folder);
			CarScript car = esl.PlayerCar;
			Assert.StartsWith("Bruiser", car.name);
			Material body = car.transform.Find("Body").GetComponent<Renderer>().sharedMaterial;
			Assert.Equal("Bruiser_Red (Instance)", body.name);
			Assert.Equal(new Color(0.5f, 0.25f, 1f, 1f), body.GetColor("_Color"));
			Assert.True(car.GetComponent<AiNavBrain>().enabled);
			Assert.False(car.GetComponent<PlayerDyn>().enabled);
			Assert.Equal(75f, car.Speed, 1);

			// a saved car that the map doesn't hold gives the Spectre
			esl.GameInfo.SetInfoItem("PlayerCar", "NoSuchCar");
			Assert.StartsWith("Spectre", Harness.Boot(folder).PlayerCar.name);
		}

		// Propulsion drives the car forward and reports the distance.
		[Fact]
		public void CarDrivesForwardAndReportsItsDistance()
		{
			EchoServiceLocator esl = Harness.Boot();
			CarScript car = esl.PlayerCar;
			float moved = 0f;
			EchoSignalManager.Instance.SubscribeToSignal<float>("kPlayerMovedForward", d => moved += d);
			float z = car.transform.position.z;
			EngineHost.Run(1f);
			Assert.InRange(car.transform.position.z - z, 70f, 80f);
			Assert.Equal(car.transform.position.z - z, moved, 1);
		}

		// The phone's input, which the locator chooses on a phone: a vertical stroke is a swipe, two
		// quick short touches are a double tap.
		[Fact]
		public void PhoneInputReadsDragsSwipesAndTaps()
		{
			InputManagerIPhone phone = Harness.Boot(null, RuntimePlatform.Android).InputManager as InputManagerIPhone;
			Assert.NotNull(phone);
			Touch(TouchPhase.Began, new Vector2(100f, 100f), Vector2.zero);
			Touch(TouchPhase.Moved, new Vector2(228f, 100f), new Vector2(128f, 0f));
			Assert.True(phone.IsInputDown);
			Touch(TouchPhase.Ended, new Vector2(228f, 300f), Vector2.zero);
			Assert.True(phone.SwipedUp);

			Touch(TouchPhase.Began, new Vector2(50f, 50f), Vector2.zero);
			Touch(TouchPhase.Ended, new Vector2(50f, 50f), Vector2.zero);
			Assert.True(phone.Tapped);
			Assert.False(phone.DoubleTapped);
			Touch(TouchPhase.Began, new Vector2(50f, 50f), Vector2.zero);
			Touch(TouchPhase.Ended, new Vector2(50f, 50f), Vector2.zero);
			Assert.True(phone.DoubleTapped);
			Input.SetTouches();
			EngineHost.Step();
			Assert.False(phone.IsInputDown);
		}

		static void Touch(TouchPhase phase, Vector2 position, Vector2 delta)
		{
			Input.SetTouches(new UnityEngine.Touch { phase = phase, position = position, deltaPosition = delta });
			EngineHost.Step();
		}

		// Damage is scaled by armour and flashes and wobbles the car; damage over time hurts (it
		// healed before); healing is capped; each change is signalled and shown on the health bar;
		// a kill by the player is credited and leaves its drop; the player's death ends the run but
		// keeps the car.
		[Fact]
		public void HealthTakesArmouredDamageHealsAndEndsTheRunAtZero()
		{
			EchoServiceLocator esl = Harness.Boot();
			CarScript car = esl.PlayerCar;
			HealthComp health = car.GetComponent<HealthComp>();
			List<float> signalled = new List<float>();
			EchoSignalManager.Instance.SubscribeToSignal<float>(Echo.Start.Vehicles.PlayerHealthSignal, f => signalled.Add(f));
			float full = health.FullHealth;

			Material body = car.transform.Find("Body").GetComponent<Renderer>().material;
			Color paint = body.GetColor("_Color");
			car.SetArmorLevel(7);
			health.TakeDamage(20f, car.transform.position, null, "test");
			Assert.Equal(full - 10f, health.Health, 3);
			Assert.Equal(Color.red, body.GetColor("_Color"));
			EngineHost.Step();
			Assert.True(car.transform.Find("Body").localPosition.y > 0.1f, "the hit wobbles the body");
			Assert.Equal((full - 10f) / full, signalled[signalled.Count - 1], 3);
			health.AddDelta(50f, car.transform.position, null, "Pickup");
			Assert.Equal(full, health.Health);

			health.TakeDamagePerSecond(20f, 1f, null, "burn");
			EngineHost.Run(1.5f);
			Assert.InRange(health.Health, full - 11f, full - 9f);
			Assert.Equal(paint, body.GetColor("_Color"));

			GameObject ai = esl.PrefabFactory.GetSpecific("AI Behemoths", "Behemoth", car.transform.position + new Vector3(0f, 0f, 30f));
			GameObject killed = null;
			EchoSignalManager.Instance.SubscribeToSignal<GameObject, int, bool, string>("PlayerDestroyedObj", (g, c, b, s) => killed = g);
			ai.GetComponent<HealthComp>().TakeDamage(30f, ai.transform.position, car.gameObject, "homingWeapon");
			Assert.Equal(0.8f, ai.GetComponentInChildren<UnityEngine.UI.Slider>().value, 3);
			ai.GetComponent<HealthComp>().TakeDamage(1000f, ai.transform.position, car.gameObject, "homingWeapon");
			Assert.Same(ai, killed);
			Assert.NotNull(GameObject.Find("HealthPickup(Clone)"));
			EngineHost.Run(1.5f);
			Assert.True(ai == null, "the dead AI car is removed after its explosion");

			List<string> states = new List<string>();
			EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", s => states.Add(s));
			health.TakeDamage(1000f, car.transform.position, null, "test");
			Assert.Contains("Player Dieing", states);
			EngineHost.Run(1f);
			Assert.True(car != null, "the player's car stays for a revive");
		}

		// "Revive" brings the car back whole at the player's start; "PrepForGameRestart" builds a
		// new car; "SetGameMode" switches only to a known mode.
		[Fact]
		public void ReviveRestartAndGameModeSwitch()
		{
			EchoServiceLocator esl = Harness.Boot();
			CarScript car = esl.PlayerCar;
			HealthComp health = car.GetComponent<HealthComp>();
			health.TakeDamage(1000f, car.transform.position, null, "test");
			EchoSignalManager.Instance.EmitSignal("Revive");
			Assert.Equal(health.FullHealth, health.Health);
			Assert.Equal(new Vector3(0f, 0f, esl.GameInfo.PlayerZ), car.transform.position);

			EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
			EngineHost.Step();
			Assert.True(car == null, "the old car is gone");
			Assert.NotNull(esl.PlayerCar);
			Assert.Same(esl.PlayerCar, Echo.Start.Kit.Get(esl.AiSpawner, "playerCar"));

			List<string> modes = new List<string>();
			EchoSignalManager.Instance.SubscribeToSignal<string>("GameModeChanged", m => modes.Add(m));
			EchoSignalManager.Instance.EmitSignal<string>("SetGameMode", "NoSuchMode");
			EchoSignalManager.Instance.EmitSignal<string>("SetGameMode", "Endless");
			Assert.Equal(new[] { "Endless" }, modes);
			Assert.Equal("Endless", esl.GameInfo.GameMode);
		}
	}
}
