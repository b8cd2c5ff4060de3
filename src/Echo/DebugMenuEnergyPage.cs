using System;
using UnityEngine;

namespace Echo
{
    /// <summary>
    /// <c>DebugMenuItem</c> subclass for adjusting the player's energy.
    /// </summary>
    public class DebugMenuEnergyPage : DebugMenuPage
    {
        /// <summary>
        /// Fetched from the service locator. It may still be null at construction, so the GUI
        /// retries.
        /// </summary>
        private GameInfo m_gameInfo;

        /// <summary>
        /// Prevents a default instance of the <see cref="Echo.DebugMenuEnergyPage"/> class from being created.
        /// </summary>
        protected DebugMenuEnergyPage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Echo.DebugMenuEnergyPage"/> class.
        /// </summary>
        /// <param name="debugMenu">Debug menu. Used for logging.</param>
        /// <param name="name">Name to display for this item in the <c>DebugMenu</c>.</param>
        public DebugMenuEnergyPage(DebugMenu debugMenu, string name) : base(debugMenu, name)
        {
            Initialize();
            CustomOnGUI = new Action(CustomizedOnGUI);
        }

        /// <summary>
        /// Initializes the service references. We need to do this in case one of them do not exist when 
        /// the constructor is called.
        /// </summary>
        private void Initialize()
        {
            m_gameInfo = EchoServiceLocator.singleton.GameInfo;
        }

        /// <summary>
        /// Custom GUI for the energy page.
        /// </summary>
        private void CustomizedOnGUI()
        {
            if (m_gameInfo == null)
            {
                GUILayout.Label("Game Info not found.");
                // Retries the lookup on every draw until the game info exists. Nothing else is
                // drawn until then.
                Initialize();
                return;
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("Energy", GUILayout.Width(100));

            // The field is rebuilt from the live value each frame. Text that doesn't parse as an
            // int is ignored, and the box goes back to the current count.
            string numLives = m_gameInfo.GetNumLives().ToString();
            numLives = GUILayout.TextField(numLives, GUILayout.Width(100));

            int numLivesInt;
            if (Int32.TryParse(numLives, out numLivesInt))
            {
                m_gameInfo.SetLives(numLivesInt);
            }

            // Refill is applied after any typed value, so in the same frame it overrides that
            // value.
            if (GUILayout.Button("Refill", GUILayout.Width(180)))
            {
                m_gameInfo.RefillLives();
            }

            GUILayout.EndHorizontal();
        }
    }
}
