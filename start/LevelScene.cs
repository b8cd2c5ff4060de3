// The level scene: the UI with its dialogs, and LevelSpecificPrefabMapRegistrar with its game mode,
// whose PrefabMap holds the categories and prefabs that the game asks for by name.
using System;
using System.Collections;
using UnityEngine;

namespace Echo.Start
{
	public static class LevelScene
	{
		public const string Name = "Level";

		public static void Build()
		{
			Screens.UiRoot();

			GameObject endless = new GameObject("Endless");
			PrefabMap map = endless.AddComponent<PrefabMap>();
			Vehicles.AddPrefabs(map);
			World.AddPrefabs(map);
			World.AddToLevel(endless);
			// A destroyed behemoth leaves a health pickup.
			map.GetAllPrefabsOfCatagory("AI Behemoths")[0].GetComponent<HealthComp>().Drop = map.GetAllPrefabsOfCatagory("Weapon Pickups").Find(p => p.name == "HealthPickup");
			Screens.AddGarage(endless);

			GameObject go = new GameObject("LevelSpecificPrefabMapRegistrar");
			go.SetActive(false);
			LevelSpecificPrefabMapRegistrar registrar = go.AddComponent<LevelSpecificPrefabMapRegistrar>();
			IList modes = (IList)Kit.Get(registrar, "m_gameModes") ?? (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(typeof(LevelSpecificPrefabMapRegistrar).GetNestedType("GameMode", System.Reflection.BindingFlags.NonPublic)));
			object mode = Activator.CreateInstance(modes.GetType().GetGenericArguments()[0], true);
			Kit.Set(mode, "m_id", "Endless");
			Kit.Set(mode, "m_root", endless);
			modes.Add(mode);
			Kit.Set(registrar, "m_gameModes", modes);
			go.SetActive(true);
		}
	}
}
