using System.Collections.Generic;
using System.Linq;
using Echo.Start;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.Water;
using VacuumShaders.CurvedWorld;
using VelvaLia;
using Xunit;

namespace Echo.Tests
{
	// Issue 11: cameras, sound, device performance and scene effects (the HUD is in the HUD tests).
	public class SceneTests
	{
		static Vector3 FollowPoint(CarChaseCamera chase)
		{
			Vector3 target = chase.pTarget.transform.position;
			return new Vector3(target.x * 0.75f + chase.m_offset.x, target.y + chase.m_offset.y, target.z + chase.m_offset.z);
		}

		static float Shake(CarChaseCamera chase)
		{
			return Vector3.Distance(chase.transform.position, FollowPoint(chase));
		}

		// The chase camera of the screen's orientation follows the player's car, and the other one
		// takes over when the screen turns.
		[Fact]
		public void ChaseCameraFollowsThePlayerInEachOrientation()
		{
			EchoServiceLocator esl = Harness.Boot();
			EngineHost.Run(1f);
			GameObject landscape = esl.CameraMgr.GetCurrentChaseCamera();
			CarChaseCamera chase = landscape.GetComponent<CarChaseCamera>();
			Assert.True(landscape.activeInHierarchy);
			Assert.Same(esl.PlayerCar.gameObject, chase.pTarget);
			Assert.Equal(0f, Shake(chase), 3);
			Assert.Equal(Quaternion.Euler(chase.m_rotation), landscape.transform.rotation);
			Vector3 ahead = esl.CameraMgr.GetNormalizedScreenPosition(esl.PlayerCar.gameObject);
			Assert.InRange(ahead.x, 0.4f, 0.6f);
			Assert.InRange(ahead.y, 0f, 0.5f);

			EngineHost.SetScreen(720, 1280);
			EngineHost.Step();
			GameObject portrait = esl.CameraMgr.GetCurrentChaseCamera();
			Assert.NotSame(landscape, portrait);
			Assert.True(portrait.activeInHierarchy && !landscape.activeInHierarchy);
			EngineHost.Run(1f);
			Assert.Equal(0f, Shake(portrait.GetComponent<CarChaseCamera>()), 3);
		}

		// "kShakeCamera" shakes the active camera hardest at first, fading out, then the camera
		// settles back on the car (the shake used to grow from nothing to its peak on the last
		// frame); the player's death shakes it too.
		[Fact]
		public void CameraShakesFadingOutOnSignalAndOnDeath()
		{
			EchoServiceLocator esl = Harness.Boot();
			CarChaseCamera chase = esl.CameraMgr.GetCurrentChaseCamera().GetComponent<CarChaseCamera>();
			EchoSignalManager.Instance.EmitSignal<string>("kShakeCamera", "1,0.5,0.05");
			List<float> shake = new List<float>();
			for (int i = 0; i < 60; i++)
			{
				EngineHost.Step();
				shake.Add(Shake(chase));
			}
			Assert.True(shake[0] > 0.05f, "the shake starts at once");
			Assert.True(shake.Take(10).Max() > 2f * shake.Skip(50).Max(), "and fades out");
			EngineHost.Run(0.2f);
			Assert.Equal(0f, Shake(chase), 3);

			esl.PlayerCar.GetComponent<HealthComp>().TakeDamage(10000f, esl.PlayerCar.transform.position, null, "Fodder");
			EngineHost.Step();
			Assert.True(Shake(chase) > 0.05f, "death shakes the camera");
		}

		// Named clips play for their length (also through the framework's "PlayAudioClip"); a
		// looping clip plays once until its stop time; the music loops; the menu snapshot is there;
		// every clip that a run asks for exists.
		[Fact]
		public void SoundManagerPlaysTheNamedClips()
		{
			List<string> warnings = new List<string>();
			Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("SoundManager: no")) warnings.Add(text); };
			Application.logMessageReceived += log;
			try
			{
				EchoServiceLocator esl = Harness.Boot();
				esl.FTUEManager.CompleteGameFTUE();
				SoundManager sound = esl.SoundManager;

				TaldevanSignalManager.Instance.EmitSignal<string>(TaldevanSignalManager.kPlayAudioClip, "Level Up");
				Assert.NotNull(Harness.Playing(esl, "Level Up"));
				EngineHost.Run(1.6f);
				Assert.Null(Harness.Playing(esl, "Level Up"));

				sound.PlayClip("Results XP bar");
				sound.PlayClip("Results XP bar");
				Assert.Single(sound.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "Results XP bar");
				sound.SetStopTimeForLoopingClip("Results XP bar", 0.5f);
				EngineHost.Run(0.3f);
				Assert.NotNull(Harness.Playing(esl, "Results XP bar"));
				EngineHost.Run(0.3f);
				Assert.Null(Harness.Playing(esl, "Results XP bar"));

				sound.PlayClip("Coin", 128, 0.5f, false, true, true, true);
				Assert.Equal(0.5f * sound.SFXVolume, Harness.Playing(esl, "Coin").volume);
				sound.StartBackgroundMusic("UI Music");
				AudioSource music = Harness.Playing(esl, "UI Music");
				Assert.True(music.loop);
				sound.MenuSnapshot.TransitionTo(1f);
				Assert.Same(sound.MenuSnapshot, sound.MenuSnapshot.audioMixer.activeSnapshot);

				EngineHost.Run(30f);
				Assert.Empty(warnings);
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}

		// The device's level, from its memory, sets the fog (so the road built ahead) and hides detail
		// that a weaker device doesn't show.
		[Fact]
		public void DevicePerformanceSetsFogAndDetail()
		{
			EchoServiceLocator esl = Harness.Boot();
			Assert.Equal(EchoPerformanceManager.DevicePerformanceLevel.High, esl.PerformanceManager.CurrentDPL);
			Assert.Equal(1000f, RenderSettings.fogEndDistance);
			GameObjectDPLController detail = Object.FindObjectOfType<GameObjectDPLController>();
			Assert.True(detail.gameObject.activeSelf);

			// A phone with 512 MB: level Low.
			EngineHost.SystemMemorySize = 512;
			EchoPerformanceManager small = Object.Instantiate(World.PerformanceManagerPrefab()).GetComponent<EchoPerformanceManager>();
			Assert.Equal(EchoPerformanceManager.DevicePerformanceLevel.Low, small.CurrentDPL);
			Kit.Set(esl, "m_performanceManager", small);
			EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
			Assert.Equal(400f, RenderSettings.fogEndDistance);
			detail.UpdateActiveState();
			Assert.False(detail.gameObject.activeSelf);
		}

		// The level's effects: the world bends to and fro (not while paused), the level tint and
		// the water's displacement keyword and light direction are set; a fog changer swings the fog.
		[Fact]
		public void SceneEffectsSetTheirShaderValues()
		{
			EchoServiceLocator esl = Harness.Boot();
			BenderRTController bender = Object.FindObjectOfType<BenderRTController>();
			EngineHost.Run(2f);
			float bend = Shader.GetGlobalFloat("_V_CW_Bend_Y");
			Assert.NotEqual(0f, bend);
			Assert.Equal(bend, CurvedWorld_Controller.get._V_CW_Bend_Y);
			Assert.InRange(Shader.GetGlobalFloat("_V_CW_Bend_X"), -bender.MaxHill - bender.MovingHillDelta, bender.MaxHill + bender.MovingHillDelta);
			bender.Pause = true;
			EngineHost.Run(0.5f);
			Assert.Equal(bend, Shader.GetGlobalFloat("_V_CW_Bend_Y"));

			Assert.Equal(Object.FindObjectOfType<LevelTintControl>().LevelTintColor, Shader.GetGlobalColor("GlobalLevelTint"));
			Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON") && !Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
			SpecularLighting water = Object.FindObjectOfType<SpecularLighting>();
			Assert.Equal((Vector4)water.specularLight.forward, water.GetComponent<WaterBase>().sharedMaterial.GetVector("_WorldLightDir"));
			water.GetComponent<GerstnerDisplace>().enabled = false;
			Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF") && !Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));

			// A fog changer thickens the fog every other 3 s and thins it between.
			new GameObject("FogChanger", typeof(ChangeFog));
			EngineHost.Run(3.1f);
			Assert.Equal((100f, 400f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
			EngineHost.Run(3f);
			Assert.Equal((300f, 1000f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
		}
	}
}
