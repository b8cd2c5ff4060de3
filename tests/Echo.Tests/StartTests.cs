using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	public class StartTests
	{
		// Boot and one run: every service is there, a run starts, and once the first-run tutorial is
		// done the road and the traffic are built ahead of the player as it drives.
		[Fact]
		public void BootsAndPlaysARun()
		{
			EchoServiceLocator esl = Harness.Boot();
			object[] services = { esl.GameInfo, esl.LocMgr, esl.InputManager, esl.PoolableManager, esl.AdManager, esl.StatsManager,
				esl.InventoryManager, esl.SoundManager, esl.AuthenticationManager, esl.SocialManager, esl.PerformanceManager,
				esl.ResourceManager, esl.EconomyManager, esl.NotificationManager, esl.MissionManager, esl.AiSpawner, esl.FodderSpawner,
				esl.LaneBuilder, esl.CameraMgr, esl.GlobalPrefabMap, esl.GlobalPrefabFactory, esl.PrefabMap, esl.PrefabFactory, esl.FTUEManager, esl.PlayerCar };
			Assert.DoesNotContain(null, services);

			esl.FTUEManager.CompleteGameFTUE();
			EngineHost.Run(10f);
			float playerZ = esl.PlayerCar.transform.position.z;
			Assert.True(playerZ > 50f, "the player drives forward");
			List<GameObject> blocks = esl.LaneBuilder.Blocks;
			Assert.True(blocks[blocks.Count - 1].transform.position.z > playerZ + 100f, "road ahead of the player");
			Assert.Contains(esl.FodderSpawner.FodderCars, car => car.transform.position.z > playerZ);
		}

		// A second locator destroys itself; the first reports a change of orientation once.
		[Fact]
		public void SecondLocatorLeavesAndOrientationIsReported()
		{
			EchoServiceLocator esl = Harness.Boot();
			GameObject second = new GameObject("EchoServiceLocator", typeof(EchoServiceLocator));
			EngineHost.Step();
			EngineHost.Step();
			Assert.True(second == null);
			Assert.Same(esl, EchoServiceLocator.singleton);

			List<EchoServiceLocator.OrientationEnum> seen = new List<EchoServiceLocator.OrientationEnum>();
			EchoSignalManager.Instance.SubscribeToSignal<EchoServiceLocator.OrientationEnum>("OrientationChanged", seen.Add);
			EngineHost.SetScreen(720, 1280);
			EngineHost.Step();
			EngineHost.Step();
			Assert.Equal(new[] { EchoServiceLocator.OrientationEnum.kPortrait }, seen);
		}
	}
}
