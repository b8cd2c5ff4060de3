// The projectiles of the "Weapons" category (global and level map): the player's homing missile,
// lob and chain lightning, the AI cars' bullet, the dropper's cone and the copter's bomb.
using System;
using DigitalRuby.ThunderAndLightning;
using SplineKitPro;
using UnityEngine;

namespace Echo.Start
{
	public static partial class Vehicles
	{
		public const string EnemyBullet = "bullet01";
		public const string DropCone = "DropCone";
		public const string DropBomb = "DropBomb";

		static GameObject[] s_weapons;

		// Built once per boot: the global map and each level map list the same prefabs.
		static GameObject[] WeaponPrefabs()
		{
			if (s_weapons == null || s_weapons[0] == null)
			{
				s_weapons = new GameObject[] { Homing(), Lob(), Lightning(), Bullet(), Cone(), Bomb() };
			}
			return s_weapons;
		}

		// Pooled; homes when its shot has smoothers; the player's tint on its body.
		static GameObject Homing()
		{
			GameObject go = Kit.Prefab("homingWeapon", typeof(Projectile), typeof(BulletColor));
			Kit.Box(go, new Vector3(0.3f, 0.3f, 1f), true);
			Projectile p = go.GetComponent<Projectile>();
			Kit.Set(p, "m_weaponId", "homingWeapon");
			Kit.Set(p, "m_damage", 10f);
			Kit.Set(p, "m_speed", 80f);
			Kit.Set(p, "m_duration", 3f);
			Kit.Set(p, "m_hitFxPrefab", Effect("MissileHit", 0.5f));
			go.GetComponent<BulletColor>().m_colorize.Add(Mesh(go, "Mesh"));
			return go;
		}

		static GameObject Bullet()
		{
			GameObject go = Kit.Prefab(EnemyBullet, typeof(Projectile));
			Kit.Box(go, new Vector3(0.2f, 0.2f, 0.6f), true);
			Projectile p = go.GetComponent<Projectile>();
			Kit.Set(p, "m_damage", 3f);
			Kit.Set(p, "m_speed", 40f);
			Kit.Set(p, "m_duration", 3f);
			return go;
		}

		// Rides its own copy of its arc, 70 m ahead of the muzzle; leaves a shockwave.
		static GameObject Lob()
		{
			GameObject go = Kit.Prefab("lobWeapon", typeof(LobProjectile), typeof(SKSplineAnimator));
			Kit.Box(go, new Vector3(1f, 1f, 1f), true);
			Kit.Body(go, true);
			Kit.Set(go.GetComponent<LobProjectile>(), "m_damageAtCenter", 100f);
			Kit.Set(go.GetComponent<LobProjectile>(), "m_shockwavePrefab", ShockwavePrefab("LobShockwave", 10f));
			SKSplineAnimator anim = go.GetComponent<SKSplineAnimator>();
			anim.SplineGameObject = Arc("LobArc", 70f, 6f);
			anim.Velocity = 110f;
			return go;
		}

		// The dropper's cone: a small lob laid behind the car (its launcher faces back).
		static GameObject Cone()
		{
			GameObject go = Kit.Prefab(DropCone, typeof(LobProjectile), typeof(DropConeBrain), typeof(SKSplineAnimator));
			Kit.Box(go, new Vector3(1f, 1f, 1f), true);
			Kit.Body(go, true);
			Kit.Set(go.GetComponent<LobProjectile>(), "m_damageAtCenter", 15f);
			SKSplineAnimator anim = go.GetComponent<SKSplineAnimator>();
			GameObject arc = Arc("ConeArc", 20f, 1f);
			arc.GetComponent<SKSpline>().m_commands.Add(new SKSplineCommand(1f, "LobComplete"));
			anim.SplineGameObject = arc;
			anim.Velocity = 30f;
			return go;
		}

		// A spline from the muzzle along its forward, up to a height and down at that length.
		static GameObject Arc(string name, float length, float height)
		{
			GameObject go = Kit.Prefab(name, typeof(SKSpline));
			go.GetComponent<SKSpline>().m_points.AddRange(new[] { Vector3.zero, new Vector3(0f, height, length * 0.35f), new Vector3(0f, height, length * 0.65f), new Vector3(0f, 0f, length) });
			return go;
		}

		// Its size grows from nothing to radius over half a second (particle size curve).
		static GameObject ShockwavePrefab(string name, float radius)
		{
			GameObject go = Kit.Prefab(name, typeof(ParticleSystem), typeof(Shockwave));
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			ps.duration = 0.5f;
			ps.loop = false;
			ps.startSize = radius * 10f;
			ParticleSystem.SizeOverLifetimeModule size = ps.sizeOverLifetime;
			size.size = new MinMaxCurve(1f, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f)));
			return go;
		}

		// Lives as long as its level's duration; its bolts come from a LightningBoltScript.
		static GameObject Lightning()
		{
			GameObject go = Kit.Prefab("lightningWeapon", typeof(LightningProjectile));
			Kit.Set(go.GetComponent<LightningProjectile>(), "m_lightningGeneratorPrefab", Kit.Prefab("LightningGenerator", typeof(LightningBoltScript)));
			return go;
		}

		// The copter drops it on the traffic: it falls, hits the ground or a car and blasts around.
		static GameObject Bomb()
		{
			GameObject go = Kit.Prefab(DropBomb, Type.GetType("Echo.DropBomb, Echo", true));
			Kit.Box(go, new Vector3(0.8f, 0.8f, 0.8f), true);
			Kit.Body(go, true);
			Component bomb = go.GetComponent(Type.GetType("Echo.DropBomb, Echo"));
			Kit.Set(bomb, "m_hitSfx", Effect("BombBlast", 2f));
			Kit.Set(bomb, "m_damage", 30f);
			return go;
		}
	}
}
