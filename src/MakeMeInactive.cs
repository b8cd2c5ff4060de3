/*
 * Provides one method that deactivates the GameObject holding this component.
 */
using UnityEngine;

public class MakeMeInactive : MonoBehaviour {

	public void MakeInactive() {
		this.gameObject.SetActive( false );
	}
}
