using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Threading.Tasks;
using Echo.Start;
using SplineKitPro;
using UnityEngine;
using Xunit;
using AiType = Echo.AiChaserSpawnerScript.AiType;
using WaveDef = Echo.AiChaserSpawnerScript.WaveDef;

namespace Echo.Tests
{
	// Issue 10: waves, lane navigation, bosses, the copter and the droppers.
	public class EnemyTests
	{
		static void Kill(GameObject ai)
		{
			ai.GetComponent<HealthComp>().TakeDamage(10000f, ai.transform.position, EchoServiceLocator.singleton.PlayerCar.gameObject, "homingWeapon");
		}

		// A wave of chasers comes from behind, armoured by the waves so far, takes its slots ahead
		// of the player and is its target; when it is gone the next wave comes.
		[Fact]
		public void WavesSpawnBehindTakeTheirSlotsAndFollowOneAnother()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			AiChaserSpawnerScript spawner = esl.AiSpawner;
			spawner.m_SpawnOverride = AiType.Chaser;
			esl.PlayerCar.transform.Find("HomingFire").GetComponent<FireManager>().enabled = false;
			EngineHost.Run(3f);
			while (spawner.AiCars.Count == 0)
				EngineHost.Step();
			Assert.Equal(1, spawner.NumAiWavesSpawned);
			GameObject first = spawner.AiCars[0];
			Assert.True(first.transform.position.z < esl.PlayerCar.transform.position.z, "spawned behind the player");
			Assert.Equal(1, first.GetComponent<CarScript>().GetArmorLevel());
			EngineHost.Run(8f);
			Assert.InRange(spawner.AiCars.Count, 1, 3);
			Assert.Contains(esl.PlayerCar.Target, spawner.AiCars);
			Assert.InRange(spawner.AiCars.Max(ai => ai.GetComponent<AiChaseBehavior>().CurrentSeparationDistance), 20f, 60f);

			foreach (GameObject ai in spawner.AiCars.ToArray())
				Kill(ai);
			EngineHost.Step();
			Assert.NotNull(GameObject.Find("Explosion(Clone)"));
			int waves = spawner.NumAiWavesSpawned;
			EngineHost.Run(2f);
			Assert.True(GameObject.Find("Explosion(Clone)") == null, "explosions self-destruct");
			Assert.True(spawner.NumAiWavesSpawned > waves, "the next wave came");
			Assert.NotEmpty(spawner.AiCars);
			Assert.InRange(spawner.AiCars.Max(ai => ai.GetComponent<CarScript>().GetArmorLevel()), 2, spawner.NumAiWavesSpawned);
		}

		// A behemoth wave hot-swaps a fodder car ahead: the behemoth takes its place and the car goes.
		[Fact]
		public void BehemothTakesTheLastFodderCarsPlace()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			AiChaserSpawnerScript spawner = esl.AiSpawner;
			spawner.m_SpawnOverride = AiType.Behemoth;
			Vector3 place = Vector3.zero;
			for (int i = 0; i < 20 * 60 && spawner.AiCars.Count == 0; i++)
			{
				GameObject fodder = esl.FodderSpawner.GetLastFodderCar();
				place = fodder != null ? fodder.transform.position : place;
				EngineHost.Step();
			}
			GameObject behemoth = spawner.AiCars[0];
			Assert.StartsWith("Behemoth", behemoth.name);
			Assert.True(place.z > esl.PlayerCar.transform.position.z, "ahead of the player");
			Assert.Equal(place.x, behemoth.transform.position.x, 1);
			Assert.DoesNotContain(esl.FodderSpawner.FodderCars, c => Vector3.Distance(c.transform.position, behemoth.transform.position) < 2f);
		}

		// A run that outlasts the wave sets it searched stays on the last set (it fell back to 0).
		[Fact]
		public void LongRunStaysOnTheLastWaveSet()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			Kit.Set(esl.AiSpawner, "m_timeSinceStart", 1000f);
			EngineHost.Step();
			Assert.Equal(esl.AiSpawner.m_waveSets.Count - 1, esl.AiSpawner.m_CurrentWaveRampIndex);
		}

		// A set of copters only, refused by a tunnel and then by the copter just spawned, still
		// spawns a copter (the rerolls never ended); a reroll after it takes its pick's car count.
		[Fact]
		public void WaveRerollsEndWhenTheSetHasNothingElseAndCountTheirPick()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			AiChaserSpawnerScript spawner = esl.AiSpawner;
			AiChaserSpawnerScript.WaveSet set = new AiChaserSpawnerScript.WaveSet { m_time = 1000f };
			set.m_waveDefs.Add(new WaveDef { m_type = AiType.Copter, m_min = 1, m_max = 1 });
			spawner.m_waveSets = new List<AiChaserSpawnerScript.WaveSet> { set };
			Kit.Set(Kit.Set(spawner, "m_nextWaveSet", set), "m_nextWaveDef", set.m_waveDefs[0]);
			GameObject tunnel = new GameObject("Tunnel");
			esl.LaneBuilder.TunnelBlocks.Add(tunnel);
			for (int wave = 1; wave <= 2; wave++)
			{
				Task task = Task.Run(() => { while (spawner.NumAiWavesSpawned < wave) EngineHost.Step(); });
				Assert.True(task.Wait(5000), "wave " + wave + " froze");
				Assert.Equal(AiType.Copter, spawner.CurrentSpawnType);
				UnityEngine.Object.Destroy(spawner.AiCars[0]);
			}
			Task pick = Task.Run(() => typeof(AiChaserSpawnerScript).GetMethod("PickAnotherWaveOutOfCurrentSet", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(spawner, null));
			Assert.True(pick.Wait(5000), "the pick froze");
			esl.LaneBuilder.TunnelBlocks.Remove(tunnel);
			set.m_waveDefs.Add(new WaveDef { m_type = AiType.Chaser, m_min = 3, m_max = 3 });
			while (spawner.NumAiWavesSpawned < 3)
				EngineHost.Step();
			Assert.Equal(AiType.Chaser, spawner.CurrentSpawnType);
			Assert.Equal(3, Kit.Get(spawner, "m_numSmartAiToSpawn"));
		}

		// The spawner's custom group (SpawnCustomGroup: private, and nothing in the game calls it or
		// fills its list) spawns its first formation, whose cars wake one by one; cars that die
		// meanwhile are skipped (the wake-up threw), and the car after them still wakes (it was
		// skipped too).
		[Fact]
		public void CustomGroupSpawnsAFormationThatWakesItsCarsAndSurvivesLosingThem()
		{
			EchoServiceLocator esl = Harness.Boot();
			List<string> errors = Harness.Errors();
			((List<AiFormationGroup>)Kit.Get(esl.AiSpawner, "m_formationGroups")).Add(Vehicles.FormationGroupPrefab((PrefabMap)esl.PrefabMap));
			typeof(AiChaserSpawnerScript).GetMethod("SpawnCustomGroup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(esl.AiSpawner, null);
			AiFormationGroup group = UnityEngine.Object.FindObjectOfType<AiFormationGroup>();
			EngineHost.Step();
			Transform cars = group.transform;
			Assert.Equal(3, cars.childCount);
			Assert.Equal(esl.PlayerCar.Speed * 1.25f, cars.GetChild(0).GetComponent<CarScript>().Speed, 1);
			CarScript last = cars.GetChild(2).GetComponent<CarScript>();
			UnityEngine.Object.Destroy(cars.GetChild(0).gameObject);
			UnityEngine.Object.Destroy(cars.GetChild(1).gameObject);
			for (int f = 0; f < 90 && last.Speed != esl.PlayerCar.Speed * 1.25f; f++)
				EngineHost.Step();
			Assert.Equal(esl.PlayerCar.Speed * 1.25f, last.Speed);
			EngineHost.Run(2f);
			Assert.Empty(errors);
			UnityEngine.Object.Destroy(cars.GetChild(0).gameObject);
			EngineHost.Step();
			EngineHost.Step();
			Assert.True(group == null, "the group goes with its last car");
		}

		// The nav brain moves a car out of a lane that traffic blocks; lightning stuns it (no fire)
		// until the stun ends, or blows it up with a shockwave at the top level.
		[Fact]
		public void NavBrainAvoidsTrafficAndLightningStunsOrBlowsUp()
		{
			EchoServiceLocator esl = Harness.Boot();
			Vector3 player = esl.PlayerCar.transform.position;
			GameObject ai = esl.PrefabFactory.GetSpecific("AI Chasers", "Chaser", player + new Vector3(0f, 0f, 30f));
			ai.GetComponent<AiChaseBehavior>().enabled = false;
			GameObject fodder = esl.PrefabFactory.GetRandom("Fodder Cars", player + new Vector3(0f, 0f, 60f));
			esl.FodderSpawner.FodderCars.Add(fodder.GetComponent<CarScript>());
			EngineHost.Run(1.5f);
			Assert.NotEqual(2, ai.GetComponent<AiNavBrain>().CurrentLane);

			AiNavBrain brain = ai.GetComponent<AiNavBrain>();
			FireManager guns = ai.GetComponentInChildren<FireManager>();
			brain.HitByLightning(null, null, 0.5f, false);
			Assert.False(guns.enabled);
			EngineHost.Run(0.6f);
			Assert.True(guns.enabled);
			// A car disabled while stunned comes back armed and unstunned.
			brain.HitByLightning(null, null, 0.2f, true);
			ai.SetActive(false);
			ai.SetActive(true);
			EngineHost.Run(0.3f);
			Assert.True(guns.enabled);
			Assert.False(ai.GetComponent<CarScript>().Tumbling);

			brain.HitByLightning(null, null, 0.2f, true);
			EngineHost.Run(0.3f);
			Assert.True(ai.GetComponent<CarScript>().Tumbling);
			Assert.NotNull(GameObject.Find("StunShockwave(Clone)"));
		}

		// The boss spawner keeps a boss ahead of the player in one of the five lanes, the first one
		// too (it came at once in lane -1 off the road) and lane 4 as well (never drawn before).
		[Fact]
		public void BossSpawnerKeepsABossAheadInTheFiveLanes()
		{
			EchoServiceLocator esl = Harness.Boot();
			UnityEngine.Random.InitState(7);
			BossSpawner spawner = new GameObject("BossSpawner").AddComponent<BossSpawner>();
			Kit.Set(spawner, "m_bossName", "BossCream");
			HashSet<int> lanes = new HashSet<int>();
			for (int i = 0; i < 20; i++)
			{
				GameObject boss = null;
				for (int f = 0; f < 60 && boss == null; f++)
				{
					EngineHost.Step(0.05f);
					boss = (GameObject)Kit.Get(spawner, "m_smartAi");
				}
				Assert.NotNull(boss);
				lanes.Add(Mathf.RoundToInt(boss.transform.position.x / MathHelper.FeetToMeters / 10f) + 2);
				// Its lane is held for 2 s, then the next boss draws a new one.
				EngineHost.Run(2.1f, 0.05f);
				Assert.True(boss.transform.position.z > esl.PlayerCar.transform.position.z);
				Assert.Same(boss, esl.PlayerCar.Target);
				UnityEngine.Object.Destroy(boss);
			}
			Assert.Subset(new HashSet<int> { 0, 1, 2, 3, 4 }, lanes);
			Assert.Contains(4, lanes);
		}

		// The ghost boss turns round on its turn-in spline and then drives backwards firing its
		// turret; the cream boss spawned as a wave is marked so and announced.
		[Fact]
		public void GhostBossSwingsRoundToFireItsTurretAndCreamBossComesAsAWave()
		{
			EchoServiceLocator esl = Harness.Boot();
			GameObject ghost = esl.PrefabFactory.GetSpecific("Bosses", "BossGhost", esl.PlayerCar.transform.position + new Vector3(0f, 0f, 40f));
			Kit.Set(ghost.GetComponent<BossGhostBrain>(), "m_turnInInterval", 0.5f);
			ghost.GetComponent<CarScript>().Speed = esl.PlayerCar.Speed;
			List<float> gunSpeeds = new List<float>();
			for (int f = 0; f < 4 * 60; f++)
			{
				EngineHost.Step();
				gunSpeeds.Add(ghost.GetComponent<Animator>().GetFloat("Speed"));
			}
			Assert.Contains("StartTurretFire", ghost.GetComponent<Animator>().TriggersSet);
			// Its gun's clip ping-pongs: played backwards at its end, forwards again at its start.
			Assert.Contains(-1f, gunSpeeds);
			Assert.True(gunSpeeds.IndexOf(-1f) < gunSpeeds.LastIndexOf(1f));
			Assert.True(ghost.transform.Find("Undercarriage/Turret/TurretGun").GetComponent<FireManager>().enabled);
			Assert.Equal(180f, ghost.GetComponent<CarVisualDynScript>().BodyHeading);
			Assert.Same(ghost, esl.Target);
			// Then (its turn-out time cut short) it swings back out on its turn-out spline and drops mines.
			Kit.Set(ghost.GetComponent<BossGhostBrain>(), "m_turnOutTimer", 0.1f);
			FireManager mines = ghost.transform.Find("Mines").GetComponent<FireManager>();
			for (int f = 0; f < 2 * 60 && !mines.enabled; f++)
				EngineHost.Step();
			Assert.True(mines.enabled);
			Assert.Equal(0f, ghost.GetComponent<CarVisualDynScript>().BodyHeading);

			Harness.BootPastTutorial();
			esl = EchoServiceLocator.singleton;
			int titles = 0;
			EchoSignalManager.Instance.SubscribeToSignal("kDisplayBossBeginTitle", () => titles++);
			esl.AiSpawner.m_SpawnOverride = AiType.BossCream;
			EngineHost.Run(3.5f);
			GameObject cream = esl.AiSpawner.AiCars[0];
			Assert.True(cream.GetComponent<BossCreamAiBrain>().IsWave);
			Assert.True(titles > 0);
		}

		static FireManager Gun(GameObject copter, string name) { return copter.transform.Find(name).GetComponent<FireManager>(); }

		// The copter rides its spline from the player's place, fires at the player on its commands
		// and is gone, reported, at the spline's end.
		[Fact]
		public void CopterRidesItsSplineFiresAndLeaves()
		{
			EchoServiceLocator esl = Harness.BootPastTutorial();
			esl.AiSpawner.m_SpawnOverride = AiType.Copter;
			EngineHost.Run(3.2f);
			GameObject copter = esl.AiSpawner.AiCars[0];
			FireManager[] guns = { Gun(copter, "LeftGun"), Gun(copter, "CenterGun"), Gun(copter, "RightGun") };
			foreach (FireManager gun in guns)
				gun.Ammo = 100;
			SKSplineAnimator anim = copter.GetComponent<SKSplineAnimator>();
			Assert.InRange(anim.SplineGameObject.transform.position.z, 100f, esl.PlayerCar.transform.position.z);
			copter.GetComponent<HealthComp>().GodMode = true;
			esl.PlayerCar.GetComponent<HealthComp>().GodMode = true;
			EngineHost.Run(6f);
			Assert.True(anim.tVal > 0.5f);
			EngineHost.Run(6f);
			Assert.True(copter == null, "removed at the spline's end");
			Assert.True(guns[0].Ammo + guns[1].Ammo + guns[2].Ammo < 300, "it fired on its commands");
			Assert.Equal(2, esl.AiSpawner.NumAiWavesSpawned);
		}

		// A cone on its own copy of its arc, as a fire manager lays it.
		static GameObject Cone(EchoServiceLocator esl)
		{
			GameObject cone = esl.GlobalPrefabFactory.GetSpecific("Weapons", Vehicles.DropCone, new Vector3(200f, 0f, 0f));
			SKSplineAnimator anim = cone.GetComponent<SKSplineAnimator>();
			anim.SplineGameObject = UnityEngine.Object.Instantiate(anim.SplineGameObject, cone.transform.position, Quaternion.identity);
			return cone;
		}

		// The copter's traffic guns fire without its player guns (they were checked instead); a
		// dropped cone reports its lob done once, also when destroyed first.
		[Fact]
		public void CopterBombsTrafficAndConesReportTheirLob()
		{
			EchoServiceLocator esl = Harness.Boot();
			GameObject copter = esl.PrefabFactory.GetRandom("AI Helicopters", esl.PlayerCar.transform.position + new Vector3(0f, 30f, 40f));
			copter.GetComponent<SKSplineAnimator>().Run = false;
			EnemyHeliBrain brain = copter.GetComponent<EnemyHeliBrain>();
			Kit.Set(brain, "m_leftFireManager", null);
			BurstFireManager bombs = (BurstFireManager)Kit.Get(brain, "m_leftFodderFireManager");
			bombs.Ammo = 1;
			copter.SendMessage("ShootFodderLeft", new SKCmd(null));
			Assert.Equal(0, bombs.Ammo);

			List<GameObject> done = new List<GameObject>();
			EchoSignalManager.Instance.SubscribeToSignal<GameObject>("kDropConeComplete", g => done.Add(g));
			GameObject cone = Cone(esl);
			EngineHost.Step();
			UnityEngine.Object.Destroy(cone);
			EngineHost.Step();
			Assert.Single(done);
			cone = Cone(esl);
			EngineHost.Run(2f);
			Assert.Equal(2, done.Count);
			Assert.True(cone == null);
			// Without its left gun it is still removed when shot down, and one without its right gun
			// at its spline's end (their teardown threw).
			GameObject other = esl.PrefabFactory.GetRandom("AI Helicopters", esl.PlayerCar.transform.position + new Vector3(0f, 30f, 80f));
			other.GetComponent<SKSplineAnimator>().Run = false;
			Kit.Set(other.GetComponent<EnemyHeliBrain>(), "m_rightFireManager", null);
			EngineHost.Step();
			Kill(copter);
			other.SendMessage("SplineAnimatorFinish");
			EngineHost.Step();
			Assert.True(copter == null && other == null, "removed");
		}
	}
}
