/*
 * Holds an inspector-assigned array of prefab references on a component.
 */
using UnityEngine;

public class TempRef : MonoBehaviour
{
    public GameObject[] m_prefabs;
}
