using UnityEngine;

namespace VelvaLia.Authentication {
    //--------------------------------------
    // TALDEVAN Authentication Manager
    //
    // Player sign-in service, held by the service locator. The game uses none of its members;
    // sign-in itself runs through the social manager.
    //--------------------------------------
    public class TaldevanAuthenticationManager : MonoBehaviour {
    }
}
