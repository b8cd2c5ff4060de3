/*
 * Spawns waves of enemy AI during a run and keeps the player's target on one of them. StartGame
 * picks the first wave from the experience level and the run clock. Once m_spawnNextWave is set
 * and more than 3 seconds have run, Update makes that pick the current wave, picks the following
 * one, and rerolls for road layout and repeated boss types. It then feeds out the cars: bosses and
 * copters one at a time, Behemoths by replacing fodder cars, and the rest from behind the player.
 * SmartAiDied counts deaths and sets the flag, or a delay timer, that starts the next wave.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Must be given StartUp before the StartGame signal, because Update uses the fodder spawner
	/// that only StartUp fetches.
	/// </summary>
	public class AiChaserSpawnerScript : MonoBehaviour
	{
		/// <summary>
		/// One possible wave in a set. The wave count comes from Random.Range(m_min, m_max), whose
		/// upper bound is exclusive, so 2 and 5 give 2, 3 or 4 cars. Boss and copter waves ignore
		/// the range and spawn one.
		/// </summary>
		[Serializable]
		public class WaveDef
		{
			public AiType m_type;
			public int m_min;
			public int m_max;
		}
		
		/// <summary>
		/// One step of the difficulty ramp. m_time is how many seconds the set lasts in the ramp.
		/// m_expMin is the experience level needed to start the ramp at this set, and the sets must
		/// be listed in rising m_expMin for the start scan to work.
		/// </summary>
		[Serializable]
		public class WaveSet
		{
			public float m_time;
			public int m_expMin;
			public int m_expMax;
			public List<WaveDef> m_waveDefs = new List<WaveDef>();
		}
		
		/// <summary>
		/// MaxTypes doubles as the "no override" value for m_SpawnOverride.
		/// </summary>
		public enum AiType
		{
			Chaser = 0,     	// This block should not be reordered because it is the same order of the spawned cars 
			Buzzer,				// This block should not be reordered because it is the same order of the spawned cars 
			Dropper,			// This block should not be reordered because it is the same order of the spawned cars 
			Copter,
			Random,
			Behemoth,
			BossCream,
			BossGhost,
			Chaser2,     	// This block should not be reordered because it is the same order of the spawned cars 
			Buzzer2,				// This block should not be reordered because it is the same order of the spawned cars 
			Dropper2,			// This block should not be reordered because it is the same order of the spawned cars 
			Random2,
			BossJet,
			MaxTypes
		}

		List<AiFormationGroup> m_formationGroups = new List<AiFormationGroup>();
		
		/// <summary>
		/// Any value other than MaxTypes replaces both the current and the next type on every wave.
		/// </summary>
		public AiType m_SpawnOverride = AiType.MaxTypes; 
		/// <summary>
		/// When false, Update returns at once, which also stops the per-frame target sorting.
		/// </summary>
		public bool m_SpawnAi = true; 
		/// <summary>
		/// Type of the wave that last began. It is written only after the reroll checks, so those
		/// checks compare against the wave before. It starts as Chaser, the enum's zero value.
		/// </summary>
		AiType m_prevTypeSpawned;
		
		public List<WaveSet> m_waveSets = new List<WaveSet>();
		
		/// <summary>
		/// Type of the wave being fed out. createSmartAi can rewrite it when a Random or Random2
		/// wave resolves to a concrete car.
		/// </summary>
		AiType m_typeToSpawn;
		/// <summary>
		/// Type of the upcoming wave. createSmartAi reads it to lower hazards early, and
		/// SmartAiDied reads it to decide when the next wave may start.
		/// </summary>
		AiType m_nextTypeToSpawn;

		public int m_CurrentExpLevel;
	    public int m_CurrentWaveRampIndex;
		/// <summary>
		/// Whole seconds of m_timeSinceStart, truncated before this frame's time is added.
		/// </summary>
		public int m_CurrentRunTime;

		CarScript playerCar;

		EndlessFodderSpawner m_fodderSpawner;

		/// <summary>
		/// A Behemoth replaces a fodder car every second fodder car spawned.
		/// </summary>
		int m_numCarsBetweenHotSwapAi = 2;
		
		/// <summary>
		/// Live AI cars, reordered every frame by separation distance; index 0 has the smallest
		/// separation.
		/// </summary>
		List<GameObject> m_aiCars;
		
		WaveSet m_curWaveSet;
		WaveDef m_curWaveDef;
		
		WaveSet m_nextWaveSet;
		WaveDef m_nextWaveDef;
		
		/// <summary>
		/// m_spawnNextWave is the trigger Update consumes to begin a wave. The to-spawn, spawned
		/// and alive counters are what SmartAiDied and Update share to track its progress.
		/// </summary>
		bool m_inGame = false;
		bool m_spawnNextWave = false;
		int m_numSmartAiToSpawn = 0;
		int m_numSmartAiSpawned = 0;
		int m_numSmartAiAlive = 0;
		int m_totalWavesSpawned = 0;
		
		float m_timeSinceStart = 0f;
		
		/// <summary>
		/// Fodder count at which the next Behemoth swap happens.
		/// </summary>
		int m_nextHotSwapAiSpawnIndex = 0;
	
		/// <summary>
		/// A car spawned behind the player is added only after the player's z has moved more than
		/// 40 past the last such spawn. The last spawn starts at 0, so the first one needs z above
		/// 40.
		/// </summary>
		float m_distanceBetweenSpawnBehindAi = 40f;
		float m_lastDistanceOfSpawnBehindAi;
		
		/// <summary>
		/// Seconds left before the next wave is triggered; zero or less means no delay is pending.
		/// </summary>
		float m_waveDelayTimer = 0;

		public List<GameObject> AiCars {
			get { return m_aiCars; }
		}

		public AiType CurrentSpawnType
		{
			get { return m_typeToSpawn; }
		}

		public int NumAiWavesSpawned
		{
			get { return m_totalWavesSpawned; }
		}

		/// <summary>
		/// Restarts the clock the ramp uses, so the next pick falls back to the set at the
		/// experience start index.
		/// </summary>
		public void ResetTimeSinceStart()
		{
			m_timeSinceStart = 0f;
		}

		void Awake()
		{
			m_aiCars = new List<GameObject>();
		}
		
		/// <summary>
		/// Caches services, sets the wave trigger so the first wave starts once the game runs, and
		/// subscribes to the start and stop signals.
		/// </summary>
		public void StartUp ()
		{
			playerCar = EchoServiceLocator.singleton.PlayerCar;
			m_fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;
			m_CurrentExpLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem ("kExpLevel");
			
			m_spawnNextWave = true;
		
			EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGame);
			EchoSignalManager.Instance.SubscribeToSignal("StopGame", StopGame);

			m_prevSpawnFodder = EchoServiceLocator.singleton.FodderSpawner.SpawnFodder;
		}

		/// <summary>
		/// Unsubscribing keeps the signal manager from calling into a destroyed component.
		/// </summary>
		void OnDestroy()
		{
			m_aiCars.Clear ();
			
			EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGame);
			EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", StopGame);
		}
		
		/// <summary>
		/// Precomputes the first wave into the "next" slots; Update moves it to "current" on its
		/// first wave trigger.
		/// </summary>
		void StartGame()
		{
			m_inGame = true;
			playerCar = EchoServiceLocator.singleton.PlayerCar;
			m_typeToSpawn = AiType.Chaser;
			m_timeSinceStart = 0f;
			
			CalculateWaveDefBasedOnRunTimeAndExperience(out m_nextWaveSet, out m_nextWaveDef);
		}

		/// <summary>
		/// Only stops spawning and targeting; counters, timers and live cars are left as they are.
		/// </summary>
		void StopGame()
		{
			m_inGame = false;
		}

		/// <summary>
		/// Returns the last set whose m_expMin the player has reached, stopping at the first set
		/// above it. With m_expMin values 0, 5 and 10 and level 7, it returns 1. If even the first
		/// set is above the level, it returns 0.
		/// </summary>
		int GetWaveStartIndexBasedOnExperience()
		{
			int playerExperienceLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem ("kExpLevel");
				
			int waveStartIndex = 0;
			for (int i=0; i < m_waveSets.Count; i++)
			{
				if (playerExperienceLevel >= m_waveSets[i].m_expMin )
				{	
					waveStartIndex=i;
				}
				else
				{
					break;
				}
			}
			
			m_CurrentExpLevel = playerExperienceLevel;
			
			return waveStartIndex;
		}
		
		/// <summary>
		/// Needs at least one set, and the chosen set must have at least one WaveDef, or the list
		/// indexing throws.
		/// </summary>
		void CalculateWaveDefBasedOnRunTimeAndExperience(out WaveSet _waveSet, out WaveDef _waveDef)
		{
			int waveStartIndex = GetWaveStartIndexBasedOnExperience();
			
			// Kept when the run time is past every set from the start index.
			int waveRampIndex = m_waveSets.Count - 1;
		
			float totalTime = 0f;
			// Adds up set durations from the starting set until the run time falls inside one. For
			// example, with times 30 and 60 from the start index, a run time of 45 picks the
			// second set. If the run time is past them all, the last set is kept.
			for (int i=waveStartIndex; i < m_waveSets.Count; i++)
			{
				WaveSet waveSet = m_waveSets[i];
				totalTime += waveSet.m_time;
				if ( m_timeSinceStart < totalTime )
				{
					waveRampIndex = i;
					break;
				}
			}
			
			int numWavesInSet = m_waveSets[waveRampIndex].m_waveDefs.Count;
			// Integer Range excludes the upper bound, so the index is always valid for a non-empty
			// set.
			int randomWaveIndex = UnityEngine.Random.Range(0, numWavesInSet);
			
			_waveSet = m_waveSets[waveRampIndex];
			// Rerolls until the pick differs from the last boss or helicopter type, so the same
			// one never comes twice in a row. If every entry in the set has the type just spawned,
			// the pick is kept.
			while ( ((m_prevTypeSpawned == AiType.BossCream && _waveSet.m_waveDefs[randomWaveIndex].m_type == AiType.BossCream) 
			       || (m_prevTypeSpawned == AiType.BossGhost && _waveSet.m_waveDefs[randomWaveIndex].m_type == AiType.BossGhost)
			       || (m_prevTypeSpawned == AiType.BossJet && _waveSet.m_waveDefs[randomWaveIndex].m_type == AiType.BossJet)
			       || (m_prevTypeSpawned == AiType.Copter && _waveSet.m_waveDefs[randomWaveIndex].m_type == AiType.Copter))
			       && _waveSet.m_waveDefs.Exists(d => d.m_type != m_prevTypeSpawned))
			{
				randomWaveIndex = UnityEngine.Random.Range(0, numWavesInSet);
			}
			_waveDef = _waveSet.m_waveDefs[randomWaveIndex];
	        
	        m_CurrentWaveRampIndex = waveRampIndex;
		}
		
		/// <summary>
		/// Also replaces m_curWaveDef, so the wave count Update draws afterwards comes from the new
		/// pick's range.
		/// </summary>
		AiType PickAnotherWaveOutOfCurrentSet()
		{
			int numWavesInSet = m_curWaveSet.m_waveDefs.Count;
			int randomWaveIndex = UnityEngine.Random.Range(0, numWavesInSet);
			
			// Same rule as the pick for the next wave, applied to the current set. A set made only
			// of the last spawned boss or copter type keeps its pick.
			while ( ((m_prevTypeSpawned == AiType.BossCream && m_curWaveSet.m_waveDefs[randomWaveIndex].m_type == AiType.BossCream) 
			       || (m_prevTypeSpawned == AiType.BossGhost && m_curWaveSet.m_waveDefs[randomWaveIndex].m_type == AiType.BossGhost)
			       || (m_prevTypeSpawned == AiType.BossJet && m_curWaveSet.m_waveDefs[randomWaveIndex].m_type == AiType.BossJet)
			       || (m_prevTypeSpawned == AiType.Copter && m_curWaveSet.m_waveDefs[randomWaveIndex].m_type == AiType.Copter))
			       && m_curWaveSet.m_waveDefs.Exists(d => d.m_type != m_prevTypeSpawned))
			{   
				randomWaveIndex = UnityEngine.Random.Range(0, m_curWaveSet.m_waveDefs.Count);
			}
			
			m_curWaveDef = m_curWaveSet.m_waveDefs[randomWaveIndex];
			return m_curWaveDef.m_type;
		}

		/// <summary>
		/// Acts only when the previous wave was a boss or a copter. Rerolls draw from the whole
		/// current set without repeating the road layout check, and they update m_curWaveDef along
		/// with the type.
		/// </summary>
		void EnsureNoTwoBaddiesInARow()
		{
			if ( m_prevTypeSpawned == AiType.BossCream 
			    || m_prevTypeSpawned == AiType.BossGhost 
			    || m_prevTypeSpawned == AiType.BossJet 
			    || m_prevTypeSpawned == AiType.Copter )
			{
				// After a boss or copter, a Behemoth is also refused, though Behemoth is never
				// recorded as the previous type by this rule. If the current set holds only these
				// types, the type in hand is kept.
				while ( (m_typeToSpawn == AiType.BossCream 
				       || m_typeToSpawn == AiType.BossGhost 
				       || m_typeToSpawn == AiType.BossJet
					   || m_typeToSpawn == AiType.Copter
					   || m_typeToSpawn == AiType.Behemoth)
					   && m_curWaveSet.m_waveDefs.Exists(d => d.m_type != AiType.BossCream && d.m_type != AiType.BossGhost && d.m_type != AiType.BossJet && d.m_type != AiType.Copter && d.m_type != AiType.Behemoth))
				{
					// randomly pick another from this wave.
					int randomWaveIndex = UnityEngine.Random.Range(0, m_curWaveSet.m_waveDefs.Count);
					m_curWaveDef = m_curWaveSet.m_waveDefs[randomWaveIndex];
					m_typeToSpawn = m_curWaveDef.m_type;
				}
			}
		}

		void Update ()
		{
			if ( !m_inGame || !m_SpawnAi )
				return;
			
			// Taken before this frame's deltaTime is added.
			m_CurrentRunTime = (int)m_timeSinceStart;
			
			// A pending delay set by SmartAiDied counts down here and turns into the wave trigger
			// when it runs out.
			if (m_waveDelayTimer > 0)
			{
				
				m_waveDelayTimer -= Time.deltaTime;
				if (m_waveDelayTimer <= 0)
				{
					m_spawnNextWave = true;
				}
			}
			
			m_timeSinceStart += Time.deltaTime;
			
			float playerCarZ = playerCar.transform.position.z;
			
			// The trigger stays set through the first 3 seconds and is consumed once they have
			// passed.
			if ( m_spawnNextWave && m_timeSinceStart > 3f)
			{	
				m_curWaveSet = m_nextWaveSet;
				m_curWaveDef = m_nextWaveDef;
				
				// The following wave is chosen now, from the current run time, so its type is
				// known while this wave plays.
				CalculateWaveDefBasedOnRunTimeAndExperience(out m_nextWaveSet, out m_nextWaveDef);
				
				m_nextTypeToSpawn = m_nextWaveDef.m_type;
				m_typeToSpawn = m_curWaveDef.m_type;

				m_spawnNextWave = false;
				
				if ( m_SpawnOverride != AiType.MaxTypes )
				{
					m_typeToSpawn = m_SpawnOverride;
					m_nextTypeToSpawn = m_SpawnOverride;
				}
				
				bool shouldPickAnotherWave = IsSpawnTypeIsRestrictedByCurrentBuildOut();
				
				if ( shouldPickAnotherWave )
				{
					m_nextTypeToSpawn = m_typeToSpawn;
					
					// Rerolls from the current set until the road layout allows the type. The next
					// type was saved first so the hazard checks in createSmartAi still see it. If
					// the layout blocks every type in the set (each is tried in turn as the type to
					// spawn, then the pick is put back), the pick is kept.
					while ( IsSpawnTypeIsRestrictedByCurrentBuildOut()
					       && m_curWaveSet.m_waveDefs.Exists(d => { AiType picked = m_typeToSpawn; m_typeToSpawn = d.m_type; bool allowed = !IsSpawnTypeIsRestrictedByCurrentBuildOut(); m_typeToSpawn = picked; return allowed; }) )
					{
						m_typeToSpawn = PickAnotherWaveOutOfCurrentSet();
					}
				}
				EnsureNoTwoBaddiesInARow();  
				
				if (m_typeToSpawn == AiType.BossCream 
					|| m_typeToSpawn == AiType.BossGhost
					|| m_typeToSpawn == AiType.BossJet
					|| m_typeToSpawn == AiType.Copter)
				{
					m_numSmartAiToSpawn = 1;
				}
				else
				{
					// Uses the current WaveDef's range even when an override replaced the type.
					m_numSmartAiToSpawn = UnityEngine.Random.Range(m_curWaveDef.m_min, m_curWaveDef.m_max);
				}
				
				m_prevTypeSpawned = m_typeToSpawn;
				
				m_totalWavesSpawned++;
				m_numSmartAiSpawned = 0;
				
				// With 10 fodder cars already spawned, the first Behemoth swap waits for the count
				// to reach 12.
				m_nextHotSwapAiSpawnIndex = m_fodderSpawner.NumFodderCarsSpawned + m_numCarsBetweenHotSwapAi;
			}
			
			// At most one car per frame is added here; behind-spawns are further held back by the
			// distance spacing.
			if (m_inGame && m_numSmartAiSpawned < m_numSmartAiToSpawn )
			{
				// Emitted on every frame this check passes while the boss is not yet spawned.
				if (m_typeToSpawn == AiType.BossCream || m_typeToSpawn == AiType.BossJet)
				{
					EchoSignalManager.Instance.EmitSignal("kDisplayBossBeginTitle");
				}
				
				if (m_typeToSpawn==AiType.BossCream)
				{
					Vector3 playerSpawnPosition = EchoServiceLocator.singleton.PlayerCar.transform.position;
					// Placed 500 feet ahead of the player on the road center. This path skips
					// createSmartAi, so no armor, weapon or nav setup is applied.
					Vector3 aiSpawnPosition = new Vector3(0, 0, playerSpawnPosition.z + (500.0f * MathHelper.FeetToMeters) );
					GameObject ai = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", "BossCream", aiSpawnPosition);
					BossCreamAiBrain brain = ai.GetComponent<BossCreamAiBrain>();
					brain.IsWave = true;
					m_aiCars.Add(ai);
					
					m_numSmartAiSpawned++;
					m_numSmartAiAlive++;
					
					EchoSignalManager.Instance.EmitSignal("kLowerHazards");
				}
				else if (m_typeToSpawn == AiType.Copter)
				{
					// The copter itself spawns at the origin; the spline it follows is placed at
					// the player's z and drives its motion.
					GameObject copter = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Helicopters", new Vector3());
					SplineKitPro.SKSplineAnimator animator = copter.GetComponent<SplineKitPro.SKSplineAnimator>();
					GameObject splineGO = EchoServiceLocator.singleton.PrefabFactory.GetRandom("Enemy Heli Splines", new Vector3(0f, 0f, playerCarZ));
					animator.SplineGameObject = splineGO;
					animator.Run = true;
					m_aiCars.Add(copter);
					
					m_numSmartAiSpawned++;
					m_numSmartAiAlive++; 
					
					EchoSignalManager.Instance.EmitSignal("kLowerHazards");
				}  
				else if (m_typeToSpawn == AiType.Behemoth)
				{
					// The swap fires only on the frame the fodder count equals the target exactly.
					if (m_nextHotSwapAiSpawnIndex == m_fodderSpawner.NumFodderCarsSpawned)
					{
						GameObject aiCar = HotSwapLastFodderForAi();	
						
						m_nextHotSwapAiSpawnIndex += m_numCarsBetweenHotSwapAi;
						AiChaseBehavior aiBehavior = aiCar.GetComponent<AiChaseBehavior>();
						// createSmartAi has already counted this car as spawned and alive.
						aiBehavior.AiMode = AiChaseBehavior.SmartAiMode.saiSpawnedAndWaiting;
						
						EchoSignalManager.Instance.EmitSignal("kLowerHazards");
					}
				}
				else if (playerCarZ - m_lastDistanceOfSpawnBehindAi > m_distanceBetweenSpawnBehindAi)
				{
					// 20 feet to one side and 10 feet behind the player. The x sign is flipped so
					// the car appears on the opposite side of center from the player: player at
					// negative x gives positive x, and player at zero or positive x gives negative
					// x.
					Vector3 position = new Vector3(-20 * MathHelper.FeetToMeters, 0f, playerCarZ - (10 * MathHelper.FeetToMeters));
					if (playerCar.transform.position.x < 0)
					{
						position.x *= -1;
					}
					
					GameObject ai = createSmartAi(position, true);
					CarScript aiCarScript = ai.GetComponent<CarScript>();
					// Overrides the 35 set in createSmartAi so the car catches up from behind.
					aiCarScript.Speed = playerCar.Speed * 1.25f;
					AiChaseBehavior aiBehavior = ai.GetComponent<AiChaseBehavior>();
					// createSmartAi already raised the spawned count, so equality means this is
					// the wave's last car. Range(0, 100) above 50 is true for 49 of its 100
					// values.
					if (m_numSmartAiSpawned == m_numSmartAiToSpawn 
					    && UnityEngine.Random.Range(0, 100) > 50
					    && m_typeToSpawn != AiType.Buzzer
					    && m_typeToSpawn != AiType.Random
					    && m_typeToSpawn != AiType.Random2
					    && m_typeToSpawn != AiType.BossGhost
					    && m_typeToSpawn != AiType.BossJet   
					    )
					{
						aiBehavior.AiMode = AiChaseBehavior.SmartAiMode.saiSideWipe;
					}
					else
					{
						aiBehavior.AiMode = AiChaseBehavior.SmartAiMode.saiSpawnedAndRacingAhead;
					}
					
					
					m_lastDistanceOfSpawnBehindAi = playerCarZ;
				}
				
			}
			
			// The range pass sets the target to the car with the smallest separation;
			// UpdatePlayerTarget then keeps it or replaces it from the cone check.
			UpdateAiRangeBasedDistances ();
			
			UpdatePlayerTarget();
		}
		
		/// <summary>
		/// Judges m_typeToSpawn against the road being built ahead. Bosses and copters are blocked
		/// by any tunnel or split block. A Behemoth is blocked right after a BossJet wave or by a
		/// split block.
		/// </summary>
		bool IsSpawnTypeIsRestrictedByCurrentBuildOut()
		{
			bool buildOutBlocksWave = false;
			
			RoadBuilder laneBuilder = EchoServiceLocator.singleton.LaneBuilder;
			
			if ( m_typeToSpawn == AiType.Copter 
			    || m_typeToSpawn == AiType.BossCream
				|| m_typeToSpawn == AiType.BossGhost
			    || m_typeToSpawn == AiType.BossJet)
			{
				if( laneBuilder.AnyTunnelBlocksInBuildOut() || laneBuilder.AnySplitBlocksInBuildOut())
				{
					buildOutBlocksWave = true;							
				}
			}
			else if ( m_typeToSpawn == AiType.Behemoth && m_prevTypeSpawned == AiType.BossJet)
			{
				buildOutBlocksWave = true;
			}  
			else if ( m_typeToSpawn == AiType.Behemoth && laneBuilder.AnySplitBlocksInBuildOut() )
			{
				buildOutBlocksWave = true;		
			}
			
			return buildOutBlocksWave;
		}
		
		void SpawnCustomGroup()
		{
			// Needs at least one formation group in m_formationGroups, or the index throws.
			AiFormationGroup group = UnityEngine.Object.Instantiate<AiFormationGroup>(m_formationGroups[0]);
			group.SpawnGroup();
		}
		
		/// <summary>
		/// Does nothing if the player has no TargetCone. The current target is kept while it is
		/// inside the cone and not cut off by a tunnel divider. Otherwise the nearest qualifying AI
		/// car is chosen, and with none the target is set to null.
		/// </summary>
		void UpdatePlayerTarget()
		{
			TargetCone cone = EchoServiceLocator.singleton.PlayerCar.gameObject.GetComponent<TargetCone> ();
			if ( cone != null )
			{
				if ( EchoServiceLocator.singleton.PlayerCar.Target != null && cone.IsInCone(EchoServiceLocator.singleton.PlayerCar.Target.transform.position) && !TargetBlockedByTunnelDivider(EchoServiceLocator.singleton.PlayerCar.Target) )
					return;
				
				float dist = float.MaxValue;
				GameObject closestTarget = null;
				for ( int i = 0 ; i < m_aiCars.Count ; i++ )
				{
					float currDist = Vector3.Distance(m_aiCars[i].transform.position, EchoServiceLocator.singleton.PlayerCar.transform.position );
					bool blocked = TargetBlockedByTunnelDivider(m_aiCars[i]);
					if ( cone.IsInCone(m_aiCars[i].transform.position) && currDist < dist && !blocked )
					{
						dist = currDist;
						closestTarget = m_aiCars[i];
					}
				}
				EchoServiceLocator.singleton.PlayerCar.SetTarget(closestTarget);
			}
		}
		
		/// <summary>
		/// Only objects with a CarScript can be blocked. Blocking needs either car to be in a
		/// divided tunnel and the two lanes to lie on opposite sides of lane 2, such as target lane
		/// 1 with player lane 3. A car in lane 2 is never blocked.
		/// </summary>
		bool TargetBlockedByTunnelDivider(GameObject _target)
		{
			bool blocked = false;
			
			CarScript targetCar = _target.GetComponent<CarScript> ();
			CarScript playerCar = EchoServiceLocator.singleton.PlayerCar.GetComponent<CarScript> ();
			
			if ( !targetCar )
				return blocked;
			
			bool playerCarInDividedTunnel = playerCar.InDividedTunnel;
			bool targetCarInDividedTunnel = targetCar.InDividedTunnel;
			
			if ( playerCarInDividedTunnel || targetCarInDividedTunnel )
			{
				int playerCarLane = MathHelper.calculateLane (EchoServiceLocator.singleton.PlayerCar.transform.position.x);
				int targetCarLane = MathHelper.calculateLane (_target.transform.position.x);
				
				if ( (targetCarLane < 2 && playerCarLane > 2)
					|| (targetCarLane > 2 && playerCarLane < 2) )
				{
					blocked = true;
				}
			}
			
			return blocked;
		}
		
		void UpdateAiRangeBasedDistances ()
		{
			if(!m_inGame)
           		return;
			
			// If any car lacks an AiChaseBehavior, the sort, re-indexing and retargeting are
			// skipped for this frame.
			for (int i = 0; i < m_aiCars.Count; i++) {
				if (null == m_aiCars[i].GetComponent<AiChaseBehavior> ())
					return;
			}
			
			// Bubble sort, ascending by CurrentSeparationDistance.
			for (int x = 0; x < m_aiCars.Count - 1; x++) {
				for (int y = 0; y < m_aiCars.Count - 1 - x; y++) {
					if (m_aiCars[y + 1].GetComponent<AiChaseBehavior> ().CurrentSeparationDistance
					    < m_aiCars[y].GetComponent<AiChaseBehavior> ().CurrentSeparationDistance) {
						GameObject temp = m_aiCars[y];
						m_aiCars[y] = m_aiCars[y + 1];
						m_aiCars[y + 1] = temp;
					}
				}
			}
			
			for (int i = 0; i < m_aiCars.Count; i++) {
				// The index each car receives is what SmartAiDied compares to decide which cars
				// slow down.
				m_aiCars[i].GetComponent<AiChaseBehavior> ().SetAiIndex (i);
			}
			
			if (m_aiCars.Count > 0) {
				playerCar.SetTarget (m_aiCars[0]);
			}
		}
		
		/// <summary>
		/// Puts a smart AI car where the last fodder car is and removes that fodder car with no
		/// delay. It returns null when there is no fodder car.
		/// </summary>
		GameObject HotSwapLastFodderForAi()
		{
			GameObject aiCar = null;
			
			GameObject fodderCar = m_fodderSpawner.GetLastFodderCar();
			if ( fodderCar )
			{
				Vector3 position = fodderCar.transform.position;
				aiCar = createSmartAi( position, false );
				
				VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(fodderCar, 0.0f);
			}
			
			return aiCar;
		}

		/// <summary>
		/// Chooses a prefab group by m_typeToSpawn, then gives the car speed 35, the player as
		/// target, and armor and weapon levels equal to the waves spawned so far. Because that
		/// counter rises before a wave's cars spawn, the first wave gets level 1. The new car is
		/// counted as spawned and alive and becomes the player's target. Types with no branch here
		/// leave the result null.
		/// </summary>
		GameObject createSmartAi(Vector3 _position, bool _spawnFromBehind)
		{
			GameObject ai = null;
			
			if(m_typeToSpawn == AiType.Chaser)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Buzzer)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Dropper)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Chaser2)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers 2", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Buzzer2)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers 2", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Dropper2)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers 2", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Behemoth)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Behemoths", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.BossGhost)
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", "BossGhost", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.BossJet)	
			{
				ai = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Bosses", "BossJet", _position, transform.rotation);
			}
			else if (m_typeToSpawn == AiType.Random)
			{
				// Values 0 to 2 give a Chaser (3 in 100), 3 to 5 a Buzzer (3 in 100), and the
				// other 94 a Dropper. The chosen type replaces m_typeToSpawn, so death handling
				// sees the concrete type.
				int randomAi = UnityEngine.Random.Range(0, 100);
				if (randomAi < 3)
				{
					m_typeToSpawn = AiType.Chaser;
					ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers", _position, transform.rotation);
				}
				else if (randomAi < 6)
				{
					m_typeToSpawn = AiType.Buzzer;
					ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers", _position, transform.rotation);
				}
				else
				{
					m_typeToSpawn = AiType.Dropper;
					ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers", _position, transform.rotation);
				}
			}
			else if (m_typeToSpawn == AiType.Random2)
			{
				// Same odds as Random but from the second prefab groups. The recorded type is
				// still Chaser, Buzzer or Dropper, not the "2" variants.
				int randomAi = UnityEngine.Random.Range(0, 100);
				if (randomAi < 3)
				{
					m_typeToSpawn = AiType.Chaser;
					ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Chasers 2", _position, transform.rotation);
				}
				else if (randomAi < 6)
				{
					m_typeToSpawn = AiType.Buzzer;
					ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Buzzers 2", _position, transform.rotation);
				}
				else
				{
					m_typeToSpawn = AiType.Dropper;
					ai = EchoServiceLocator.singleton.PrefabFactory.GetRandom("AI Droppers 2", _position, transform.rotation);
				}
			}
			
			CarScript carScript = ai.GetComponent<CarScript>();
			if ( carScript == null && Debug.isDebugBuild)
			{
				Debug.Log("null car script");
			}
			
			carScript.Speed = 35f;
			carScript.SetTarget(EchoServiceLocator.singleton.PlayerCar.gameObject);
		
			ai.transform.parent = transform;
			carScript.SetArmorLevel(m_totalWavesSpawned/1);

			carScript.SetWeaponLevel(0,m_totalWavesSpawned/1);
			carScript.SetWeaponLevel(1,m_totalWavesSpawned/1);
			carScript.SetWeaponLevel(2,m_totalWavesSpawned/1);
			
			m_numSmartAiSpawned++;
			m_numSmartAiAlive++;
			
			m_aiCars.Add(ai);
			AiNavBrain aiNavBrain = ai.GetComponent<AiNavBrain>();
			aiNavBrain.AiCarType = m_typeToSpawn;
			
			// A BossJet pauses fodder spawning and pins itself to lane 2. Every other type turns
			// fodder spawning back on.
			if ( aiNavBrain.AiCarType == AiType.BossJet)
			{
				m_prevSpawnFodder = EchoServiceLocator.singleton.FodderSpawner.SpawnFodder;
				EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = false;
				aiNavBrain.ForceToLane = 2; 
			}
			else
			{
				EchoServiceLocator.singleton.FodderSpawner.SpawnFodder = true;
			}
			
			EchoServiceLocator.singleton.Target = ai;
			EchoServiceLocator.singleton.PlayerCar.SetTarget(ai);
			
			// Hazards are also lowered when the upcoming wave is a boss, so the road is already
			// clearing before it arrives.
			if ( m_typeToSpawn == AiType.Behemoth 
			    || m_typeToSpawn == AiType.BossCream 
			    || m_typeToSpawn == AiType.BossGhost 
			    || m_typeToSpawn == AiType.BossJet
			    || m_nextTypeToSpawn == AiType.BossJet
			    || m_nextTypeToSpawn == AiType.BossGhost
			    || m_typeToSpawn == AiType.Copter
			    || m_nextTypeToSpawn == AiType.BossCream)
			{
				EchoSignalManager.Instance.EmitSignal("kLowerHazards");
			}
			  
			return ai;
		}
		
		/// <summary>
		/// Fodder spawning state saved in StartUp and again just before a BossJet turns it off.
		/// </summary>
		bool m_prevSpawnFodder;
		
		/// <summary>
		/// Called when an AI car dies; ignored while no cars are tracked. Cars ranked behind the
		/// dead one slow down to close the gap. If the current or next type is special, the next
		/// wave waits until all cars are dead; otherwise it starts when one car is left. A positive
		/// _nextWaveDelay routes the start through m_waveDelayTimer; a delay of 2 triggers it about
		/// 2 seconds later in Update.
		/// </summary>
		public void SmartAiDied(GameObject _deadAi, float _nextWaveDelay=0)
		{
			if ( m_aiCars.Count == 0)
				return;
			
			// Lowered before the removal, whether or not _deadAi is in the list.
			m_numSmartAiAlive--;
			for ( int i = 0 ; i < m_aiCars.Count ; i++ )
			{
				if ( m_aiCars[i] != _deadAi )
				{
					if ( m_aiCars[i].GetComponent<AiChaseBehavior>() != null 
					    && _deadAi.GetComponent<AiChaseBehavior>() != null
					    && m_aiCars[i].GetComponent<AiChaseBehavior>().GetAiIndex() > _deadAi.GetComponent<AiChaseBehavior>().GetAiIndex())
					{
						m_aiCars[i].GetComponent<AiChaseBehavior>().SlowDownToCloseGap();
					}
				}
			}
	
			m_aiCars.Remove(_deadAi);

			bool aiTypeIsSpecial = false;
			
			if ( m_typeToSpawn == AiType.Dropper 
			    || m_typeToSpawn == AiType.Behemoth
			    || m_typeToSpawn == AiType.Copter
			    || m_typeToSpawn == AiType.BossCream 
			    || m_typeToSpawn == AiType.BossGhost 
			    || m_typeToSpawn == AiType.BossJet
			    || m_typeToSpawn == AiType.Random
				|| m_typeToSpawn == AiType.Dropper2
				 )
			{
				aiTypeIsSpecial = true;
			}
			
			if ( m_nextTypeToSpawn == AiType.Dropper 
			    || m_nextTypeToSpawn == AiType.Behemoth
			    || m_nextTypeToSpawn == AiType.Copter
			    || m_nextTypeToSpawn == AiType.BossCream 
			    || m_nextTypeToSpawn == AiType.BossGhost 
			    || m_nextTypeToSpawn == AiType.BossJet
			    || m_nextTypeToSpawn == AiType.Random
				|| m_nextTypeToSpawn == AiType.Dropper2
				)
			{
				aiTypeIsSpecial = true;
			}
			
			if ( m_numSmartAiAlive == 1 && aiTypeIsSpecial == false)
			{
				if (_nextWaveDelay > 0)
				{
					m_waveDelayTimer = _nextWaveDelay;
				}
				else
				{
					m_spawnNextWave = true;
				}
				
				// Marks one car as spawned; the wave trigger set just above replaces the wave's
				// counts on Update's next pass.
				m_numSmartAiSpawned = 1;
				
				if ( m_aiCars.Count > 0 )
					m_aiCars[0].GetComponent<AiChaseBehavior>().SpeedUpToCreateGap();
			} 
			else if ( m_numSmartAiAlive == 0 )
			{
				if (_nextWaveDelay > 0)
				{
					m_waveDelayTimer = _nextWaveDelay;
				}
				else
				{
					m_spawnNextWave = true;
				}
				
				// Zeroing both counts stops Update from feeding out more cars until the next wave
				// sets new counts.
				m_numSmartAiSpawned = 0;
				m_numSmartAiToSpawn = 0;
			}
		}
	}
}
