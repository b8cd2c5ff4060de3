using System.Collections.Generic;
using System.Linq;
using Echo.Start;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	// Issue 9: the endless road, the traffic and the pickups.
	public class RoadTests
	{
		static float PlayerZ(EchoServiceLocator esl) { return esl.PlayerCar.transform.position.z; }

		// Long runs are played in god mode (a debug menu option), so that the enemies don't end them.
		static EchoServiceLocator Immortal(EchoServiceLocator esl)
		{
			esl.PlayerCar.GetComponent<HealthComp>().GodMode = true;
			return esl;
		}

		// The road is laid ahead of the player, and the rear trigger cleans up the tiles that fall
		// behind it and builds the next, for as long as the run.
		[Fact]
		public void RoadIsBuiltAheadAndCleanedUpBehindForTheWholeRun()
		{
			EchoServiceLocator esl = Immortal(Harness.Boot());
			GameObject firstTile = esl.LaneBuilder.Blocks[0];
			EngineHost.Run(30f);

			float playerZ = PlayerZ(esl);
			List<GameObject> blocks = esl.LaneBuilder.Blocks;
			Assert.True(playerZ > 1000f, "the player drives on");
			Assert.True(firstTile == null, "the first tile was cleaned up");
			Assert.True(blocks[0].transform.position.z > playerZ - 30f - World.TileLength, "no tile lies wholly behind the rear trigger");
			Assert.True(blocks[blocks.Count - 1].transform.position.z > playerZ + 400f, "the road reaches far ahead");
			Assert.True(blocks.Count <= 8, "tiles behind are removed as new ones are built");
		}

		// Meter signs stand in mirrored pairs every 1000 m from the start of the run, once the game
		// intro was seen.
		[Fact]
		public void MeterSignsMarkEachThousandMetres()
		{
			EchoServiceLocator esl = Immortal(Harness.BootPastTutorial());
			HashSet<string> marks = new HashSet<string>();
			for (int i = 0; i < 40 * 60; i++)
			{
				EngineHost.Step();
				MeterMarker[] signs = esl.LaneBuilder.GetComponentsInChildren<MeterMarker>();
				Assert.Equal(0, signs.Length % 2);
				Assert.All(signs, s => Assert.Contains(Mathf.Abs(s.transform.position.x), new[] { 8f, 10f }));
				foreach (MeterMarker sign in signs)
					marks.Add(sign.m_textMesh.text);
			}
			Assert.Equal(new[] { "1\n0\n0\n0", "2\n0\n0\n0" }, marks.OrderBy(m => m).Take(2));
		}

		// Fodder cars fill the road ahead; those that fall behind or are destroyed go back to the
		// pool and leave the spawner's list; ramps carry a coin.
		[Fact]
		public void TrafficFillsTheRoadAheadAndIsRemovedBehind()
		{
			EchoServiceLocator esl = Immortal(Harness.BootPastTutorial());
			EndlessFodderSpawner spawner = esl.FodderSpawner;
			bool sawRamp = false;
			for (int i = 0; i < 30 * 60; i++)
			{
				EngineHost.Step();
				sawRamp |= spawner.FodderCars.Exists(c => c.GetComponentInChildren<CoinPickupComp>() != null);
			}

			float playerZ = PlayerZ(esl);
			Assert.True(sawRamp, "a ramp with a coin came");
			Assert.True(spawner.FodderCars.Count >= 10, "the road ahead is full");
			Assert.True(spawner.NumFodderCarsSpawned > spawner.FodderCars.Count + 20, "cars passed are removed");
			Assert.All(spawner.FodderCars, c => Assert.True(c.gameObject.activeInHierarchy && c.transform.position.z > playerZ - 40f));
			Assert.Contains(spawner.FodderCars, c => c.transform.position.z > playerZ + 250f);

			CarScript victim = spawner.FodderCars.Last(c => c.GetComponentInChildren<CoinPickupComp>() == null);
			victim.GetComponent<HealthComp>().TakeDamage(1000f, victim.transform.position, esl.PlayerCar.gameObject, "Player");
			for (int i = 0; i < 5 * 60 && victim.gameObject.activeSelf; i++)
				EngineHost.Step();
			Assert.False(victim.gameObject.activeSelf);
			Assert.DoesNotContain(victim, spawner.FodderCars);
		}

		// From level 3, once waves have come, barricades go up in the least used lane; those behind
		// the player are removed and reported.
		[Fact]
		public void StaticHazardsComeByLevelAndAreRemoved()
		{
			EchoServiceLocator esl = Immortal(Harness.BootPastTutorial());
			esl.AiSpawner.m_SpawnAi = false;
			Kit.Set(esl.AiSpawner, "m_totalWavesSpawned", 10);
			EngineHost.Run(10f);
			Assert.Empty(esl.FodderSpawner.StaticHazards);

			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, "3");
			// Barricades come from a pool: each placement is told by its place on the road.
			List<float> placed = new List<float>();
			Animator first = null;
			for (int i = 0; i < 20 * 60; i++)
			{
				EngineHost.Step();
				foreach (GameObject h in esl.FodderSpawner.StaticHazards)
				{
					if (!placed.Contains(h.transform.position.z)) placed.Add(h.transform.position.z);
					first = first ?? h.GetComponent<Animator>();
				}
			}
			Assert.True(placed.Count >= 3, "barricades were placed");
			Assert.Equal("BaracadeUp", first.TriggersSet[0]);
			Assert.True(placed[0] < PlayerZ(esl) - 40f);
			Assert.All(esl.FodderSpawner.StaticHazards, h => Assert.True(h.activeSelf && h.transform.position.z > PlayerZ(esl) - 40f));
		}

		static List<GameObject> Pickups()
		{
			return Object.FindObjectsOfType<AmmoPickupComp>().Select(p => p.gameObject)
				.Concat(Object.FindObjectsOfType<HealthPickupComp>().Select(p => p.gameObject)).ToList();
		}

		// Pickups drop ahead of the player (at level 1 no lob or lightning ammo, by the drop curves),
		// stop when the player dies and start again on "Revive".
		[Fact]
		public void PickupsDropAheadStopOnDeathAndResumeOnRevive()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			EngineHost.Step();
			EngineHost.Step();
			List<GameObject> drops = Pickups();
			Assert.Single(drops);
			Assert.InRange(drops[0].transform.position.z - PlayerZ(esl), 25f, 100f * MathHelper.FeetToMeters);
			HashSet<GameObject> seen = new HashSet<GameObject>(drops);
			System.Action<float> run = seconds => { for (int i = 0; i < seconds * 60; i++) { EngineHost.Step(); seen.UnionWith(Pickups()); } };
			run(10f);
			Assert.True(seen.Count >= 2, "drops go on");
			Assert.DoesNotContain(seen, p => p.name.StartsWith("Lob") || p.name.StartsWith("Lightning"));

			// A drop due next frame does not come once the player dies.
			((PrefabMap)esl.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>().OnEnableWeaponSpawn();
			esl.PlayerCar.GetComponent<HealthComp>().TakeDamage(10000f, esl.PlayerCar.transform.position, null, "Fodder");
			int count = seen.Count;
			run(1.5f);
			Assert.Equal(count, seen.Count);

			EchoSignalManager.Instance.EmitSignal("Revive");
			run(2f / 60f);
			Assert.Equal(count + 1, seen.Count);
		}

		// Driving through a pickup: ammo arms the weapon, a coin pays, health heals; each plays its sound and
		// leaves the road.
		[Fact]
		public void PickupsAreCollectedByThePlayer()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			GameObject player = esl.PlayerCar.gameObject;
			HealthComp health = player.GetComponent<HealthComp>();
			health.Health = health.FullHealth / 2f;
			FireManager lob = player.GetComponentsInChildren<FireManager>(true).First(m => m.m_powerupCategory == "lobWeapon");
			int coins = 0;
			EchoSignalManager.Instance.SubscribeToSignal<int>("kPlayerCollectedCoin", n => coins += n);

			GameObject ammo = esl.PrefabFactory.GetSpecific("Weapon Pickups", "LobAmmo", player.transform.position + Vector3.forward * 2f);
			GameObject coin = esl.PrefabFactory.GetSpecific("Pickups", "Coin", player.transform.position + Vector3.forward * 2f);
			GameObject heal = esl.PrefabFactory.GetSpecific("Weapon Pickups", "HealthPickup", player.transform.position + Vector3.forward * 2f);
			EngineHost.Step();
			EngineHost.Step();

			Assert.True(lob.enabled && lob.Ammo == 5, "the lob weapon is armed");
			Assert.Equal(1, coins);
			Assert.True(ammo == null && coin == null && !heal.activeSelf, "collected pickups leave the road");
			Assert.True(health.Health > health.FullHealth / 2f, "the health pickup heals");
			Assert.True(Harness.Playing(esl, "Weapon Pickup") != null && Harness.Playing(esl, "Coin") != null && Harness.Playing(esl, "Health Charge") != null);
		}

		// Drops keep out of the lane of a barricade near them.
		[Fact]
		public void PickupsAvoidTheHazardLane()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			WeaponPickupSpawner pickups = ((PrefabMap)esl.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
			GameObject barricade = esl.PrefabFactory.GetSpecific("Static Hazards", "Barricade", Vector3.zero);
			esl.FodderSpawner.StaticHazards.Add(barricade);
			HashSet<int> lanes = new HashSet<int>();
			for (int i = 0; i < 40; i++)
			{
				barricade.transform.position = new Vector3(MathHelper.calcuateXFromLane(1), 0.25f, PlayerZ(esl) + 40f);
				List<GameObject> before = Pickups();
				pickups.OnEnableWeaponSpawn();
				EngineHost.Step();
				EngineHost.Step();
				foreach (GameObject drop in Pickups().Except(before))
					lanes.Add(MathHelper.calculateLane(drop.transform.position.x));
			}
			Assert.Equal(new[] { 0, 2, 3, 4 }, lanes.OrderBy(l => l));
		}

		// While the spawner's trigger is on a divided road, drops keep out of the blocked centre lane.
		[Fact]
		public void PickupsKeepOutOfABlockedCentreLane()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			esl.AiSpawner.m_SpawnAi = false;
			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, "20");
			WeaponPickupSpawner pickups = ((PrefabMap)esl.PrefabMap).GetComponentInChildren<WeaponPickupSpawner>();
			List<int> lanes = new List<int>();
			for (int i = 0; i < 90 * 60 && lanes.Count < 30; i++)
			{
				bool blocked = (bool)Kit.Get(pickups, "m_centerLaneBlocked");
				if (blocked)
					pickups.OnEnableWeaponSpawn();
				List<GameObject> before = Pickups();
				EngineHost.Step();
				if (blocked && (bool)Kit.Get(pickups, "m_centerLaneBlocked"))
					lanes.AddRange(Pickups().Except(before).Select(p => MathHelper.calculateLane(p.transform.position.x)));
			}
			Assert.Equal(30, lanes.Count);
			Assert.DoesNotContain(2, lanes);
		}

		static List<RoadTileScript> BuildMany(EchoServiceLocator esl, int level, bool day, int count)
		{
			Random.InitState(1234);
			esl.GameInfo.AddInventoryItemToCategory(StatsManager.kStatsCategory, StatsManager.kExpLevel, level.ToString());
			esl.IsDayLevel = day;
			RoadBuilder road = esl.LaneBuilder;
			int before = road.Blocks.Count;
			Kit.Set(road, "m_BuildOutDistance", count * World.TileLength);
			road.BuildNextBlock();
			return road.Blocks.Skip(before).Select(b => b.GetComponent<RoadTileScript>()).ToList();
		}

		static bool Is(RoadTileScript t, RoadTileScript.TileType type, RoadTileScript.TileStage stage)
		{
			return t.MyTileType == type && t.MyTileStage == stage;
		}

		// Below level 2 only city tiles come; higher up each sequence runs through its stages, the
		// builder keeps its tunnel tiles apart, and the divided road comes from level 18.
		[Fact]
		public void RoadSequencesFollowTheirStagesAndLevelGates()
		{
			EchoServiceLocator esl = Harness.Boot();
			Assert.All(BuildMany(esl, 1, true, 100), t => Assert.Equal(RoadTileScript.TileType.City, t.MyTileType));

			List<RoadTileScript> tiles = BuildMany(esl, 22, true, 600);
			for (int i = 0; i + 1 < tiles.Count; i++)
			{
				RoadTileScript t = tiles[i], next = tiles[i + 1];
				if (t.MyTileType == RoadTileScript.TileType.Bridge && t.MyTileStage != RoadTileScript.TileStage.End)
					Assert.True(Is(next, RoadTileScript.TileType.Bridge, t.MyTileStage + 1));
				if (Is(t, RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Start) || Is(t, RoadTileScript.TileType.Hills, RoadTileScript.TileStage.Start))
					Assert.True(Is(next, t.MyTileType, RoadTileScript.TileStage.Mid));
				if (t.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked && t.MyTileType == RoadTileScript.TileType.City)
					Assert.Equal(RoadTileScript.TileType.City, next.MyTileType);
			}
			Assert.Contains(tiles, t => t.MyTileType == RoadTileScript.TileType.City && t.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked);
			Assert.Contains(tiles, t => Is(t, RoadTileScript.TileType.Forest, RoadTileScript.TileStage.Start));
			RoadBuilder road = esl.LaneBuilder;
			Assert.Equal(road.Blocks.Where(b => b.GetComponent<RoadTileScript>().MyTileType == RoadTileScript.TileType.Tunnel), road.TunnelBlocks);
			Assert.True(road.AnySplitBlocksInBuildOut());
		}

		// Every forest stretch runs at least five middle tiles: the forest run counter starts again
		// when a stretch ends (it used to count on over the whole run, so later stretches ended
		// at once).
		[Fact]
		public void EveryForestStretchRunsItsCourse()
		{
			EchoServiceLocator esl = Harness.Boot();
			List<RoadTileScript> tiles = BuildMany(esl, 5, true, 600);
			List<int> stretches = new List<int>();
			for (int i = 0; i < tiles.Count; i++)
			{
				if (!Is(tiles[i], RoadTileScript.TileType.Forest, RoadTileScript.TileStage.Start))
					continue;
				int mids = 0;
				while (i + 1 < tiles.Count && Is(tiles[i + 1], RoadTileScript.TileType.Forest, RoadTileScript.TileStage.Mid)) { mids++; i++; }
				if (i + 1 < tiles.Count)
					stretches.Add(mids);
			}
			Assert.True(stretches.Count >= 2, "several forest stretches");
			Assert.All(stretches, mids => Assert.True(mids >= 5, "stretch of " + mids));
		}

		// At level 14 a tunnel may turn to hills and no longer runs on (the gates were < 14 and > 14,
		// so level 14 fitted neither).
		[Fact]
		public void AtLevel14TunnelsTurnToHills()
		{
			EchoServiceLocator esl = Harness.Boot();
			List<RoadTileScript> tiles = BuildMany(esl, 14, false, 600);
			List<RoadTileScript> afterOpenTunnelMid = new List<RoadTileScript>();
			for (int i = 0; i + 1 < tiles.Count; i++)
				if (Is(tiles[i], RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Mid) && tiles[i].MyLaneRestriction == RoadTileScript.LaneRestriction.None)
					afterOpenTunnelMid.Add(tiles[i + 1]);
			Assert.Contains(afterOpenTunnelMid, t => Is(t, RoadTileScript.TileType.Hills, RoadTileScript.TileStage.Start));
			Assert.DoesNotContain(afterOpenTunnelMid, t => Is(t, RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Mid));
		}
	}
}
