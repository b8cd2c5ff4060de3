/*
 * Switches the scene fog every three seconds between a near band (100 to 400) and a far band (300
 * to 1000). Each coroutine starts the other when it finishes, so the cycle keeps going for as long
 * as the component's coroutines run.
 */
using UnityEngine;
using System.Collections;

public class ChangeFog : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(IncreaseFog());
	}
	
	IEnumerator IncreaseFog () 
	{
		yield return new WaitForSeconds(3);
		
		print ("Increase fog...");
		RenderSettings.fogStartDistance = 100;
		RenderSettings.fogEndDistance = 400;
		
		StartCoroutine(DecreaseFog());
	}
	
	 
	IEnumerator DecreaseFog () 
	{
		yield return new WaitForSeconds(3);
		
		print ("Decrease fog...");
		RenderSettings.fogStartDistance = 300;
		RenderSettings.fogEndDistance = 1000;
		
		StartCoroutine(IncreaseFog());
	}
}
