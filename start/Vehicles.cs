// The cars and their weapons: input managers, the global prefab map (projectiles), the stun
// shockwave, and the level's car, boss and weapon categories. The player's and the traffic's cars
// are here; the AI cars, bosses, copter and the AI spawner in VehiclesEnemies.cs; the projectiles
// in VehiclesWeapons.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Echo.Start
{
	public static partial class Vehicles
	{
		// The HUD's health bar listens to this (HealthComp.m_onHealthChangeSignal of the player's cars).
		public const string PlayerHealthSignal = "kPlayerHealthChanged";

		public static GameObject InputManagerKeyboardPrefab() { return Kit.Prefab("InputManagerKeyboard", typeof(InputManagerKeyboard)); }
		public static GameObject InputManagerIPhonePrefab() { return Kit.Prefab("InputManagerIPhone", typeof(InputManagerIPhone)); }

		public static GameObject GlobalPrefabMapPrefab()
		{
			GameObject go = Kit.Prefab("GlobalPrefabMap", typeof(PrefabMap));
			Kit.Add(go.GetComponent<PrefabMap>(), "Weapons", WeaponPrefabs());
			return go;
		}

		// A lightning-stunned car that explodes (top lightning level) leaves this blast behind.
		public static GameObject StunShockwavePrefab() { return ShockwavePrefab("StunShockwave", 8f); }

		public static void AddPrefabs(PrefabMap map)
		{
			Kit.Add(map, "Player Cars", PlayerCar("Spectre", 100f, 0), PlayerCar("Roadster", 120f, 1), PlayerCar("Bruiser", 160f, 3));
			Kit.Add(map, "Fodder Cars", FodderCar("Sedan", 20f, new Vector3(2f, 1.5f, 4.5f)), FodderCar("Van", 30f, new Vector3(2.2f, 2.2f, 5.5f)));
			AddEnemies(map);
			Kit.Add(map, "Weapons", WeaponPrefabs());
		}

		static T Comp<T>(GameObject go) where T : Component { return go.GetComponent<T>(); }

		// A car's solid box, standing on the road (y 0 up).
		static BoxCollider Solid(GameObject go, Vector3 size)
		{
			BoxCollider box = Kit.Box(go, size);
			box.center = new Vector3(0f, size.y / 2f, 0f);
			return box;
		}

		// A blank mesh with a plain material of its own.
		static GameObject Mesh(GameObject parent, string name)
		{
			GameObject go = Kit.Child(parent, name, typeof(MeshRenderer));
			go.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
			return go;
		}

		// A car's visible body, the one thing its renderers and wobble act on.
		static GameObject CarBody(GameObject car, Vector3 size)
		{
			GameObject body = Mesh(car, "Body");
			body.transform.localScale = size;
			Kit.Set(Comp<CarVisualDynScript>(car), "m_body", body.transform);
			return body;
		}

		static HealthComp Health(GameObject go, float health, bool destroyOnZero = true, float deathDelay = 0f)
		{
			HealthComp hc = go.GetComponent<HealthComp>() ?? go.AddComponent<HealthComp>();
			Kit.Set(hc, "m_health", health);
			Kit.Set(hc, "m_destroyOnZeroHealth", destroyOnZero);
			Kit.Set(hc, "m_deathDelay", deathDelay);
			Kit.Set(hc, "m_destroyFxPrefab", Effect("Explosion", 1f));
			if (destroyOnZero)
			{
				// What a kill of it is worth: points and experience by its strength.
				ScoreData score = go.GetComponent<ScoreData>() ?? go.AddComponent<ScoreData>();
				Kit.Set(score, "m_onDestoryPoints", (int)health);
				Kit.Set(score, "m_onDestoryExp", (int)health / 10);
			}
			return hc;
		}

		// A blank effect that removes itself after its time.
		static GameObject Effect(string name, float life)
		{
			GameObject go = Kit.Prefab(name, typeof(SelfDestruct));
			go.GetComponent<SelfDestruct>().selfdestruct_in = life;
			return go;
		}

		static WeaponLauncher Launcher(GameObject car, string name, Vector3 pos, bool backwards)
		{
			GameObject go = Kit.Child(car, name, typeof(WeaponLauncher));
			go.transform.localPosition = pos;
			if (backwards)
				go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			return go.GetComponent<WeaponLauncher>();
		}

		static ManagedShot Shot(WeaponLauncher launcher, string type, float smoother = -1f, float delay = 0f, float hSpread = 0f)
		{
			return new ManagedShot { m_launcher = launcher, m_projectileType = type, m_delay = delay, m_hSpread = hSpread, m_pitchSmoother = smoother, m_headingSmoother = smoother };
		}

		// A player's car (G3-cars.md): tagged "Player" on layer "Player", driven by its AiNavBrain,
		// homing missiles armed at the run's start, lob and lightning armed by pickups.
		static GameObject PlayerCar(string code, float health, int armor)
		{
			GameObject car = Kit.Prefab(code, typeof(Rigidbody), typeof(CarScript), typeof(Propulsion), typeof(HealthComp), typeof(AiNavBrain),
				typeof(PlayerDyn), typeof(PlayerWeaponManager), typeof(TargetCone), typeof(CarVisualDynScript), typeof(PlayerSkinController),
				typeof(TakeDamageFlash), typeof(FireConfigManager));
			car.tag = "Player";
			car.layer = LayerMask.NameToLayer("Player");
			Comp<Rigidbody>().useGravity = false;
			Solid(car, new Vector3(2f, 1.5f, 4.5f));
			Kit.Set(Comp<CarScript>(car), "m_armorLevel", armor);
			HealthComp hc = Health(car, health, false);
			Kit.Set(hc, "m_onHealthChangeSignal", PlayerHealthSignal);
			Kit.Set(hc, "m_hitFxPrefab", Effect("HitSparks", 0.5f));

			GameObject body = CarBody(car, new Vector3(2f, 1.2f, 4.5f));
			PlayerSkinController skins = Comp<PlayerSkinController>(car);
			Kit.Set(skins, "m_skins", new List<SkinManifest>(Progress.SkinsFor(code)));
			Kit.Set(skins, "m_renderers", new List<Renderer> { body.GetComponent<MeshRenderer>() });

			// Shots of other cars that pass close by leave this trigger: near misses.
			GameObject nearMiss = Kit.Child(car, "NearMissZone");
			nearMiss.tag = "Player";
			nearMiss.layer = LayerMask.NameToLayer("Ignore Raycast");
			Kit.Box(nearMiss, new Vector3(7f, 3f, 8f), true).center = new Vector3(0f, 1.5f, 0f);

			WeaponLauncher left = Launcher(car, "LauncherLeft", new Vector3(-0.7f, 0.8f, 2.5f), false);
			WeaponLauncher right = Launcher(car, "LauncherRight", new Vector3(0.7f, 0.8f, 2.5f), false);
			WeaponLauncher roof = Launcher(car, "LauncherRoof", new Vector3(0f, 1.5f, 1f), false);

			FixedRateFireManager homing = Kit.Child(car, "HomingFire", typeof(FixedRateFireManager)).GetComponent<FixedRateFireManager>();
			homing.m_powerupCategory = "homingWeapon";
			homing.FireInterval = 0.5f;
			homing.m_managedShots.Add(Shot(left, "homingWeapon", 0.15f));
			homing.m_managedShots.Add(Shot(right, "homingWeapon", 0.15f, 0.1f));

			// The lob is lobbed by a double tap.
			DoubleTapFireManager lob = Kit.Child(car, "LobFire", typeof(DoubleTapFireManager)).GetComponent<DoubleTapFireManager>();
			lob.m_powerupCategory = "lobWeapon";
			lob.m_cooldown = 1f;
			lob.m_managedShots.Add(Shot(roof, "lobWeapon"));
			Kit.Set(lob, "m_weaponUpgradeCategory", 1);

			LightningFireManager lightning = Kit.Child(car, "LightningFire", typeof(LightningFireManager)).GetComponent<LightningFireManager>();
			lightning.m_powerupCategory = "lightningWeapon";
			lightning.m_managedShots.Add(Shot(roof, "lightningWeapon"));
			Kit.Set(lightning, "m_weaponUpgradeCategory", 2);
			lightning.ClassHitPFXList.Add(new LightningFireManager.ClassHitPFX { AiCarType = AiChaserSpawnerScript.AiType.MaxTypes, ZapPFXPrefab = Effect("Zap", 5f), StunPFXPrefab = Effect("Stun", 5f) });
			lightning.ClassHitPFXList.Add(new LightningFireManager.ClassHitPFX { AiCarType = AiChaserSpawnerScript.AiType.Behemoth, ZapPFXPrefab = Effect("BigZap", 5f), StunPFXPrefab = Effect("BigStun", 5f) });
			return car;

			T Comp<T>(GameObject go = null) where T : Component { return (go ?? car).GetComponent<T>(); }
		}

		// Traffic: pooled, tagged "Fodder" on layer "Fodder", driven by its Propulsion; no weapons.
		static GameObject FodderCar(string name, float health, Vector3 size)
		{
			GameObject car = Kit.Prefab(name, typeof(FodderPoolable), typeof(CarScript), typeof(Propulsion), typeof(HealthComp));
			car.tag = "Fodder";
			car.layer = LayerMask.NameToLayer("Fodder");
			Kit.Body(car, false);
			Solid(car, size);
			Health(car, health);
			return car;
		}
	}
}
