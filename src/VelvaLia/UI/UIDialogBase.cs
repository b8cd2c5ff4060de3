using UnityEngine;

namespace VelvaLia {
    //--------------------------------------
    // UI Dialog Base
    //
    // A dialog under the UIManager. While shown it receives the UI button presses
    // (TaldevanSignalManager.kUIButtonPressed) in OnUIButtonPressed. Used as is, it is a blank
    // dialog with no logic of its own.
    //--------------------------------------
    public class UIDialogBase : MonoBehaviour {
        protected virtual void Awake()
        {
        }

        public virtual void OnShow(object parameter = null)
        {
            // Unsubscribed first, so showing a shown dialog again does not route presses twice.
            TaldevanSignalManager.Instance.UnsubscribeToSignal<string, object>(TaldevanSignalManager.kUIButtonPressed, OnUIButtonPressed);
            TaldevanSignalManager.Instance.SubscribeToSignal<string, object>(TaldevanSignalManager.kUIButtonPressed, OnUIButtonPressed);
        }

        public virtual void OnClose()
        {
            TaldevanSignalManager.Instance.UnsubscribeToSignal<string, object>(TaldevanSignalManager.kUIButtonPressed, OnUIButtonPressed);
        }

        protected virtual void OnUIButtonPressed(string buttonType, object parameter)
        {
        }
    }
}
