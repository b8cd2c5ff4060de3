// The world: road, traffic, pickups, spawners, camera, sound, device performance and the debug menu.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.Water;
using VacuumShaders.CurvedWorld;

namespace Echo.Start
{
	public static class World
	{
		// Every road tile is this long; the performance manager's fog distance / 100 is the count of
		// tiles built ahead (RoadBuilder.StartGame).
		public const float TileLength = 100f;

		/// <summary>
		/// The debug menu prefab also carries an FPSDisplay.
		/// </summary>
		public static GameObject DebugMenuPrefab() { return Kit.Prefab("DebugMenu", typeof(DebugMenu), typeof(FPSDisplay)); }

		// The named clips that src plays, each with a length (a clip without one plays forever).
		public static SoundManager SoundManagerPrefab()
		{
			SoundManager sound = Kit.Prefab("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>();
			List<SoundManager.NamedClip> clips = new List<SoundManager.NamedClip>();
			// Clip names are what PlayClip and the hub's play signal look up, and the match is
			// exact, so "Weapon Pickup" here must equal the collect clip name that Ammo sets.
			AddClip(clips, "Garage Car cycle", 0.5f, false);
			AddClip(clips, "Coin", 0.5f, false);
			AddClip(clips, "Health Charge", 1f, false);
			AddClip(clips, "Weapon Pickup", 0.5f, false);
			AddClip(clips, "Missile Impact", 0.8f, false);
			AddClip(clips, "Lightning weapon", 1f, false);
			AddClip(clips, "LOB explosion", 1f, false);
			AddClip(clips, "Results countdowns", 0.3f, false);
			// The two loops ignore repeat plays while they sound; only SetStopTimeForLoopingClip
			// stops them.
			AddClip(clips, "Results XP bar", 2f, true);
			AddClip(clips, "Looping Coin", 1f, true);
			AddClip(clips, "Level Up", 1.5f, false);
			// UI Music is not marked to loop here; StartBackgroundMusic loops it anyway on its own
			// source.
			AddClip(clips, "UI Music", 60f, false);
			Kit.Set(sound, "m_clips", clips);
			// The mixer gets two snapshots, Gameplay and Menu, and only Menu is stored on the
			// manager.
			AudioMixer mixer = new AudioMixer { name = "Master" };
			mixer.AddSnapshot("Gameplay");
			Kit.Set(sound, "m_menuSnapshot", mixer.AddSnapshot("Menu"));
			return sound;
		}

		static void AddClip(List<SoundManager.NamedClip> clips, string name, float length, bool loop)
		{
			// Each clip is a new AudioClip named like its entry and given the length in seconds.
			clips.Add(new SoundManager.NamedClip { name = name, clip = new AudioClip { name = name, length = length }, loop = loop });
		}

		public static GameObject PerformanceManagerPrefab()
		{
			GameObject go = Kit.Prefab("EchoPerformanceManager", typeof(EchoPerformanceManager));
			// Low below 1 GB of memory, Medium from 1 GB, High from 2 GB.
			Kit.Set(go.GetComponent<EchoPerformanceManager>(), "m_minMemorySizes", new[] { 0, 1024, 2048 });
			return go;
		}

		public static GameObject RoadBuilderPrefab()
		{
			GameObject go = Kit.Prefab("RoadBuilder", typeof(RoadBuilder));
			// 500 is five tiles of TileLength.
			Kit.Set(go.GetComponent<RoadBuilder>(), "m_BuildOutDistance", 500f);
			return go;
		}

		// The spawner's kinematic body takes the trigger messages of its spawn point child (the road
		// tile that reaches it tells whether the centre lane is blocked).
		public static GameObject FodderSpawnerPrefab()
		{
			GameObject go = Kit.Prefab("EndlessFodderSpawner", typeof(EndlessFodderSpawner));
			Kit.Body(go, true);
			GameObject trigger = Kit.Child(go, "SpawnPointTrigger");
			// The trigger is 40 wide, 10 high and 2 deep, the same box as the rear cleanup trigger
			// and the pickup spawner's.
			Kit.Box(trigger, new Vector3(40f, 10f, 2f), true);
			EndlessFodderSpawner spawner = go.GetComponent<EndlessFodderSpawner>();
			Kit.Set(spawner, "m_SpawnPointTrigger", trigger);
			Kit.Set(spawner, "m_SpawnFodder", true);
			Kit.Set(spawner, "m_FodderSpread", 20f);
			return go;
		}

		public static GameObject CameraManagerPrefab()
		{
			GameObject go = Kit.Prefab("CarCameraMgr", typeof(CarCameraMgr));
			CarCameraMgr mgr = go.GetComponent<CarCameraMgr>();
			// Portrait sits higher and further back, 9 up and 16 behind, pitched 20 degrees with a
			// 40 degree field of view; landscape sits 5 up and 11 behind, at 12 degrees with 60.
			mgr.portraitChaseCameraPrefab = ChaseCamera("PortraitChaseCamera", new Vector3(0f, 9f, -16f), new Vector3(20f, 0f, 0f), 40f);
			mgr.landscapeChaseCameraPrefab = ChaseCamera("LandscapeChaseCamera", new Vector3(0f, 5f, -11f), new Vector3(12f, 0f, 0f), 60f);
			return go;
		}

		static GameObject ChaseCamera(string name, Vector3 offset, Vector3 rotation, float fov)
		{
			GameObject go = Kit.Prefab(name, typeof(Camera), typeof(CarChaseCamera));
			// The field of view goes to the Camera, while the offset and rotation go to
			// CarChaseCamera.
			go.GetComponent<Camera>().fieldOfView = fov;
			CarChaseCamera chase = go.GetComponent<CarChaseCamera>();
			chase.m_offset = offset;
			chase.m_rotation = rotation;
			return go;
		}

		public static void AddPrefabs(PrefabMap map)
		{
			// Categories are filled by name, and "Startup" holds only the rear cleanup trigger.
			Kit.Add(map, "Startup", RearCleanupTrigger());

			Kit.Add(map, "RoadTiles",
				Tile("CityBlock", RoadTileScript.TileType.City, RoadTileScript.TileStage.Open, RoadTileScript.LaneRestriction.None),
				Tile("CityOverpass", RoadTileScript.TileType.City, RoadTileScript.TileStage.Open, RoadTileScript.LaneRestriction.None));
			Kit.Add(map, "TunnelTiles",
				Tile("TunnelStart", RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.None),
				Tile("TunnelMid", RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Mid, RoadTileScript.LaneRestriction.None),
				Tile("TunnelEnd", RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.End, RoadTileScript.LaneRestriction.None));
			// This category has only a Start and a Mid tile, both with the centre blocked, and no
			// End tile.
			Kit.Add(map, "TunnelMidBlocked",
				Tile("TunnelStart", RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.CenterBlocked),
				Tile("TunnelMid", RoadTileScript.TileType.Tunnel, RoadTileScript.TileStage.Mid, RoadTileScript.LaneRestriction.CenterBlocked));
			// "ToForest" begins the forest and "ToHills" the hills: each is the start of the next run.
			Kit.Add(map, "HillTiles",
				Tile("Start", RoadTileScript.TileType.Hills, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.None),
				Tile("Mid", RoadTileScript.TileType.Hills, RoadTileScript.TileStage.Mid, RoadTileScript.LaneRestriction.None),
				Tile("ToForest", RoadTileScript.TileType.Forest, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.None),
				Tile("End", RoadTileScript.TileType.Hills, RoadTileScript.TileStage.End, RoadTileScript.LaneRestriction.None));
			Kit.Add(map, "BridgeTiles",
				Tile("BridgeStart", RoadTileScript.TileType.Bridge, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.None),
				Tile("BridgeMid", RoadTileScript.TileType.Bridge, RoadTileScript.TileStage.Mid, RoadTileScript.LaneRestriction.None),
				Tile("BridgeEnd", RoadTileScript.TileType.Bridge, RoadTileScript.TileStage.End, RoadTileScript.LaneRestriction.None));
			Kit.Add(map, "ForestTiles",
				Tile("Start", RoadTileScript.TileType.Forest, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.None),
				Tile("Mid", RoadTileScript.TileType.Forest, RoadTileScript.TileStage.Mid, RoadTileScript.LaneRestriction.None),
				Tile("ToHills", RoadTileScript.TileType.Hills, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.None),
				Tile("End", RoadTileScript.TileType.Forest, RoadTileScript.TileStage.End, RoadTileScript.LaneRestriction.None));
			// The divided road's End tile has no lane restriction, so it gets no divider and the
			// centre lane opens again.
			Kit.Add(map, "DividedRoad",
				Tile("Start", RoadTileScript.TileType.City, RoadTileScript.TileStage.Start, RoadTileScript.LaneRestriction.CenterBlocked),
				Tile("Mid", RoadTileScript.TileType.City, RoadTileScript.TileStage.Mid, RoadTileScript.LaneRestriction.CenterBlocked),
				Tile("End", RoadTileScript.TileType.City, RoadTileScript.TileStage.End, RoadTileScript.LaneRestriction.None));

			Kit.Add(map, "Signs", MeterSign());
			Kit.Add(map, "Static Hazards", Barricade());
			Kit.Add(map, "Special Fodder", Ramp());
			Kit.Add(map, "Pickups", Coin());
			// WeaponPickups returns its prefabs in a fixed order that AddToLevel relies on.
			Kit.Add(map, "Weapon Pickups", WeaponPickups());
		}

		public static void AddToLevel(GameObject modeRoot)
		{
			// The pickup spawner is built like the fodder spawner: a body, a 40 by 10 by 2 trigger
			// child, and that trigger set on the script.
			GameObject spawner = Kit.Child(modeRoot, "WeaponPickupSpawner");
			Kit.Body(spawner, true);
			GameObject trigger = Kit.Child(spawner, "SpawnPointTrigger");
			Kit.Box(trigger, new Vector3(40f, 10f, 2f), true);
			WeaponPickupSpawner pickups = spawner.AddComponent<WeaponPickupSpawner>();
			Kit.Set(pickups, "m_SpawnPointTrigger", trigger);
			Kit.Set(pickups, "m_dropInterval", new Vector2(4f, 8f));
			// The list comes from this modeRoot's PrefabMap, so AddPrefabs must have filled it
			// first. Indices 0 to 3 are homing, lob and lightning ammo, then health, as
			// WeaponPickups orders them.
			List<GameObject> drops = modeRoot.GetComponent<PrefabMap>().GetAllPrefabsOfCatagory("Weapon Pickups");
			// A one-key curve is flat, so homing stays at 0.4 and health at 0.2 at every level.
			// Lob rises from 0 at level 1 to 0.25 at level 2 and holds that value past its last
			// key; lightning rises from 0 at level 1 to 0.2 at level 4, the UnlockLevel that
			// Progress gives that weapon.
			pickups.DropRateItems = new WeaponPickupSpawner.DropRateInfo[]
			{
				Drop(drops[0], new Keyframe(1f, 0.4f)),
				Drop(drops[1], new Keyframe(1f, 0f), new Keyframe(2f, 0.25f)),
				Drop(drops[2], new Keyframe(1f, 0f), new Keyframe(4f, 0.2f)),
				Drop(drops[3], new Keyframe(1f, 0.2f)),
			};

			GameObject scenery = Kit.Child(modeRoot, "Scenery");
			scenery.AddComponent<CurvedWorld_Controller>();
			BenderRTController bender = scenery.AddComponent<BenderRTController>();
			bender.MaxCurvature = 2f;
			bender.MovingCurveDelta = 0.01f;
			bender.MaxHill = 1f;
			bender.MovingHillDelta = 0.005f;
			LevelTintControl tint = scenery.AddComponent<LevelTintControl>();
			tint.LevelTintColor = new Color(0.9f, 0.85f, 1f, 1f);
			GameObject water = Kit.Child(scenery, "Water", typeof(WaterBase));
			water.GetComponent<WaterBase>().sharedMaterial = new Material((Shader)null) { name = "Water" };
			water.AddComponent<GerstnerDisplace>();
			// The Sun child is the water's specular light, turned to 50 degrees pitch and -30 yaw
			// on the next line.
			water.AddComponent<SpecularLighting>().specularLight = Kit.Child(scenery, "Sun").transform;
			water.GetComponent<SpecularLighting>().specularLight.rotation = Quaternion.Euler(50f, -30f, 0f);
			// Detail that only a strong device shows.
			Kit.Child(scenery, "HighDetailProps", typeof(GameObjectDPLController)).GetComponent<GameObjectDPLController>()._EnableLevel = EchoPerformanceManager.DevicePerformanceLevel.High;
		}

		static WeaponPickupSpawner.DropRateInfo Drop(GameObject prefab, params Keyframe[] keys)
		{
			// The curve is built from the keys in the order they are passed.
			return new WeaponPickupSpawner.DropRateInfo { PickupPrefab = prefab, DropPercentPerLevel = new AnimationCurve(keys) };
		}

		// Follows the player 30 m behind, wider than the road; cleans up the tiles and the traffic
		// that fall behind it.
		static GameObject RearCleanupTrigger()
		{
			GameObject go = Kit.Prefab("Player Rear Cleanup Trigger", typeof(PlayerRearCleanupTrigger));
			// Tagged "PlayerRearCleanupTrigger"; its box is a trigger 40 wide, 10 high and 2 deep.
			go.tag = "PlayerRearCleanupTrigger";
			Kit.Box(go, new Vector3(40f, 10f, 2f), true);
			Kit.Body(go, true);
			return go;
		}

		// A tile: its data on the root, its end where the next tile starts, and a trigger covering
		// it tagged "RoadExtents" (a direct child: CleanupBlock and the spawners take its parent).
		static GameObject Tile(string name, RoadTileScript.TileType type, RoadTileScript.TileStage stage, RoadTileScript.LaneRestriction lanes)
		{
			GameObject go = Kit.Prefab(name, typeof(RoadTileScript));
			go.layer = LayerMask.NameToLayer("Road");
			RoadTileScript tile = go.GetComponent<RoadTileScript>();
			Kit.Set(tile, "m_tileType", type);
			Kit.Set(tile, "m_tileStage", stage);
			Kit.Set(tile, "m_laneRestriction", lanes);
			// TileEnd sits TileLength ahead, at z 100, which is where the next tile starts.
			Kit.Child(go, "TileEnd", typeof(TileEndLocScript)).transform.localPosition = new Vector3(0f, 0f, TileLength);
			GameObject road = Kit.Child(go, "Road", typeof(MeshRenderer), typeof(RoadTextureSwaperScript));
			// RoadMaterial has to run before the swapper reads s_roadTexture and
			// s_roadNoStripeTexture, because it creates them on its first call.
			road.GetComponent<MeshRenderer>().sharedMaterial = RoadMaterial();
			RoadTextureSwaperScript swapper = road.GetComponent<RoadTextureSwaperScript>();
			swapper.m_defaultTexture = s_roadTexture;
			swapper.m_noStripeTexture = s_roadNoStripeTexture;
			GameObject extents = Kit.Child(go, "RoadExtents");
			extents.tag = "RoadExtents";
			// Centred at z 50 with a depth of 100, the extents box covers the tile from 0 to 100.
			extents.transform.localPosition = new Vector3(0f, 0f, TileLength / 2f);
			Kit.Box(extents, new Vector3(40f, 10f, TileLength), true);
			// Only centre-blocked tiles get a divider: a solid box 2 wide and 2 high, raised 1,
			// running the whole tile.
			if (lanes == RoadTileScript.LaneRestriction.CenterBlocked)
			{
				GameObject divider = Kit.Child(go, "Divider");
				divider.transform.localPosition = new Vector3(0f, 1f, TileLength / 2f);
				Kit.Box(divider, new Vector3(2f, 2f, TileLength));
			}
			return go;
		}

		/// <summary>
		/// Created once by RoadMaterial and then shared by every tile and every later build.
		/// </summary>
		static Material s_roadMaterial;
		static Texture s_roadTexture, s_roadNoStripeTexture;

		// The road surface's material, shared by every tile as an asset would be.
		static Material RoadMaterial()
		{
			// The textures and the material are made together on the first call only, and the
			// material's _MainTex is the striped texture.
			if (s_roadMaterial == null)
			{
				s_roadTexture = new Texture { name = "Freeway" };
				s_roadNoStripeTexture = new Texture { name = "FreewayNoStripes" };
				s_roadMaterial = new Material((Shader)null) { name = "NightFreeway" };
				s_roadMaterial.SetTexture("_MainTex", s_roadTexture);
			}
			return s_roadMaterial;
		}

		static GameObject MeterSign()
		{
			GameObject go = Kit.Prefab("Meter", typeof(MeterMarker));
			MeterMarker marker = go.GetComponent<MeterMarker>();
			marker.m_textMesh = Kit.Child(go, "Text", typeof(TextMesh)).GetComponent<TextMesh>();
			// The slot count comes from MeterMarker's array; each slot sits 0.5 above the last,
			// starting at 4, so slot 2 is at 5.
			for (int i = 0; i < marker.m_position.Length; i++)
				marker.m_position[i] = new Vector3(0f, 4f + 0.5f * i, 0f);
			return go;
		}

		static GameObject Barricade()
		{
			GameObject go = Kit.Prefab("Barricade", typeof(FodderPoolable), typeof(Animator));
			go.layer = LayerMask.NameToLayer("StaticHazard");
			Kit.Box(go, new Vector3(3f, 2f, 1f));
			// Its own body keeps it out of the spawner's body when parented under the spawner.
			Kit.Body(go, true);
			return go;
		}

		// A ramp truck in the traffic, with a coin above it (EndlessFodderSpawner).
		static GameObject Ramp()
		{
			// The ramp is tagged "Fodder", sits on layer "FodderRamp" and has 50 health; unlike
			// the barricade, its body is made with false.
			GameObject go = Kit.Prefab("Ramp", typeof(FodderPoolable), typeof(CarScript), typeof(HealthComp));
			go.tag = "Fodder";
			go.layer = LayerMask.NameToLayer("FodderRamp");
			Kit.Box(go, new Vector3(2.5f, 1.5f, 6f));
			Kit.Body(go, false);
			Kit.Set(go.GetComponent<HealthComp>(), "m_health", 50f);
			return go;
		}

		static GameObject Coin()
		{
			GameObject go = Kit.Prefab("Coin", typeof(CoinPickupComp));
			go.layer = LayerMask.NameToLayer("Pickup");
			// The coin's box is a 2-unit trigger on the Pickup layer, like the weapon pickups.
			Kit.Box(go, new Vector3(2f, 2f, 2f), true);
			return go;
		}

		// Ammo for the three weapons and a health pickup; the same prefabs fill the pickup spawner's
		// drop table.
		static GameObject[] WeaponPickups()
		{
			GameObject health = Pickup("HealthPickup", typeof(HealthPickupComp));
			// The health pickup's value is 0.25.
			Kit.Set(health.GetComponent<HealthPickupComp>(), "m_value", 0.25f);
			// Homing, lob, lightning, health is the order that AddToLevel indexes.
			return new GameObject[] { Ammo("HomingAmmo", "homingWeapon", 20), Ammo("LobAmmo", "lobWeapon", 5), Ammo("LightningAmmo", "lightningWeapon", 3), health };
		}

		static GameObject Ammo(string name, string weaponId, int volleys)
		{
			GameObject go = Pickup(name, typeof(AmmoPickupComp));
			AmmoPickupComp ammo = go.GetComponent<AmmoPickupComp>();
			// Category and projectile type are both the weapon id, the same Id that Progress gives
			// its weapons; the volleys, 20, 5 and 3, are stored as m_value.
			Kit.Set(ammo, "m_category", weaponId);
			Kit.Set(ammo, "m_projectileType", weaponId);
			Kit.Set(ammo, "m_value", volleys);
			// The collect clip name must match a SoundManager clip name exactly.
			Kit.Set(ammo, "m_collectClipName", "Weapon Pickup");
			return go;
		}

		static GameObject Pickup(string name, System.Type script)
		{
			// Shared by the ammo and health pickups: a 2-unit trigger box on the Pickup layer.
			GameObject go = Kit.Prefab(name, script);
			go.layer = LayerMask.NameToLayer("Pickup");
			Kit.Box(go, new Vector3(2f, 2f, 2f), true);
			return go;
		}
	}
}
