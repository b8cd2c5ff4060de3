/*
 * Changes game-wide settings from the debug menu: screen orientation, an FPS display,
 * half-resolution rendering, a smaller maximum frame delta, drawing of the environment, and a
 * night/day level override. Most toggles compare the returned value with a field holding the last
 * state and apply the setting only when it changes, so these fields, not the engine, decide what
 * is shown. The environment toggle instead reads the LaneBuilder's state and sets it on every
 * pass. The constructor needs an FPSDisplay on the debug menu's GameObject and makes its enabled
 * state match m_displayFPS.
 */
using System;
using UnityEngine;

namespace Echo
{
    public class DebugMenuGameConfigPage : DebugMenuPage
    {
        /// <summary>
        /// The &lt;&lt; and &gt;&gt; buttons step through this enum by arithmetic on its values
        /// (None 0, Night 1, Day 2) and wrap at both ends, so the order of the members is the cycle
        /// order.
        /// </summary>
        public enum LevelTypeOverride
        {
            None,
            Night,
            Day,
        }

        /// <summary>
        /// Starts true and is not read from Screen.orientation, so the first toggle shows landscape
        /// whatever the current orientation is.
        /// </summary>
        private bool m_isLandscape = true;
        private bool m_displayFPS = false;
        private bool m_renderHalfRes = false;
        private LevelTypeOverride m_levelTypeOverride = LevelTypeOverride.None;
        private bool m_debugMaxDeltaTime = false;
        private FPSDisplay m_fpsDisplay;

        protected DebugMenuGameConfigPage()
        {
        }

        public DebugMenuGameConfigPage(DebugMenu debugMenu, string name) : base(debugMenu, name)
        {
            CustomOnGUI = new Action(CustomizedOnGUI);
            // The debug menu's GameObject must carry an FPSDisplay; the next line uses the result
            // with no null check.
            m_fpsDisplay = debugMenu.gameObject.GetComponent<FPSDisplay>();

            m_fpsDisplay.enabled = m_displayFPS;
        }

        private void CustomizedOnGUI()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Game Play Mode", GUILayout.Width(125));
            bool isLandscape = GUILayout.Toggle(m_isLandscape, "Landscape mode");
            // The orientation is written only on a change: LandscapeLeft when checked, Portrait
            // when cleared.
            if (isLandscape != m_isLandscape)
            {
                m_isLandscape = isLandscape;

                if (m_isLandscape)
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                } else
                {
                    Screen.orientation = ScreenOrientation.Portrait;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Empty, GUILayout.Width(125));
            bool displayFPS = GUILayout.Toggle(m_displayFPS, "Display FPS");
            if (displayFPS != m_displayFPS)
            {
                m_displayFPS = displayFPS;
                m_fpsDisplay.enabled = m_displayFPS;
            }
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Empty, GUILayout.Width(125));
            bool renderHalfRes = GUILayout.Toggle(m_renderHalfRes, "Render Half Res");
            if (renderHalfRes != m_renderHalfRes)
            {
                m_renderHalfRes = renderHalfRes;
                // A divisor of 2 when half resolution is on, 1 when it is off.
                EchoServiceLocator.singleton.PerformanceManager.ResolutionDivisor = m_renderHalfRes ? 2 : 1;
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Empty, GUILayout.Width(125));
            bool debugMaxDeltaTime = GUILayout.Toggle(m_debugMaxDeltaTime, "MaxDeltaTime = 1/60 for debug");
            if (debugMaxDeltaTime != m_debugMaxDeltaTime)
            {
                m_debugMaxDeltaTime = debugMaxDeltaTime;
                // 1/60, about 0.0167 s, when on; 0.1 s when off, whatever the value was before the
                // first toggle.
                Time.maximumDeltaTime = m_debugMaxDeltaTime ? 1f / 60f : 0.1f;
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            // There is no stored field for this toggle: it shows isActiveAndEnabled and passes the
            // result to SetActive on every pass.
            bool drawEnvironment = EchoServiceLocator.singleton.LaneBuilder.isActiveAndEnabled;
            bool bDrawEnvironment = GUILayout.Toggle(drawEnvironment, "Draw Environment");
            EchoServiceLocator.singleton.LaneBuilder.gameObject.SetActive(bDrawEnvironment);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Night/Day Override", GUILayout.Width(125));
            if (GUILayout.Button("<<", GUILayout.Width(30)))
            {
                // Decrementing None gives -1, which the check below wraps to Day.
                m_levelTypeOverride--;
                if (m_levelTypeOverride < 0)
                {
                    m_levelTypeOverride = LevelTypeOverride.Day;
                }
                
                // Choosing None clears both override flags.
                if (m_levelTypeOverride == LevelTypeOverride.Day)
                {
                    // Each branch sets both flags, so at most one of DayLevelOverride and
                    // NightLevelOverride is ever true after a click.
                    EchoServiceLocator.singleton.GameInfo.DayLevelOverride = true;
                    EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
                } else if (m_levelTypeOverride == LevelTypeOverride.Night)
                {
                    EchoServiceLocator.singleton.GameInfo.NightLevelOverride = true;
                    EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
                } else
                {
                    EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
                    EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
                }
            }                
            if (GUILayout.Button(">>", GUILayout.Width(30)))
            {
                // Incrementing Day gives 3, past the last member, so it wraps to None; the flag
                // updates below match the ones for the << button.
                m_levelTypeOverride++;
                if (m_levelTypeOverride > LevelTypeOverride.Day)
                {
                    m_levelTypeOverride = LevelTypeOverride.None;
                }
                
                if (m_levelTypeOverride == LevelTypeOverride.Day)
                {
                    EchoServiceLocator.singleton.GameInfo.DayLevelOverride = true;
                    EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
                } else if (m_levelTypeOverride == LevelTypeOverride.Night)
                {
                    EchoServiceLocator.singleton.GameInfo.NightLevelOverride = true;
                    EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
                } else
                {
                    EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
                    EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
                }
            }            
            // The content color is saved and restored so that only the label showing the current
            // override is drawn in yellow.
            Color origColor = GUI.contentColor;
            GUI.contentColor = Color.yellow;
            GUILayout.Label("     " + m_levelTypeOverride.ToString(), GUILayout.Width(125));
            GUI.contentColor = origColor;
            GUILayout.EndHorizontal();

        }

    }
}
