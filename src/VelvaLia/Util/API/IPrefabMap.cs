using System.Collections.Generic;
using UnityEngine;

namespace VelvaLia.Util.API {
    //--------------------------------------
    // Prefab Map
    //
    // A catalogue of prefabs by category. Unknown categories give empty lists.
    //--------------------------------------
    public interface IPrefabMap {
        List<GameObject> GetAllPrefabsOfCatagory(string category);
        List<string> GetNamesForCategory(string category);
        // The map's own hierarchy (e.g. the level's WeaponPickupSpawner under the map's root).
        T GetComponentInChildren<T>();
    }
}
