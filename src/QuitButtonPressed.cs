/*
 * Emits a SetStateTrigger signal carrying End Game when the quit action fires.
 */
using UnityEngine;

public class QuitButtonPressed : MonoBehaviour {
    // Use this for initialization
    void Start () {
		
	}
    public void Quit()
    {
        Echo.EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game");        
    }
}
