/*
 * Runs as one persistent singleton that builds the game's managers and gameplay services from
 * serialized prefabs, parents each under itself and hands them out through properties. Start first
 * settles which instance survives, waits for the asset bundle manifest when one is requested, then
 * instantiates the services in a fixed order, records the screen orientation, subscribes to
 * signals and adds the state machine before emitting "Initialization Complete". Until Start
 * reaches a given step, that step's property returns null. Update polls screen shape for
 * orientation changes and advances bullet time each frame. PrepForGameRestart swaps four gameplay
 * objects for fresh copies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Echo;
using EzySlice;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Store;
using VelvaLia.Util;
using VelvaLia.Util.API;
using VelvaLia.Util.Impl;
using MiniJSON;
using UnityEngine.Advertisements;
using AssetBundles;

namespace Echo
{
	/// <summary>
	/// Any scene can hold a copy of this object. Only the first one to run Start stays, and its
	/// children survive scene loads along with it.
	/// </summary>
	public class EchoServiceLocator : MonoBehaviour
	{
		//general service locator
		public static EchoServiceLocator singleton;
		//manager prefabs
		[SerializeField] GameObject m_echoLocalizationManagerPrefab;
		/// <summary>
		/// Each prefab field must be assigned in the inspector. Start instantiates each one without
		/// a null check.
		/// </summary>
		[SerializeField] GameObject m_mainCameraPrefab;
		[SerializeField] GameObject m_gameInfoPrefab;
		[SerializeField] GameObject m_inputManagerKeyboardPrefab;
		[SerializeField] GameObject m_inputManagerIPhonePrefab;
		[SerializeField] GameObject m_debugMenuPrefab;
		[SerializeField] GameObject m_adManagerPrefab;
		[SerializeField] GameObject m_statsManagerPrefab;
		[SerializeField] GameObject m_inventoryManagerPrefab;
		/// <summary>
		/// Fields typed as a component rather than GameObject make Instantiate return the cloned
		/// component directly, so no GetComponent call is needed.
		/// </summary>
		[SerializeField] SoundManager m_soundManagerPrefab;
		[SerializeField] GameObject m_authenticationManagerPrefab;
		[SerializeField] EchoSocialManager m_socialManagerPrefab;
		[SerializeField] GameObject m_performanceManagerPrefab;
		[SerializeField] GameObject m_assetBundleManagerPrefab;
		[SerializeField] TALDEVANPoolableManager m_PoolableManager;
		[SerializeField] GameObject m_echoAnalyticsManagerPrefab;
		[SerializeField] GameObject m_echoCrashReportManagerPrefab;
		[SerializeField] FTUEManager m_ftueManagerPrefab;
		[SerializeField] GameObject m_resourceManagerPrefab;
		[SerializeField] EchoEconomyManager m_economyManagerPrefab;
		[SerializeField] EchoNotificationManager m_notificationManagerPrefab;
		[SerializeField] MissionManager m_missionManagerPrefab;

		//gameplay prefabs
		[SerializeField] GameObject m_laneBuilderPrefab;
		[SerializeField] GameObject m_aiSpawnerPrefab;
		[SerializeField] GameObject m_fodderSpawnerPrefab;
		[SerializeField] GameObject m_cameraManagerPrefab;
		[SerializeField] GameObject m_globalPrefabMapPrefab;
		[SerializeField] GameObject m_stunShockwavePrefab;

		/// <summary>
		/// Scene-specific factory, rebuilt whenever PrefabMap is assigned. It is null until the
		/// first assignment.
		/// </summary>
		IPrefabFactory m_prefabFactory;
		/// <summary>
		/// Built once in Start from the global prefab map and never replaced.
		/// </summary>
		IPrefabFactory m_globalPrefabFactory;
		EchoLocalizationManager m_locMgr;
		ISettingsManager m_settingsManager;
		CarScript m_playerCar;
		IESPInput m_input;
		GameInfo m_gameInfo;
		IHud m_inGameHud;
		CarCameraMgr m_cameraMgr;
		EchoStateMachine m_stateMachine;
		IPrefabMap m_prefabMap;
		IPrefabMap m_globalPrefabMap;
		RoadBuilder m_laneBuilder;
		EndlessFodderSpawner m_fodderSpawner;
		AiChaserSpawnerScript m_aiSpawner;
		VelvaLia.Authentication.TaldevanAuthenticationManager m_taldevanAuthenticationMgr;
		GameObject m_target;
		SpecialMeter m_specialMeter;
		AdManager m_adManager;
		StatsManager m_statsManager;
		InventoryManager m_inventoryManager;
		EchoPerformanceManager m_performanceManager;
		AssetBundleManager m_assetBundleManager;
		ResourceManager m_resourceManager;
		bool m_isFirstUpdate = true;
		/// <summary>
		/// Holds only the level's own day flag. The debug overrides in GameInfo are applied in
		/// IsDayLevel.
		/// </summary>
		bool m_isDayLevel = false;
		public SoundManager SoundManager { get; private set; }

		public enum OrientationEnum
		{
			kLandscape,
			kPortrait
		}

		/// <summary>
		/// Starts at the enum default kLandscape until Start measures the screen.
		/// </summary>
		OrientationEnum m_currentOrientation;

		public GameObject StunShockwavePrefab { get { return m_stunShockwavePrefab;  } }

		public IPrefabMap PrefabMap {
			get { return m_prefabMap; }
			// Every assignment builds a fresh factory and calls LoadStartup, even when the same
			// map is passed again. The previous factory is simply dropped.
			set {
				m_prefabMap = value;
				if (m_prefabFactory != null) {
					m_prefabFactory = null;
				}
				m_prefabFactory = new EchoPrefabFactory (m_prefabMap);
				m_prefabFactory.LoadStartup ();

			}
		}
		public bool IsDayLevel {
			// The debug menu's day or night override wins over the level's own setting.
			get { return m_gameInfo.DayLevelOverride || (m_isDayLevel && !m_gameInfo.NightLevelOverride); }
			// The getter reads the GameInfo overrides on every call, so it needs Start to have
			// created GameInfo. Example: level set to day, night override on and day override off
			// gives false. With the day override on, it gives true whatever else is set.
			set {
				m_isDayLevel = value;
			}
		}
		public IPrefabMap GlobalPrefabMap { get { return m_globalPrefabMap; } }
		public EchoLocalizationManager LocMgr { get { return m_locMgr; } }
		public IPrefabFactory PrefabFactory { get { return m_prefabFactory; } }
		public IPrefabFactory GlobalPrefabFactory { get { return m_globalPrefabFactory; } }
		public ISettingsManager SettingsManager { get { return m_settingsManager; } }
		public GameInfo GameInfo { get { return m_gameInfo; } }
		public CarScript PlayerCar { 
			get { return m_playerCar; } 
			set { m_playerCar = value; }
		}
		public IHud InGameHud { 
			get { return m_inGameHud; }
			set { m_inGameHud = value; }
		}
		public IESPInput InputManager { get { return m_input; } }

		public RoadBuilder LaneBuilder {
			get { return m_laneBuilder; }
			set { m_laneBuilder = value; }
		}

		public EndlessFodderSpawner FodderSpawner {
			get { return m_fodderSpawner; }
			set { m_fodderSpawner = value; }
		}

		public AiChaserSpawnerScript AiSpawner {
			get { return m_aiSpawner; }
			set { m_aiSpawner = value; }
		}


		public OrientationEnum Orientation { get { return m_currentOrientation; } }

		public CarCameraMgr CameraMgr {
			get { return m_cameraMgr; }
			set { m_cameraMgr = value; }
		}
		public TALDEVANPoolableManager PoolableManager { get; private set; }
		public GameObject Target { 
			get { return m_target; }
			set { m_target = value; }
		}
		public AdManager AdManager { get { return m_adManager; } }
		public StatsManager StatsManager { get { return m_statsManager; } }
		public InventoryManager InventoryManager { get { return m_inventoryManager; } }
		public EchoSocialManager SocialManager { get; private set; }
		public SpecialMeter SpecialMeter
		{
			get { return m_specialMeter; }
			set { m_specialMeter = value; }
		}
		public EchoPerformanceManager PerformanceManager { get { return m_performanceManager; } }

		public ResourceManager ResourceManager { get { return m_resourceManager; } }
	
		public VelvaLia.Authentication.TaldevanAuthenticationManager AuthenticationManager { get { return m_taldevanAuthenticationMgr; } }
		public FTUEManager FTUEManager { get; private set; }

		public EchoEconomyManager EconomyManager { get; private set; }

		public EchoNotificationManager NotificationManager { get; private set; }

		public MissionManager MissionManager { get; private set;}

		/// <summary>
		/// Runs as a coroutine. A later duplicate destroys itself and exits before creating any
		/// manager, so only one set of services exists.
		/// </summary>
		IEnumerator Start()
		{
			if (singleton == null) 
			{
				DontDestroyOnLoad(gameObject);
				singleton = this;
			}
			else if ( singleton != this)
			{
				Destroy(gameObject);
				yield break;	
			}
			
			// The source directory has to be set before Initialize, which reads it to locate the
			// manifest.
			AssetBundleManager.SetSourceAssetBundleDirectory( "/" );
			
			// Initialize may return null, and then no waiting happens. When it returns a request,
			// everything below runs on a later frame, once the manifest has loaded.
			AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
			if (request != null)
			{
				yield return StartCoroutine(request);	
			}
			
			//setup the bulletTime blend status function
			VelvaLia.Util.Impl.TALDEVANBulletTime.SetBlendCompleteCallbacks(BulletTimeBlendInCallback, BulletTimeBlendOutCallback);

			//create the game info system and get the component
			GameObject gameObj = GameObject.Instantiate(m_gameInfoPrefab);
			// GameInfo comes first. IsDayLevel reads its overrides.
			m_gameInfo = gameObj.GetComponent<GameInfo>();
			gameObj.transform.parent = transform;
			
			//localization manager
			gameObj = GameObject.Instantiate(m_echoLocalizationManagerPrefab);
			m_locMgr = gameObj.GetComponent<EchoLocalizationManager>();
			gameObj.transform.parent = transform;
			
			//get the current input manager based on the platform
			if((Application.platform == RuntimePlatform.IPhonePlayer)||(Application.platform == RuntimePlatform.Android))
			{
				// iOS and Android get the touch input manager.
				gameObj = GameObject.Instantiate(m_inputManagerIPhonePrefab);
				m_input = gameObj.GetComponent<InputManagerIPhone>();
				gameObj.transform.parent = transform;
			}
			else 
			{
				// Every other platform gets the keyboard manager, including the Unity editor,
				// because Application.platform reports the editor there.
				gameObj = GameObject.Instantiate(m_inputManagerKeyboardPrefab);
				m_input = gameObj.GetComponent<InputManagerKeyboard>();
				gameObj.transform.parent = transform;
			}
			

			PoolableManager = GameObject.Instantiate(m_PoolableManager);
			PoolableManager.transform.parent = transform;
			
			//Debug
			gameObj = GameObject.Instantiate (m_debugMenuPrefab);
			// The debug menu, analytics and crash report objects are not stored. They are
			// reachable only through this object's hierarchy.
			gameObj.transform.parent = transform;
			
			//AdManagerPrefab
			gameObj = GameObject.Instantiate (m_adManagerPrefab);
			m_adManager = gameObj.GetComponent<AdManager>();
			gameObj.transform.parent = transform;
			
			//StatsManagerPrefab
			gameObj = GameObject.Instantiate (m_statsManagerPrefab);
			m_statsManager = gameObj.GetComponent<StatsManager>();
			gameObj.transform.parent = transform;
			
			//EchoAnalyticsManagerPrefab
			gameObj = GameObject.Instantiate (m_echoAnalyticsManagerPrefab);
			gameObj.transform.parent = transform;
			
			//EchoCrashReportManagerPrefab
			gameObj = GameObject.Instantiate (m_echoCrashReportManagerPrefab);
			gameObj.transform.parent = transform;
			
			//InventoryManagerPrefab
			gameObj = GameObject.Instantiate (m_inventoryManagerPrefab);
			m_inventoryManager = gameObj.GetComponent<InventoryManager>();
			gameObj.transform.parent = transform;

			//soundManagerPrefab
			SoundManager = GameObject.Instantiate(m_soundManagerPrefab);
			SoundManager.transform.parent = transform;

			//Authentication Manager Script
			gameObj = GameObject.Instantiate(m_authenticationManagerPrefab);
			m_taldevanAuthenticationMgr = gameObj.GetComponent<VelvaLia.Authentication.TaldevanAuthenticationManager>();
			gameObj.transform.parent = transform;

			//Social Manager Script
			SocialManager = GameObject.Instantiate(m_socialManagerPrefab);
			SocialManager.transform.parent = transform;

			//Performance Manager Script
			gameObj = GameObject.Instantiate(m_performanceManagerPrefab);
			m_performanceManager = gameObj.GetComponent<EchoPerformanceManager>();
			gameObj.transform.parent = transform;
			
			//Asset Bundle Manager Script
			gameObj = GameObject.Instantiate(m_assetBundleManagerPrefab);
			// This instance is kept only in a private field. Other code reaches the asset bundle
			// manager through its static methods, as Start does above.
			m_assetBundleManager = gameObj.GetComponent<AssetBundleManager>();
			gameObj.transform.parent = transform;

			//resource manager
			gameObj = GameObject.Instantiate(m_resourceManagerPrefab);
			m_resourceManager = gameObj.GetComponent<ResourceManager>();
			gameObj.transform.parent = transform;

			//economy manager
			EconomyManager = GameObject.Instantiate(m_economyManagerPrefab);
			EconomyManager.transform.parent = transform;

			NotificationManager = GameObject.Instantiate(m_notificationManagerPrefab);
			NotificationManager.transform.parent = transform;

			MissionManager = GameObject.Instantiate(m_missionManagerPrefab);
			MissionManager.transform.parent = transform;

			//gameplay prefabs
			gameObj = GameObject.Instantiate(m_aiSpawnerPrefab);
			m_aiSpawner = gameObj.GetComponent<AiChaserSpawnerScript>();
			gameObj.transform.parent = transform;

			gameObj = GameObject.Instantiate(m_fodderSpawnerPrefab);
			m_fodderSpawner = gameObj.GetComponent<EndlessFodderSpawner>();
			gameObj.transform.parent = transform;

			//lane builder
			gameObj = GameObject.Instantiate(m_laneBuilderPrefab);
			m_laneBuilder = gameObj.GetComponent<RoadBuilder>();
			gameObj.transform.parent = transform;

			//camera manager
			gameObj = GameObject.Instantiate(m_cameraManagerPrefab);
			m_cameraMgr = gameObj.GetComponent<CarCameraMgr>();
			gameObj.transform.parent = transform;
			
			gameObj = GameObject.Instantiate(m_globalPrefabMapPrefab);
			// The PrefabMap component is stored through the IPrefabMap interface.
			m_globalPrefabMap = gameObj.GetComponent<PrefabMap>();
			gameObj.transform.parent = transform;
			// Unlike the PrefabMap setter, this factory is not given a LoadStartup call here.
			m_globalPrefabFactory = new EchoPrefabFactory (m_globalPrefabMap);

			//ftue manager
			FTUEManager = GameObject.Instantiate(m_ftueManagerPrefab);
			FTUEManager.transform.parent = transform;

			//set this up
			if(Screen.width > Screen.height)
			{
				//we've started in landscape mode
				m_currentOrientation = OrientationEnum.kLandscape;
			}
			else
			{
				//started in portrait mode
				m_currentOrientation = OrientationEnum.kPortrait;
			}

			//signals
			EchoSignalManager.Instance.SubscribeToSignal<string>("LoadLevel", LoadLevel);
			// LoadLevel is subscribed before the state machine exists and before the trigger is
			// emitted. A LoadLevel signal sent while handling "Initialization Complete" therefore
			// already reaches this object.
			m_stateMachine = gameObject.AddComponent<EchoStateMachine>();
			// The string is the trigger name the state machine acts on, so it must match the name
			// used by its transitions.
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Initialization Complete");

			// Both a restart and a stop rebuild the gameplay objects the same way.
			EchoSignalManager.Instance.SubscribeToSignal("PrepForGameRestart", PrepForGameRestart);
			EchoSignalManager.Instance.SubscribeToSignal("StopGame", PrepForGameRestart);
		}
		
		/// <summary>
		/// Update can run while Start is still waiting on the manifest. In that case
		/// m_currentOrientation still holds kLandscape, so a portrait screen emits one
		/// OrientationChanged. A square screen counts as portrait.
		/// </summary>
		void Update()
		{	
			//check for orientation change
			if(Screen.width > Screen.height)
			{
				//landscape
				//check for chage
				if(m_currentOrientation == OrientationEnum.kPortrait)
				{
					m_currentOrientation = OrientationEnum.kLandscape;
					// The signal is emitted only on a change, not every frame.
					EchoSignalManager.Instance.EmitSignal<OrientationEnum>("OrientationChanged", m_currentOrientation);
				}
				
			}
			else
			{
				//portrait
				//check for change
				if(m_currentOrientation == OrientationEnum.kLandscape)
				{
					m_currentOrientation = OrientationEnum.kPortrait;
					EchoSignalManager.Instance.EmitSignal<OrientationEnum>("OrientationChanged", m_currentOrientation);
				}
			}

			// Bullet time is advanced once per frame here. The blend callbacks registered in Start
			// turn its completion into signals.
			TALDEVANBulletTime.Update();
		}
		
		void LoadLevel(string levelName)
		{
			// A single-mode load replaces the open scenes. This object and its children remain
			// because of DontDestroyOnLoad.
			SceneManager.LoadScene(levelName);
		}

		void BulletTimeBlendInCallback()
		{
			// Listeners wait for this signal to know the blend into bullet time has finished.
			EchoSignalManager.Instance.EmitSignal("BulletTimeInComplete");
		}

		void BulletTimeBlendOutCallback()
		{
			// Same as above, for the blend back out of bullet time.
			EchoSignalManager.Instance.EmitSignal("BulletTimeOutComplete");
		}

		/// <summary>
		/// Requires Start to have created all four objects, since each old one is dereferenced
		/// first. Each field points at the new instance before the method returns. The player car,
		/// HUD and target are left untouched.
		/// </summary>
		public void PrepForGameRestart()
		{
			//kill off old stuff
			//the AI spawner
			TALDEVANGameObject.Exterminate(m_aiSpawner.gameObject, 0.0f);
			GameObject gameObj = GameObject.Instantiate(m_aiSpawnerPrefab);
			m_aiSpawner = gameObj.GetComponent<AiChaserSpawnerScript>();
			gameObj.transform.parent = transform;

			//lane builder
			TALDEVANGameObject.Exterminate(m_laneBuilder.gameObject, 0.0f);
			gameObj = GameObject.Instantiate(m_laneBuilderPrefab);
			m_laneBuilder = gameObj.GetComponent<RoadBuilder>();
			gameObj.transform.parent = transform;

			//fodder spawner
			TALDEVANGameObject.Exterminate(m_fodderSpawner.gameObject, 0.0f);
			gameObj = GameObject.Instantiate(m_fodderSpawnerPrefab);
			m_fodderSpawner = gameObj.GetComponent<EndlessFodderSpawner>();
			gameObj.transform.parent = transform;

			//camera Manager
			TALDEVANGameObject.Exterminate(m_cameraMgr.gameObject, 0.0f);
			gameObj = GameObject.Instantiate(m_cameraManagerPrefab);
			m_cameraMgr = gameObj.GetComponent<CarCameraMgr>();
			gameObj.transform.parent = transform;
		}

		public GameObject InstantiateOneShotPrefab(GameObject _prefab, Transform _parent, Vector3 _position)
		{
			// The copy is activated even when the prefab is stored inactive.
			GameObject newObject = GameObject.Instantiate(_prefab);
			newObject.SetActive(true);
			// SetParent keeps the world position here, and localPosition then overrides it, so
			// _position is relative to _parent. With a null parent, _position becomes a world
			// position. The caller owns the returned object, which is not tracked here.
			newObject.transform.SetParent(_parent);
			newObject.transform.localPosition = _position;
			return newObject;
		}
	}
}
