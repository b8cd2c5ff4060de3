using UnityEngine;
using UnityEngine.UI;

namespace VelvaLia {
    //--------------------------------------
    // Signal Button
    //
    // Sits beside a Button: a click emits TaldevanSignalManager.kUIButtonPressed with this
    // button's type and its IntParam (boxed), which the shown dialogs receive.
    //--------------------------------------
    public class SignalButton : MonoBehaviour {
        [SerializeField] string m_buttonType;

        public int IntParam { get; set; }

        void OnEnable()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        void OnDisable()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }

        void OnClick()
        {
            TaldevanSignalManager.Instance.EmitSignal<string, object>(TaldevanSignalManager.kUIButtonPressed, m_buttonType, IntParam);
        }
    }
}
