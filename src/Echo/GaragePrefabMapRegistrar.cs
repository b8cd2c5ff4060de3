/*
 * Registers this object's PrefabMap with the service locator when it wakes, where the garage looks
 * up its car prefabs.
 */
using VelvaLia;
using UnityEngine;

namespace Echo
{
    public class GaragePrefabMapRegistrar : MonoBehaviour
    {
        private Garage                  garage;

        private void Awake()
        {
            EchoServiceLocator.singleton.PrefabMap = gameObject.GetComponent<PrefabMap>();
            GameObject garageObj = GameObject.FindGameObjectWithTag("GarageUI");

        }
    }
}
