using UnityEngine;

namespace VelvaLia.Localization {
    //--------------------------------------
    // TALDEVAN Localization Manager
    //
    // Base of the game's localization manager: on Start it takes the device language, named as
    // the localization config names languages (SystemLanguage names, e.g. "English").
    //--------------------------------------
    public class TaldevanLocalizationManager : MonoBehaviour {
        public string CurrentLanguage { get; protected set; }

        protected virtual void Start()
        {
            CurrentLanguage = Application.systemLanguage.ToString();
        }
    }
}
