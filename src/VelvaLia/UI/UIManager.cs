using UnityEngine;

namespace VelvaLia {
    //--------------------------------------
    // UI Manager
    //
    // The UI root. Its dialogs are GameObjects in its hierarchy carrying a UIDialogBase, known by
    // their GameObject names. Showing a dialog activates it and hands it the parameter in OnShow;
    // closing a shown dialog calls OnClose and deactivates it.
    //--------------------------------------
    public class UIManager : MonoBehaviour {
        public static UIManager singleton;

        void Awake()
        {
            singleton = this;
        }

        public void ShowDialog(string name, object parameter = null)
        {
            UIDialogBase dialog = GetChildDialog(name, false);
            if(dialog == null)
            {
                Debug.LogWarning("UIManager: no dialog named " + name);
                return;
            }
            dialog.gameObject.SetActive(true);
            dialog.OnShow(parameter);
        }

        public void CloseDialog(string name)
        {
            UIDialogBase dialog = GetChildDialog(name, false);
            if(dialog == null || !dialog.gameObject.activeSelf)
            {
                return;
            }
            dialog.OnClose();
            dialog.gameObject.SetActive(false);
        }

        public void SwapDialogs(string show, string close, object parameter = null)
        {
            CloseDialog(close);
            ShowDialog(show, parameter);
        }

        /// <summary>
        /// The named dialog (null if there is none), shown first when show is set.
        /// </summary>
        public UIDialogBase GetChildDialog(string name, bool show)
        {
            foreach(UIDialogBase dialog in GetComponentsInChildren<UIDialogBase>(true))
            {
                if(dialog.gameObject.name == name)
                {
                    if(show)
                    {
                        ShowDialog(name);
                    }
                    return dialog;
                }
            }
            return null;
        }
    }
}
