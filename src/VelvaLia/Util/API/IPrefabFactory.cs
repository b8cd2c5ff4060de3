using UnityEngine;

namespace VelvaLia.Util.API {
    //--------------------------------------
    // Prefab Factory
    //
    // Spawns the prefabs of one IPrefabMap by category and name, active at the given place, and
    // removes spawned objects again. An unknown category or name gives null.
    //--------------------------------------
    public interface IPrefabFactory {
        void LoadStartup();
        GameObject GetSpecific(string category, string name, Vector3 position);
        GameObject GetSpecific(string category, string name, Vector3 position, Quaternion rotation);
        GameObject GetRandom(string category, Vector3 position);
        GameObject GetRandom(string category, Vector3 position, Quaternion rotation);
        void Exterminate(GameObject obj, float delay);
    }
}
