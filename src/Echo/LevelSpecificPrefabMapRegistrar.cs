/*
 * Sets up and restarts a level. It selects a game mode and publishes that mode's PrefabMap to the
 * service locator. Then it spawns the player car and a rear cleanup trigger through the prefab
 * factory, and calls StartUp on the lane builder, fodder spawner, AI spawner, camera manager and
 * performance manager. Awake publishes the first mode's PrefabMap before Start spawns anything
 * from it. Signal handlers for revive, mode change, restart prep, start and stop are added in
 * Start and removed in OnDestroy. Changing to a mode with a different PrefabMap tears down and
 * rebuilds the player and those systems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
    public class LevelSpecificPrefabMapRegistrar : MonoBehaviour
    {
        /// <summary>
        /// Awake reads index 0, so the list must not be empty, and the first root needs a PrefabMap
        /// component.
        /// </summary>
        [SerializeField]
        private List<GameMode> m_gameModes;
        [SerializeField]
        private string m_startingWeaponId = "homingWeapon";
        [SerializeField]
        private int m_startingWeaponAmount = 30;

        /// <summary>
        /// Kept so that PrepForGameRestart can exterminate the current trigger before spawning a
        /// new one.
        /// </summary>
        private GameObject m_playerRearCleanupTrigger;

        /// <summary>
        /// Pairs a mode ID with the root object whose PrefabMap and active state represent that
        /// mode.
        /// </summary>
        [System.Serializable]
        private class GameMode
        {
            [SerializeField]
            private string m_id;
            [SerializeField]
            private GameObject m_root;

            public string ID
            {
                get { return m_id; }
                set { m_id = value; }
            }

            public GameObject Root
            {
                get { return m_root; }
                set { m_root = value; }
            }
        }

        private void Awake()
        {
            // Runs before any Start, so every spawn in Start uses the first mode's map.
            EchoServiceLocator.singleton.PrefabMap = m_gameModes[0].Root.GetComponent<PrefabMap>();
        }

        // Use this for initialization
        private IEnumerator Start()
        {
            // Start returns an IEnumerator but ends with yield break, so the whole setup runs in
            // the first frame. The same sequence is repeated in PrepForGameRestart.
            createPlayer();
            m_playerRearCleanupTrigger = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Startup", "Player Rear Cleanup Trigger", Vector3.zero);
            EchoServiceLocator.singleton.LaneBuilder.StartUp();
            EchoServiceLocator.singleton.FodderSpawner.StartUp();
            EchoServiceLocator.singleton.AiSpawner.StartUp();
            EchoServiceLocator.singleton.CameraMgr.StartUp();
            EchoServiceLocator.singleton.PerformanceManager.StartUp();

            // Subscribed only after startup, so handlers such as PrepForGameRestart can rely on
            // PlayerCar and the trigger already existing.
            EchoSignalManager.Instance.SubscribeToSignal("Revive", OnRevive);
            EchoSignalManager.Instance.SubscribeToSignal<string>("SetGameMode", SetGameMode);
            EchoSignalManager.Instance.SubscribeToSignal("PrepForGameRestart", PrepForGameRestart);
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.SubscribeToSignal("StopGame", StopGame);

            yield break;
        }

        public void OnDestroy()
        {
            EchoSignalManager.Instance.UnsubscribeToSignal("Revive", OnRevive);
            EchoSignalManager.Instance.UnsubscribeToSignal<string>("SetGameMode", SetGameMode);
            EchoSignalManager.Instance.UnsubscribeToSignal("PrepForGameRestart", PrepForGameRestart);
            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", StopGame);
        }

        public void SetGameMode(string gameModeId)
        {
            // An unknown ID gives null, and then nothing changes and "GameModeChanged" is not
            // emitted.
            GameMode mode = m_gameModes.Find(x => x.ID == gameModeId);
            if (mode != null)
            {
                // Deactivates every root and then activates the chosen one, so only one root is
                // active afterwards, even when the mode was already current.
                for (int i = 0; i < m_gameModes.Count; i++)
                {
                    m_gameModes[i].Root.SetActive(false);
                }
                mode.Root.SetActive(true);
                EchoServiceLocator.singleton.GameInfo.GameMode = mode.ID;
                PrefabMap p = mode.Root.GetComponent<PrefabMap>();
                // A rebuild happens only when the PrefabMap actually changes. Switching between
                // modes that share a map just toggles the roots and emits the signal.
                if (EchoServiceLocator.singleton.PrefabMap != p)
                {
                    EchoServiceLocator.singleton.PrefabMap = p;
                    PrepForGameRestart();
                }
                EchoSignalManager.Instance.EmitSignal<string>("GameModeChanged", mode.ID);
            }
        }

        /// <summary>
        /// Hands the player the starting weapon. With the defaults that is "homingWeapon", passed
        /// as both IDs, with 30 ammo.
        /// </summary>
        public void StartGame()
        {
            // We just got this for now - so we have something
            EchoSignalManager.Instance.EmitSignal<string, string, int>("kChangeWeapAmmoType", m_startingWeaponId, m_startingWeaponId, m_startingWeaponAmount);
        }

        public void StopGame()
        {
        }

        /// <summary>
        /// Requires PlayerCar and the trigger from an earlier createPlayer. It removes both with
        /// zero delay, then repeats the Start spawning and StartUp sequence.
        /// </summary>
        public void PrepForGameRestart()
        {
            TALDEVANGameObject.Exterminate(EchoServiceLocator.singleton.PlayerCar.gameObject, 0);
            TALDEVANGameObject.Exterminate(m_playerRearCleanupTrigger, 0);
            createPlayer();
            m_playerRearCleanupTrigger = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Startup", "Player Rear Cleanup Trigger", Vector3.zero);
            EchoServiceLocator.singleton.LaneBuilder.StartUp();
            EchoServiceLocator.singleton.FodderSpawner.StartUp();
            EchoServiceLocator.singleton.AiSpawner.StartUp();
            EchoServiceLocator.singleton.CameraMgr.StartUp();
            EchoServiceLocator.singleton.PerformanceManager.StartUp();
        }

        /// <summary>
        /// Reactivates the current car, resets its health, and places it at x 0, y 0 and the
        /// GameInfo PlayerZ. It then points the camera at the car again.
        /// </summary>
        public void OnRevive()
        {
            EchoServiceLocator.singleton.PlayerCar.gameObject.SetActive(true);

            var healthComp = EchoServiceLocator.singleton.PlayerCar.gameObject.GetComponent<HealthComp>();
            healthComp.ResetHealth();

            Vector3 startingPos = new Vector3(0f, 0f, EchoServiceLocator.singleton.GameInfo.PlayerZ);     
            EchoServiceLocator.singleton.PlayerCar.gameObject.transform.position = startingPos;
            EchoServiceLocator.singleton.CameraMgr.SetTarget( EchoServiceLocator.singleton.PlayerCar.gameObject );
        }

        /// <summary>
        /// Chooses the car from the GameInfo "PlayerCar" item, defaulting to "Spectre". If the
        /// factory returns null, a "Spectre" is spawned without skin or color. Otherwise the skin
        /// comes from "LastCarSkins" under "&lt;car&gt;_lastskin", with null or empty meaning
        /// "Default".
        /// </summary>
        private void createPlayer()
        {
            string tempPlayerCar = string.Empty;
            if (!EchoServiceLocator.singleton.GameInfo.GetInfoItem( "PlayerCar", out tempPlayerCar ))
            {
                tempPlayerCar = "Spectre";
            }

            GameObject playerCarGo = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Player Cars", tempPlayerCar, Vector3.zero);
            if (playerCarGo == null)
            {
                // Probably a debug issue - backup
                playerCarGo = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Player Cars", "Spectre", Vector3.zero);
            } else {
                // Get the skin on the car
                string tempCarSkin = string.Empty;
                tempCarSkin = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("LastCarSkins", tempPlayerCar + "_lastskin");
                if (tempCarSkin == null || tempCarSkin == string.Empty) { tempCarSkin = "Default"; }

                // Apply the skin color
                PlayerSkinController psk = playerCarGo.GetComponent<PlayerSkinController>();
                if (psk != null) { psk.SetSkin(tempCarSkin); }

                // if key not in dictionary -- if it's default, we won't have a dictionary entry.
                SkinManifest sm = psk != null ? psk.GetSkinManifest( tempCarSkin ) : null;
                if (sm != null)
                {
                    // For example, car "Spectre" with a manifest CodeName "Red" gives the key
                    // "Spectre_skm_Red". Its color channels are then looked up as that key plus R,
                    // G and B.
                    string skinColorKeyName = tempPlayerCar + "_skm_" + sm.CodeName;
                    
                    Color tempColor;
                    bool colorResult = GetColorFromSkinColorKey(skinColorKeyName, out tempColor);
                    if (colorResult) { psk.SetSkinColor(tempColor); }
                }
            }

            // Get the CarScript
            CarScript cs = playerCarGo.GetComponent<CarScript>();
            // Other systems fetch the player car through the locator, so this must be set before
            // PrepForGameRestart or OnRevive run.
            EchoServiceLocator.singleton.PlayerCar = cs;    // tell ESL where to find it.

            var carBody = playerCarGo.GetComponent<Rigidbody>();
            // Enables physics on the spawned car. The NavBrain is switched on and PlayerDyn off
            // below, and the speed is fixed at 75.
            carBody.isKinematic = false;

            // Finally - make sure the NavBrain is turned on.
            AiNavBrain nb = playerCarGo.GetComponent<AiNavBrain>();
            if (nb)
            {
                nb.enabled = true;
            }

            PlayerDyn pd = playerCarGo.GetComponent<PlayerDyn>();
            pd.enabled = false;

            cs.Speed = 75f;
        }

        /// <summary>
        /// Reads the "CarColors" entries key+"R", key+"G" and key+"B" in that order. A null entry
        /// returns false at once, even if earlier channels were already written into _color. An
        /// empty entry leaves that channel at white's 1. The result is true if any channel was
        /// parsed. Example: R "0.5", G "", B "0.2" gives (0.5, 1, 0.2) and true. float.Parse throws
        /// on text that is not a number in the current culture.
        /// </summary>
        public bool GetColorFromSkinColorKey(string _key, out Color _color)
        {
            _color = Color.white;
            bool returnValue = false;

            // Get R value
            string tempColorValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("CarColors", _key + "R" );
            if (tempColorValue == null) { return false; }        // Doesn't exist at all in the dictionary
            if (tempColorValue != string.Empty)
            {
                _color.r = float.Parse(tempColorValue);
                returnValue = true;
            }

            // Get G value
            tempColorValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("CarColors", _key + "G" );
            if (tempColorValue == null) { return false; }        // Doesn't exist at all in the dictionary
            if (tempColorValue != string.Empty)
            {
                _color.g = float.Parse(tempColorValue);
                returnValue = true;
            }

            // Get B value
            tempColorValue = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("CarColors", _key + "B" );
            if (tempColorValue == null) { return false; }        // Doesn't exist at all in the dictionary
            if (tempColorValue != string.Empty)
            {
                _color.b = float.Parse(tempColorValue);
                returnValue = true;
            }
            
            return returnValue;
        }
    }
}
