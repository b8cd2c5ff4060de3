using UnityEngine;
using System;

namespace Echo
{
    /// <summary>
    /// Debug page for the endless fodder spawner. It toggles spawning and edits spread and range
    /// while the game runs.
    /// </summary>
    public class DebugMenuFodderPage : DebugMenuPage
    {
        private EndlessFodderSpawner m_fodderSpawner;
        private Vector2 m_scrollPosition = Vector2.zero;

        /// <summary>
        /// Prevents a default instance of the <see cref="Echo.DebugMenuFodderPage"/> class from being created.
        /// </summary>
        protected DebugMenuFodderPage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Echo.DebugMenuFodderPage"/> class.
        /// </summary>
        /// <param name="debugMenu">Debug menu. Used for logging.</param>
        /// <param name="name">Name to display for this item in the <c>DebugMenu</c>.</param>
        public DebugMenuFodderPage(DebugMenu debugMenu, string name) : base(debugMenu, name)
        {
            // The spawner may not exist yet, so the lookup is retried from the GUI until it does.
            CustomOnGUI = new Action(CustomizedOnGUI);

            m_fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;
        }

        /// <summary>
        /// Custom GUI for the fodder page.
        /// </summary>
        private void CustomizedOnGUI()
        {
            if (m_fodderSpawner == null)
            {
                GUILayout.Label("Fodder Spawner not found.");
                m_fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;
                return;
            }

            m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

            m_fodderSpawner.SpawnFodder = GUILayout.Toggle(m_fodderSpawner.SpawnFodder, "Spawn Fodder");

            GUILayout.BeginHorizontal();
            GUILayout.Label("Spawn Spread", GUILayout.Width(125));
            // The text is rebuilt from the spawner each frame. Unparsable input is ignored and the
            // box reverts, unlike the -1000 convention on the car page.
            string spawnSpread = m_fodderSpawner.FodderSpread.ToString();
            spawnSpread = GUILayout.TextField(spawnSpread);
            float fSpawnSpread;
            if (float.TryParse(spawnSpread, out fSpawnSpread))
                m_fodderSpawner.FodderSpread = fSpawnSpread;
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Spawn Range", GUILayout.Width(125));
            string spawnRange = m_fodderSpawner.SpawnRange.ToString();
            spawnRange = GUILayout.TextField(spawnRange);
            // The parse variable from the spread field is reused here. The range gets only the
            // value parsed from its own field.
            if (float.TryParse(spawnRange, out fSpawnSpread))
                m_fodderSpawner.SpawnRange = fSpawnSpread;
            GUILayout.EndHorizontal();

            GUILayout.EndScrollView();
        }
    }
}
