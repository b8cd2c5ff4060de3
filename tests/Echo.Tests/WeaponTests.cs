using System.Collections.Generic;
using Echo.Start;
using UnityEngine;
using Xunit;

namespace Echo.Tests
{
	// Issue 8: firing, projectiles, lob and shockwave, lightning, bombs. The first run is the
	// tutorial's (no traffic, no waves); the player's car is held still and the enemies are placed.
	public class WeaponTests
	{
		static EchoServiceLocator BootStill()
		{
			EchoServiceLocator esl = Harness.Boot();
			EngineHost.Run(0.1f);
			esl.PlayerCar.Speed = 0f;
			return esl;
		}

		// A still, unarmed enemy car, in the spawner's list when tracked (what the cone looks at).
		static GameObject Enemy(EchoServiceLocator esl, Vector3 offset, bool tracked = true)
		{
			GameObject ai = esl.PrefabFactory.GetSpecific("AI Chasers", "Chaser", esl.PlayerCar.transform.position + offset);
			ai.GetComponent<AiChaseBehavior>().enabled = false;
			ai.GetComponent<AiNavBrain>().enabled = false;
			foreach (FireManager f in ai.GetComponentsInChildren<FireManager>())
				f.enabled = false;
			if (tracked)
				esl.AiSpawner.AiCars.Add(ai);
			return ai;
		}

		static FireManager Manager(CarScript car, string name) { return car.transform.Find(name).GetComponent<FireManager>(); }

		static float Hp(GameObject go) { return go.GetComponent<HealthComp>().Health; }

		// The run's start arms the homing missiles, which fire at the car's target from its
		// launchers, each missile back to its pool after its hit; an ammo pickup's signal arms the
		// lob, which the player's double taps fire: it spends its volleys and hits.
		[Fact]
		public void AmmoSignalArmsTheLaunchersThatFireAtTheTarget()
		{
			EchoServiceLocator esl = BootStill();
			CarScript car = esl.PlayerCar;
			FireManager homing = Manager(car, "HomingFire");
			FireManager lob = Manager(car, "LobFire");
			int armed = homing.Ammo;
			Assert.InRange(armed, 1, 30);
			Assert.Equal(0, lob.Ammo);

			GameObject ai = Enemy(esl, new Vector3(0f, 0f, 30f));
			GameObject far = Enemy(esl, new Vector3(0f, 0f, 70f), false);
			car.SetTarget(ai);
			List<Projectile> hits = new List<Projectile>();
			EchoSignalManager.Instance.SubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", (p, l, h) => { if (l == car && h != null && h.gameObject == ai) hits.Add(p); });
			EngineHost.Run(2f);
			Assert.True(homing.Ammo < armed, "volleys spend ammo");
			Assert.NotEmpty(hits);
			Assert.NotNull(hits[0].Launcher.GetComponent<WeaponLauncher>());
			Assert.Equal("homingWeapon", hits[0].WeaponId);
			Assert.True(new HashSet<Projectile>(hits).Count < hits.Count, "a missile that hit comes back from its pool");

			EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "lobWeapon", "lobWeapon", 2);
			Assert.Equal(2, lob.Ammo);
			homing.enabled = false;
			EngineHost.Run(1f);
			Assert.Equal(2, lob.Ammo);
			for (int volley = 0; volley < 2; volley++)
			{
				foreach (bool down in new[] { true, false, true, false })
				{
					Input.SetKey(KeyCode.Space, down);
					EngineHost.Step();
				}
				EngineHost.Run(1.5f);
			}
			Assert.Equal(0, lob.Ammo);
			Assert.True(far == null || Hp(far) < 40f, "the lob landed on the far car");
		}

		// A shot of another car that passes close by is a near miss; the player's missiles wear its tint.
		[Fact]
		public void NearMissesAreReportedAndPlayerMissilesAreTinted()
		{
			EchoServiceLocator esl = BootStill();
			CarScript car = esl.PlayerCar;
			Kit.Set(car.GetComponent<PlayerDyn>(), "m_bulletTint", Color.green);
			GameObject ai = esl.PrefabFactory.GetSpecific("AI Chasers", "Chaser", car.transform.position + new Vector3(-2.5f, 0f, 30f));
			ai.GetComponent<AiChaseBehavior>().enabled = false;
			ai.GetComponent<AiNavBrain>().enabled = false;
			List<Projectile> missed = new List<Projectile>();
			EchoSignalManager.Instance.SubscribeToSignal<Projectile>("ProjectileNearMiss", p => missed.Add(p));
			EngineHost.Run(4.5f);
			Assert.NotEmpty(missed);
			Assert.Equal(Vehicles.EnemyBullet + "(Clone)", missed[0].name);
			Assert.Equal(car.GetComponent<HealthComp>().FullHealth, car.GetComponent<HealthComp>().Health);

			GameObject missile = GameObject.Find("homingWeapon(Clone)");
			Assert.Equal(Color.green, missile.transform.Find("Mesh").GetComponent<Renderer>().sharedMaterial.GetColor("_Color"));
		}

		// A missile's damage is its base, raised by the car's weapon level and then by the weapon's
		// upgrade modifier (the weapon level was lost before); hits on one car build the streak.
		[Fact]
		public void ProjectileDamageStacksWeaponLevelAndUpgrade()
		{
			EchoServiceLocator esl = BootStill();
			CarScript car = esl.PlayerCar;
			esl.GameInfo.SetWeaponLevel("homingWeapon", 1);
			car.SetWeaponLevel(0, 5);
			GameObject ai = Enemy(esl, new Vector3(0f, 0f, 30f));
			car.SetTarget(ai);
			float first = -1f;
			EchoSignalManager.Instance.SubscribeToSignal<Projectile, CarScript, CarScript>("ProjectileHit", (p, l, h) => { if (first < 0f && h != null && h.gameObject == ai) first = 40f - Hp(ai); });
			EngineHost.Run(1.5f);
			Assert.Equal(10f * 1.5f * 1.25f, first, 2);
			Assert.True(car.GetComponent<PlayerWeaponManager>().ConsecutiveHitCount >= 2);
		}

		// The shockwave hurts most at its centre and less towards its edge, each car once.
		[Fact]
		public void ShockwaveHurtsMostAtItsCentreAndEachCarOnce()
		{
			EchoServiceLocator esl = BootStill();
			Manager(esl.PlayerCar, "HomingFire").enabled = false;
			GameObject lob = esl.GlobalPrefabMap.GetAllPrefabsOfCatagory("Weapons").Find(p => p.name == "lobWeapon");
			GameObject wavePrefab = (GameObject)Kit.Get(lob.GetComponent<LobProjectile>(), "m_shockwavePrefab");
			GameObject centre = Enemy(esl, new Vector3(0f, 0f, 60f), false);
			GameObject edge = Enemy(esl, new Vector3(7f, 0f, 60f), false);
			GameObject wave = Object.Instantiate(wavePrefab, centre.transform.position, Quaternion.identity);
			wave.GetComponent<Shockwave>().DamageAtCenter = 30f;
			EngineHost.Run(1f);
			Assert.InRange(40f - Hp(centre), 27f, 30f);
			Assert.InRange(40f - Hp(edge), 1f, 12f);
			Assert.True(wave == null, "the wave ends at its full size");
		}

		// Lightning chains through ChainNumber cars of the cone, the first jump measured from the
		// car (it took one car more and never checked the first jump), and reports its time left.
		[Fact]
		public void LightningChainsFromTheCarThroughTheClosestCars()
		{
			EchoServiceLocator esl = BootStill();
			Manager(esl.PlayerCar, "HomingFire").enabled = false;
			GameObject near = Enemy(esl, new Vector3(0f, 0f, 20f));
			GameObject next = Enemy(esl, new Vector3(0f, 0f, 30f));
			List<float> left = new List<float>();
			EchoSignalManager.Instance.SubscribeToSignal<string, float>("WeapAmmoPercentUpdated", (id, f) => left.Add(f));
			EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", "lightningWeapon", "lightningWeapon", 1);
			EngineHost.Run(1f);
			Assert.True(Hp(near) < 40f, "the closest car is zapped");
			Assert.Equal(40f, Hp(next));
			Assert.True(left[left.Count - 1] < 1f && left[left.Count - 1] > 0f);

			Object.Destroy(near);
			next.transform.position = esl.PlayerCar.transform.position + new Vector3(0f, 0f, 50f);
			EngineHost.Run(1f);
			Assert.Equal(40f, Hp(next));
		}

		// A bomb falls, hurts what it lands on, then blasts every car around it (the blast hurt
		// nothing before) and goes back to its pool.
		[Fact]
		public void DropBombHitsWhatItLandsOnThenBlastsAround()
		{
			EchoServiceLocator esl = BootStill();
			Manager(esl.PlayerCar, "HomingFire").enabled = false;
			Vector3 off = new Vector3(200f, 0f, 100f);
			GameObject under = Enemy(esl, off, false);
			GameObject beside = Enemy(esl, off + new Vector3(0f, 0f, 20f), false);
			GameObject bomb = esl.GlobalPrefabFactory.GetSpecific("Weapons", Vehicles.DropBomb, under.transform.position + new Vector3(0f, 8f, 0f));
			EngineHost.Run(0.2f);
			Assert.True(bomb.transform.position.y < 8f, "it falls");
			EngineHost.Run(1.5f);
			Assert.True(under == null, "direct hit and blast");
			Assert.Equal(10f, Hp(beside));
			Assert.False(bomb.activeSelf);
		}
	}
}
