// The enemies: the AI spawner with its wave sets, the wave cars (chasers, buzzers, droppers,
// behemoths and their "2" variants), the bosses, the copter and its splines, and a formation group.
using System.Collections.Generic;
using SplineKitPro;
using UnityEngine;
using AiType = Echo.AiChaserSpawnerScript.AiType;

namespace Echo.Start
{
	public static partial class Vehicles
	{
		// Wave sets by the player's level (m_expMin ascending) and the run's time: a new player
		// meets plain cars and the copter; the bosses come with levels and time.
		public static GameObject AiSpawnerPrefab()
		{
			GameObject go = Kit.Prefab("AiChaserSpawner", typeof(AiChaserSpawnerScript));
			AiChaserSpawnerScript spawner = go.GetComponent<AiChaserSpawnerScript>();
			spawner.m_waveSets.Add(Set(30f, 0, 2, Wave(AiType.Chaser, 2, 4), Wave(AiType.Buzzer, 2, 3), Wave(AiType.Dropper, 1, 3), Wave(AiType.Copter, 1, 1)));
			spawner.m_waveSets.Add(Set(60f, 2, 3, Wave(AiType.Chaser2, 2, 4), Wave(AiType.Dropper, 2, 3), Wave(AiType.Behemoth, 1, 3), Wave(AiType.BossCream, 1, 1)));
			spawner.m_waveSets.Add(Set(60f, 3, 5, Wave(AiType.Buzzer2, 2, 4), Wave(AiType.Random, 2, 4), Wave(AiType.Copter, 1, 1), Wave(AiType.BossGhost, 1, 1)));
			spawner.m_waveSets.Add(Set(90f, 4, 99, Wave(AiType.Dropper2, 2, 4), Wave(AiType.Random2, 2, 4), Wave(AiType.Behemoth, 2, 3), Wave(AiType.BossJet, 1, 1)));
			return go;
		}

		static AiChaserSpawnerScript.WaveSet Set(float time, int expMin, int expMax, params AiChaserSpawnerScript.WaveDef[] waves)
		{
			AiChaserSpawnerScript.WaveSet set = new AiChaserSpawnerScript.WaveSet { m_time = time, m_expMin = expMin, m_expMax = expMax };
			set.m_waveDefs.AddRange(waves);
			return set;
		}

		static AiChaserSpawnerScript.WaveDef Wave(AiType type, int min, int max)
		{
			return new AiChaserSpawnerScript.WaveDef { m_type = type, m_min = min, m_max = max };
		}

		static void AddEnemies(PrefabMap map)
		{
			Kit.Add(map, "AI Chasers", AiCar("Chaser", 40f, 0f, 0, EnemyBullet, 2.5f, 3));
			Kit.Add(map, "AI Buzzers", AiCar("Buzzer", 30f, 0.6f, 1, EnemyBullet, 1.5f, 2));
			Kit.Add(map, "AI Droppers", AiCar("Dropper", 40f, 0.2f, 2, DropCone, 3f, 1));
			Kit.Add(map, "AI Chasers 2", AiCar("Chaser2", 60f, 0f, 0, EnemyBullet, 2f, 4));
			Kit.Add(map, "AI Buzzers 2", AiCar("Buzzer2", 45f, 0.8f, 1, EnemyBullet, 1.2f, 3));
			Kit.Add(map, "AI Droppers 2", AiCar("Dropper2", 60f, 0.3f, 2, DropCone, 2.5f, 2));
			Kit.Add(map, "AI Behemoths", Behemoth());
			Kit.Add(map, "AI Helicopters", Copter());
			Kit.Add(map, "Enemy Heli Splines", HeliSpline("HeliSplineLeft", -1f), HeliSpline("HeliSplineRight", 1f));
			Kit.Add(map, "Bosses", BossCream(), BossGhost(), BossJet());
		}

		// A wave car (G3-cars.md): tagged "AiCar" on layer "AiCar", not pooled (it is destroyed to
		// report its death), guns facing back at the player, bursts on a timer.
		static GameObject AiCar(string name, float health, float buzziness, int weaponSlot, string shot, float burstInterval, int perBurst)
		{
			GameObject car = Kit.Prefab(name, typeof(Rigidbody), typeof(CarScript), typeof(Propulsion), typeof(HealthComp), typeof(AiNavBrain),
				typeof(AiChaseBehavior), typeof(CarVisualDynScript), typeof(TakeDamageFlash));
			car.tag = "AiCar";
			car.layer = LayerMask.NameToLayer("AiCar");
			car.GetComponent<Rigidbody>().useGravity = false;
			Solid(car, new Vector3(2f, 1.5f, 4.5f));
			Health(car, health);
			// A health bar over the car.
			Kit.Set(car.GetComponent<HealthComp>(), "m_healthSlider", Kit.Child(car, "HealthBar", typeof(UnityEngine.UI.Slider)).GetComponent<UnityEngine.UI.Slider>());
			car.GetComponent<AiNavBrain>().m_buzziness = buzziness;
			CarBody(car, new Vector3(2f, 1.2f, 4.5f));
			if (shot != null)
				Guns(car, "Guns", weaponSlot, shot, burstInterval, perBurst, new Vector3(0f, 0.8f, -2.5f));
			return car;
		}

		static BurstFireManager Guns(GameObject car, string name, int weaponSlot, string shot, float burstInterval, int perBurst, params Vector3[] muzzles)
		{
			BurstFireManager guns = Kit.Child(car, name, typeof(BurstFireManager)).GetComponent<BurstFireManager>();
			guns.BurstInterval = burstInterval;
			guns.ProjectilesPerBurst = perBurst;
			guns.ProjectilesPerSec = 4;
			Kit.Set(guns, "m_weaponUpgradeCategory", weaponSlot);
			for (int i = 0; i < muzzles.Length; i++)
			{
				WeaponLauncher launcher = Launcher(car, name + "Muzzle" + i, muzzles[i], true);
				guns.m_managedShots.Add(Shot(launcher, shot, shot == EnemyBullet ? 0.05f : -1f, 0f, (i - (muzzles.Length - 1) * 0.5f) * 8f));
			}
			return guns;
		}

		static GameObject Behemoth()
		{
			GameObject car = AiCar("Behemoth", 150f, 0f, 0, EnemyBullet, 2f, 3);
			Resize(car, new Vector3(2.6f, 2.5f, 7f));
			Guns(car, "SideGuns", 1, EnemyBullet, 3f, 2, new Vector3(-1.2f, 1f, -3.5f), new Vector3(1.2f, 1f, -3.5f));
			return car;
		}

		static void Resize(GameObject car, Vector3 size)
		{
			BoxCollider box = car.GetComponent<BoxCollider>();
			box.size = size;
			box.center = new Vector3(0f, size.y / 2f, 0f);
		}

		// The cream boss: a big car that sits ahead in the middle and fires back; a wave of its own.
		static GameObject BossCream()
		{
			GameObject car = AiCar("BossCream", 400f, 0f, 0, EnemyBullet, 1.5f, 5);
			car.AddComponent<BossCreamAiBrain>();
			car.AddComponent<BossScript>();
			Resize(car, new Vector3(3f, 3f, 8f));
			Kit.Set(car.GetComponent<HealthComp>(), "m_deathDelay", 1.5f);
			Guns(car, "Cannons", 1, DropCone, 4f, 1, new Vector3(0f, 2f, -4f));
			return car;
		}

		// The jet boss holds the middle lane (the spawner forces it) and stops the traffic.
		static GameObject BossJet()
		{
			GameObject car = AiCar("BossJet", 300f, 0f, 0, EnemyBullet, 1f, 4);
			car.AddComponent<BossScript>();
			Kit.Set(car.GetComponent<HealthComp>(), "m_deathDelay", 1f);
			return car;
		}

		// The ghost boss: drives the lanes firing mines and missiles, swings round on its turn-in
		// spline to drive backwards firing its turret, and swings back out on its turn-out spline.
		static GameObject BossGhost()
		{
			GameObject car = AiCar("BossGhost", 350f, 0f, 0, null, 0f, 0);
			car.AddComponent<BossScript>();
			// Its controller: the turret's gun fire state ping-pongs its clip while the turret fires.
			Animator animator = car.AddComponent<Animator>();
			animator.SetFloat("Speed", 1f);
			animator.states.Add(new AnimatorState { name = "Idle", transitions = { { "StartTurretFire", "TurretFire" } } });
			animator.states.Add(new AnimatorState { name = "TurretFire", speedParameter = "Speed", behaviours = { ScriptableObject.CreateInstance<GhostBossGunFireState>() }, transitions = { { "StopTurretFire", "Idle" } } });
			car.AddComponent<SKDemoCarController>();
			SKSplineAnimator anim = car.AddComponent<SKSplineAnimator>();
			anim.Velocity = 40f;
			BossGhostBrain brain = car.AddComponent<BossGhostBrain>();
			Kit.Set(car.GetComponent<HealthComp>(), "m_deathDelay", 1.5f);

			BurstFireManager mines = Guns(car, "Mines", 2, DropCone, 3f, 1, new Vector3(0f, 0.5f, -3f));
			BurstFireManager missiles = Guns(car, "Missiles", 1, EnemyBullet, 2f, 2, new Vector3(-1f, 1.5f, -2f), new Vector3(1f, 1.5f, -2f));
			GameObject undercarriage = Kit.Child(car, "Undercarriage");
			GameObject turretMount = Kit.Child(undercarriage, "Turret");
			BurstFireManager turret = Guns(turretMount, "TurretGun", 0, EnemyBullet, 0.8f, 3, new Vector3(0f, 2f, 3f));
			GameObject dust = Kit.Child(car, "DustLoc");
			dust.transform.localPosition = new Vector3(0f, 0f, -3f);

			Kit.Set(brain, "m_body", car.transform.Find("Body").gameObject);
			Kit.Set(brain, "m_undercarriage", undercarriage);
			Kit.Set(brain, "m_mineFireManager", mines);
			Kit.Set(brain, "m_missileFireManager", missiles);
			Kit.Set(brain, "m_turretFireManager", turret);
			Kit.Set(brain, "m_dustLoc", dust.transform);
			Kit.Set(brain, "m_splineTargetLane", 2);
			Kit.Set(brain, "m_damagePfxPrefab", Effect("BossSmoke", 30f));
			Kit.Set(brain, "m_destroyFxPrefab", Effect("BossBlast", 2f));
			// Both splines are laid in the player's frame (the brain keeps them at the boss's offset).
			GameObject swing = Effect("SwingDust", 1f);
			Kit.Set(brain, "m_splinePrefab", SwingSpline("GhostTurnIn", 1f, "DeactivateSplineInController", swing));
			Kit.Set(brain, "m_splinePrefabOut", SwingSpline("GhostTurnOut", -1f, "DeactivateSplineOutController", swing));
			return car;
		}

		// A loop out to one side and back to where it began, ending in the brain's hand-back command.
		static GameObject SwingSpline(string name, float side, string endCommand, GameObject dust)
		{
			GameObject go = Kit.Prefab(name, typeof(SKSpline));
			SKSpline spline = go.GetComponent<SKSpline>();
			spline.m_points.AddRange(new[] { Vector3.zero, new Vector3(3f * side, 0f, 6f), new Vector3(0f, 0f, 12f), new Vector3(-3f * side, 0f, 6f), new Vector3(0f, 0f, 0.5f) });
			spline.m_commands.Add(new SKSplineCommand(0.5f, "CreateDust", dust));
			spline.m_commands.Add(new SKSplineCommand(1f, endCommand));
			return go;
		}

		// The copter: rides a spline handed to it by the spawner; its guns fire only on the spline's
		// commands, at the player's lane or (bombs) at the traffic below.
		static GameObject Copter()
		{
			GameObject go = Kit.Prefab("Copter", typeof(SKSplineAnimator), typeof(HealthComp), typeof(EnemyHeliBrain));
			go.tag = "AiCar";
			go.layer = LayerMask.NameToLayer("AiCar");
			Kit.Box(go, new Vector3(4f, 2.5f, 8f));
			Health(go, 60f);
			go.GetComponent<SKSplineAnimator>().Velocity = 85f;
			EnemyHeliBrain brain = go.GetComponent<EnemyHeliBrain>();
			Kit.Set(brain, "m_leftFireManager", CopterGuns(go, "LeftGun", EnemyBullet, new Vector3(-2f, -1f, -2f)));
			Kit.Set(brain, "m_centerFireManager", CopterGuns(go, "CenterGun", EnemyBullet, new Vector3(0f, -1f, -3f)));
			Kit.Set(brain, "m_rightFireManager", CopterGuns(go, "RightGun", EnemyBullet, new Vector3(2f, -1f, -2f)));
			Kit.Set(brain, "m_leftFodderFireManager", CopterGuns(go, "LeftBombBay", DropBomb, new Vector3(-1.5f, -2.5f, 0f)));
			Kit.Set(brain, "m_rightFodderFireManager", CopterGuns(go, "RightBombBay", DropBomb, new Vector3(1.5f, -2.5f, 0f)));
			return go;
		}

		static BurstFireManager CopterGuns(GameObject copter, string name, string shot, Vector3 muzzle)
		{
			BurstFireManager guns = Guns(copter, name, 0, shot, 0f, shot == DropBomb ? 1 : 3, muzzle);
			if (shot == EnemyBullet)
			{
				// Aimed down and back at the road behind, homing harder than a car's guns.
				guns.m_managedShots[0].m_launcher.transform.localRotation = Quaternion.Euler(20f, 180f, 0f);
				guns.m_managedShots[0].m_pitchSmoother = guns.m_managedShots[0].m_headingSmoother = 0.2f;
			}
			return guns;
		}

		// Laid at the player when the copter comes: in from behind at 15 m up, past the player firing
		// at its lane, up to 55 m to bomb the traffic (out of reach of its own bombs' blast), down
		// again to fire back at the player; the last command removes it.
		static GameObject HeliSpline(string name, float side)
		{
			GameObject go = Kit.Prefab(name, typeof(SKSpline));
			SKSpline spline = go.GetComponent<SKSpline>();
			spline.m_points.AddRange(new[] { new Vector3(8f * side, 20f, -40f), new Vector3(4f * side, 15f, 40f), new Vector3(0f, 15f, 120f), new Vector3(-4f * side, 55f, 220f),
				new Vector3(0f, 55f, 400f), new Vector3(4f * side, 15f, 520f), new Vector3(0f, 15f, 650f), new Vector3(0f, 15f, 900f) });
			foreach (float t in new[] { 0.55f, 0.62f, 0.7f, 0.78f, 0.86f })
				spline.m_commands.Add(new SKSplineCommand(t, "Shoot"));
			spline.m_commands.Add(new SKSplineCommand(0.33f, "ShootFodderLeft"));
			spline.m_commands.Add(new SKSplineCommand(0.41f, "ShootFodderRight"));
			spline.m_commands.Add(new SKSplineCommand(1f, "SplineAnimatorFinish"));
			return go;
		}

		// A scripted formation (AiFormationGroup): three chasers that weave across the lanes.
		public static AiFormationGroup FormationGroupPrefab(PrefabMap map)
		{
			GameObject go = Kit.Prefab("ChaserFormation", typeof(AiFormationGroup));
			AiFormationGroup group = go.GetComponent<AiFormationGroup>();
			GameObject chaser = map.GetAllPrefabsOfCatagory("AI Chasers")[0];
			int[][] lanes = { new[] { 0, 2, 4 }, new[] { 2, 4, 0 }, new[] { 4, 0, 2 } };
			foreach (int[] carLanes in lanes)
			{
				AiFormationGroup.FormationCarDesc desc = new AiFormationGroup.FormationCarDesc { m_carPrefab = chaser };
				foreach (int lane in carLanes)
					desc.m_info.Add(new AiFormationGroup.FormationBlock { lane = lane, sepDistance = 30f, time = 3f });
				group.m_carFormations.Add(desc);
			}
			return group;
		}
	}
}
