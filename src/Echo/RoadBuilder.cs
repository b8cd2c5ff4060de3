/*
 * Lays road blocks ahead of the player car and drops blocks behind it. BuildNextBlock places each
 * new prefab block at the end marker of the previous block. It picks the block's kind from the
 * previous tile's type, stage and lane restriction, the player's experience level, the active AI
 * chaser type, day or night, and one random roll. It then calls itself again until the road
 * reaches m_BuildOutDistance ahead. The Create helpers keep row counters that cap how long a city,
 * hill, forest or divided run lasts, and CleanupBlock removes a finished block from both tracking
 * lists.
 */
using System.Collections.Generic;
using VelvaLia.Util;
using DG.Tweening;

namespace Echo
{
	/// <summary>
	/// Component responsible for managing the building (instantiating) of roads that lie
	/// ahead of the player car. Also responsible for deleting old roads that lie behind
	/// the player.
	/// </summary>
	public class RoadBuilder : UnityEngine.MonoBehaviour
	{
	    #region PRIVATE Vars
	    //-----------------------------------------------
	    private bool mEndlessMode;

	    /// <summary>
	    /// Tunnel tiles that have been built and not yet cleaned up, kept alongside m_Blocks;
	    /// getDistanceToTunnel and the Any...InBuildOut checks read it.
	    /// </summary>
	    private List<UnityEngine.GameObject> m_tunnelBlocks;

		/// <summary>
		/// How far ahead of the player, in world z, the last tracked block must be before
		/// BuildNextBlock stops adding blocks.
		/// </summary>
		[UnityEngine.SerializeField]
		private float				m_BuildOutDistance;

		/// <summary>
		/// Blocks in build order, so the last entry is the furthest ahead; BuildNextBlock reads it
		/// for its distance check and CleanupBlock removes entries.
		/// </summary>
		private List<UnityEngine.GameObject> m_Blocks;

		//which tile we used last, goes string.empty at the start.
		private string			m_lastTile = string.Empty;

		//Meter signs
		private float m_lastMeterSignDistance;
		/// <summary>
		/// World-z spacing between meter signs; each sign label is a multiple of this value counted
		/// from m_MeterSignStartZ.
		/// </summary>
		private float m_MeterSignInterval = 1000f;
		/// <summary>
		/// 0 means not set yet; BuildNextBlock sets it to the player's z when in-game signs begin.
		/// </summary>
		private float m_MeterSignStartZ;

		// keep track of the prev block, so that we can check if we're allowed to split lanes
		private UnityEngine.GameObject		m_prevBlock;

		/// <summary>
		/// While false, BuildNextBlock lays only random city tiles and keeps the sign baseline at
		/// the player.
		/// </summary>
		private bool					m_inGame = false;

		// keep track of how many blocks we've already built, so the lvl1 players never experience dividedroad/etc.
		private int						m_numBlocksBuiltInGame = 0;

		// keep track of roads built in a row, so we dont get too many huge roads, lacking the variety
		private int						m_numCityBlocksInRow = 0;
		private int						m_numHillBlocksInRow = 0;
		private int						m_numDividedRoadBlocksInRow = 0;
		private int						m_numForestBlocksInRow = 0;

	    public bool IsEndlessMode()
	    {
	        return mEndlessMode;
	    }

	    public List<UnityEngine.GameObject> TunnelBlocks
		{
			get { return m_tunnelBlocks; }
		}

		public List<UnityEngine.GameObject> Blocks
		{
			get { return m_Blocks; }
		}

	    /// <summary>
	    /// Returns the smallest positive z gap from the player to a tracked tunnel block; tunnel
	    /// blocks level with or behind the player are ignored, and float.MaxValue comes back when
	    /// none lies ahead.
	    /// </summary>
	    public float getDistanceToTunnel()
	    {
	        UnityEngine.GameObject playerObj =
                EchoServiceLocator.singleton.PlayerCar.gameObject;
	        float closestTunnelDistance = float.MaxValue;
	        for (int i = 0; i < m_tunnelBlocks.Count; i++)
	        {
	            float distance = m_tunnelBlocks[i].transform.position.z - playerObj.transform.position.z;
	            if (distance > 0 && distance < closestTunnelDistance)
	            {
	                closestTunnelDistance = distance;
	            }
	        }
	        
            return closestTunnelDistance;
	    }

	    /// <summary>
        /// Builds a new roadblock piece.
        /// </summary>
        public void BuildNextBlock()
        {
	        float playerZ = EchoServiceLocator.singleton.PlayerCar.transform.position.z;
	        float maxBuildDist = 0;
	        float lastBlockZ = 0;
            // With no tracked blocks, lastBlockZ stays 0 and the check measures from the world
            // origin.
            if(m_Blocks.Count > 0)
                lastBlockZ = m_Blocks[m_Blocks.Count-1].transform.position.z;
	        if ((lastBlockZ - playerZ) > m_BuildOutDistance)
	            return;

			// StartGame presets this count, so this increment only adds to the five-block warm-up
			// checked below.
			m_numBlocksBuiltInGame++;

			// An angle of 0 gives the identity rotation, so every block keeps its prefab
			// orientation.
			UnityEngine.Quaternion	rotation = UnityEngine.Quaternion.AngleAxis(0,UnityEngine.Vector3.forward);

			UnityEngine.Vector3	position = UnityEngine.Vector3.zero;
			if (m_prevBlock)
			{
				// The TileEndLocScript child marks where the previous block ends, so each new
				// block starts exactly there.
				UnityEngine.GameObject	lastSegment = m_prevBlock.GetComponentInChildren<TileEndLocScript>().gameObject;
				position = lastSegment.transform.position;
			}

		    bool dayTime = false;
            if (EchoServiceLocator.singleton.IsDayLevel)
		    {
		        dayTime = true;
		    }

		    // For these chaser types, no divided-road start and no blocked tunnel start are
		    // offered.
		    bool allowSlowSpawns = true;
		    AiChaserSpawnerScript.AiType aiType = EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType;
            if (aiType == AiChaserSpawnerScript.AiType.Behemoth ||
                aiType == AiChaserSpawnerScript.AiType.BossCream ||
                aiType == AiChaserSpawnerScript.AiType.BossJet ||
                aiType == AiChaserSpawnerScript.AiType.BossGhost ||
                aiType == AiChaserSpawnerScript.AiType.Copter)
            {
                allowSlowSpawns = false;
            }

            // With Copter or BossCream chasers, a city tile that is not center-blocked is always
            // followed by another city block.
            bool allowSplitLanes = true;
            if (aiType == AiChaserSpawnerScript.AiType.Copter ||
                aiType == AiChaserSpawnerScript.AiType.BossCream)
            {
                allowSplitLanes = false;
            }

            int levelProgBarValue = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");

			UnityEngine.GameObject roadSegment = null;
			// The very first block is always a city tile at the origin.
			if (!m_prevBlock)
			{
				roadSegment = CreateCityBlock(position, rotation);
			}
			else
			{
				RoadTileScript	prevTileData = m_prevBlock.GetComponent <RoadTileScript>();
				// One roll in [0,100) serves every test in this call, so the thresholds nest. In
				// the city branch at level 12, a roll of 60 fails the divided test (level) and
				// picks a bridge, while a roll of 90 picks a tunnel.
				int rndInt = UnityEngine.Random.Range(0,100);

				// Warm-up: random city tiles are taken straight from the factory here, so
				// m_numCityBlocksInRow is not increased.
				if (m_numBlocksBuiltInGame < 5 || levelProgBarValue < 2 || !m_inGame)
				{
					roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetRandom ("RoadTiles", position, rotation);
				}
				else if (prevTileData.MyTileType == RoadTileScript.TileType.City)
				{
				    if (prevTileData.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
				    {
				        // Run-length rule: with a count of 0 to 5 the run always goes on, with 6
				        // to 8 it goes on when the roll is under 50, and from 9 it always ends.
				        // For example, a count of 7 with a roll of 30 adds another Mid piece.
				        if ((rndInt < 50 || m_numDividedRoadBlocksInRow < 6) && m_numDividedRoadBlocksInRow <= 8)
				            roadSegment = CreateDividedRoad("Mid", position, rotation);
				        else
				            roadSegment = CreateDividedRoad("End", position, rotation);
				    }
				    else if ((rndInt < 50 || m_numCityBlocksInRow < 6) && m_numCityBlocksInRow <= 8 || !allowSplitLanes)
				    {
				        // && binds tighter than ||, so when split lanes are not allowed a city
				        // block is built whatever the counts; otherwise the run-length rule
				        // applies to the city run.
				        roadSegment = CreateCityBlock(position, rotation);
				    }
				    else
				    {
				        // Leaving a city run: level 18 or more, a roll under 70 and slow spawns
				        // allowed start a divided road; otherwise level 10 or more with a roll
				        // under 85 starts a bridge; anything else starts a tunnel.
				        if (levelProgBarValue >= 18 &&
                            rndInt < 70 && allowSlowSpawns)
				        {
				            roadSegment = CreateDividedRoad("Start", position, rotation);
				        }
				        else if (levelProgBarValue >= 10 &&
				                 rndInt < 85)
				        {
				            roadSegment = CreateBridgeBlock("BridgeStart", position, rotation);
				        }
				        else
				        {
				            roadSegment = CreateTunnelStart(position, rotation, allowSlowSpawns);
				        }
				    }
				}
				else  if (prevTileData.MyTileType == RoadTileScript.TileType.Bridge)
				{
					// A bridge always runs Start, one Mid, End and then back to city.
					if (prevTileData.MyTileStage == RoadTileScript.TileStage.Start)
					{
						roadSegment = CreateBridgeBlock("BridgeMid", position, rotation);
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.Mid)
					{
						roadSegment = CreateBridgeBlock("BridgeEnd", position, rotation);
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.End)
					{
						roadSegment = CreateCityBlock(position, rotation);
					}
				}
				else  if (prevTileData.MyTileType == RoadTileScript.TileType.Tunnel)
				{
					if (prevTileData.MyTileStage == RoadTileScript.TileStage.Start)
					{
						// A tunnel start is followed by a mid piece that copies the start's lane
						// restriction.
						roadSegment = CreateTunnelMid(prevTileData, position, rotation);
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.Mid)
					{
						// Below level 14 the tunnel may go on; from 14 on it may turn to hills.
						if (rndInt < 50 && levelProgBarValue < 14)
						{
							roadSegment = CreateTunnelMid(prevTileData, position, rotation);
						}
						else if (rndInt < 70 && prevTileData.MyLaneRestriction == RoadTileScript.LaneRestriction.None && levelProgBarValue >= 14)
						{
							roadSegment = CreateHillsBlock("Start", position, rotation);
						}
						else if (rndInt < 90 &&
                            prevTileData.MyLaneRestriction == RoadTileScript.LaneRestriction.None && dayTime)
						{
							roadSegment = CreateForestBlock("Start", position, rotation);
						}
						else
						{
							// This is reached at level 14 or more with a roll of 70 or above, or
							// whenever the hill and forest tests fail.
							roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific ("TunnelTiles", "TunnelEnd", position, rotation);
						}
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.End)
					{
						roadSegment = CreateCityBlock(position, rotation);
					}
				}
				else if (prevTileData.MyTileType == RoadTileScript.TileType.Hills)
				{
					if (prevTileData.MyTileStage == RoadTileScript.TileStage.Start)
					{
						roadSegment = CreateHillsBlock("Mid", position, rotation);
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.Mid)
					{
						if ((rndInt < 50 || m_numHillBlocksInRow < 6) && m_numHillBlocksInRow <= 8)
						{
							roadSegment = CreateHillsBlock("Mid", position, rotation);
						}
						else
						{
							// A hill run that has ended turns to forest on a roll under 75 at
							// level 22 or more in daytime; otherwise it closes with End.
							if (rndInt < 75 && levelProgBarValue >= 22 && dayTime)
							{
								roadSegment = CreateHillsBlock("ToForest", position, rotation);
							}
							else
							{
								roadSegment = CreateHillsBlock("End", position, rotation);
							}
						}
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.End)
					{
						// After a hill End, a tunnel mid follows and takes the hill tile's lane
						// restriction.
						roadSegment = CreateTunnelMid(prevTileData, position, rotation);
					}
				}
				else if (prevTileData.MyTileType == RoadTileScript.TileType.Forest)
				{
					if (prevTileData.MyTileStage == RoadTileScript.TileStage.Start)
					{
						roadSegment = CreateForestBlock("Mid", position, rotation);
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.Mid)
					{
						if ((rndInt < 50 || m_numForestBlocksInRow < 6) && m_numForestBlocksInRow <= 8)
						{
							roadSegment = CreateForestBlock("Mid", position, rotation);
						}
						else
						{
							// A finished forest run goes to hills on a roll under 75, with no
							// level or daytime test.
							if (rndInt < 75)
							{
								roadSegment = CreateForestBlock("ToHills", position, rotation);
							}
							else
							{
								roadSegment = CreateForestBlock("End", position, rotation);
							}
						}
					}
					else if (prevTileData.MyTileStage == RoadTileScript.TileStage.End)
					{
						roadSegment = CreateTunnelMid(prevTileData, position, rotation);
					}
				}

				// Null arrives when no branch matched, for example a previous tile at stage Open,
				// or a tunnel mid after a left- or right-blocked tile; the message is written only
				// in debug builds.
				if (roadSegment == null)
				{
                    if (UnityEngine.Debug.isDebugBuild)
                    {
                        UnityEngine.Debug.LogError("FAILED TO CREATE TILE!!! pTileType: " +
                        prevTileData.MyTileType.ToString() + " pTileStage: " + prevTileData.MyTileStage.ToString());
                    }
				}

				// Only blocks built after the first are added here; the first city block from the
				// no-previous-block branch is not tracked in m_Blocks.
				m_Blocks.Add (roadSegment);

				RoadTileScript	currTileData = roadSegment.GetComponent <RoadTileScript>();
				if (currTileData.MyTileType == RoadTileScript.TileType.Tunnel)
				{
					m_tunnelBlocks.Add (roadSegment);
				}

				// Counters of other kinds go back to 0, so each counter measures only the current
				// unbroken run.
				if (currTileData.MyTileType != RoadTileScript.TileType.City)
				{
					m_numCityBlocksInRow = 0;
				}
				if (currTileData.MyTileType != RoadTileScript.TileType.Hills)
				{
					m_numHillBlocksInRow = 0;
				}
				if (currTileData.MyTileType != RoadTileScript.TileType.Forest)
				{
					m_numForestBlocksInRow = 0;
				}
				if (currTileData.MyLaneRestriction != RoadTileScript.LaneRestriction.CenterBlocked)
				{
					m_numDividedRoadBlocksInRow = 0;
				}

				// A center-blocked City tile ends a plain city run, even though its type is City.
				if (currTileData.MyTileType == RoadTileScript.TileType.City && currTileData.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
				{
					m_numCityBlocksInRow = 0;
				}

				// Before the game or before the game tutorial has been seen, the sign baseline
				// follows the player.
				if (!m_inGame || !EchoServiceLocator.singleton.FTUEManager.HasSeenGameFTUE)
				{
					m_lastMeterSignDistance = playerZ;
				}
				else if (m_MeterSignStartZ == 0)
				{
					// Runs once per game start: the player's z becomes the zero point for sign
					// labels.
					m_MeterSignStartZ = playerZ;
					m_lastMeterSignDistance = playerZ;
				}

				UnityEngine.GameObject	tileEndDummy = roadSegment.GetComponentInChildren<TileEndLocScript>().gameObject;
				// At most one pair of signs per call, placed at the next interval mark. For
				// example, with a baseline of 250, a tile ending past 1250 gets signs at z 1250
				// and the baseline moves to 1250.
				if (tileEndDummy.transform.position.z > m_lastMeterSignDistance+m_MeterSignInterval)
				{
	                RoadTileScript	tile = roadSegment.GetComponent <RoadTileScript>();

					//Moving it over is it a tunnel or not?	
					float xAdjust = -10;
					// Signs stand at x -10 and +10, or -8 and +8 beside tunnel tiles.
					if (tile.MyTileType == RoadTileScript.TileType.Tunnel)
						xAdjust = -8;

					UnityEngine.Vector3 signPos = new UnityEngine.Vector3(xAdjust,2,m_lastMeterSignDistance + m_MeterSignInterval);
	                UnityEngine.GameObject meterSign = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Signs", "Meter", signPos, rotation);
					signPos.x *= -1;
	                UnityEngine.GameObject meterSignMirrored = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("Signs", "Meter", signPos, rotation);
					// Each sign is parented to the block it stands beside, so it moves with that
					// block's hierarchy.
					meterSign.transform.parent = roadSegment.transform;
					meterSignMirrored.transform.parent = roadSegment.transform;
					m_lastMeterSignDistance += m_MeterSignInterval;

					MeterMarker	meterSignScript = meterSign.GetComponent<MeterMarker>();
					MeterMarker	meterSignMirroredScript = meterSignMirrored.GetComponent<MeterMarker>();
					// Labels count from the start z: with a start of 250 and a mark at 1250, both
					// signs show 1000.
					meterSignScript.SetMileMark((int)m_lastMeterSignDistance - (int)m_MeterSignStartZ);
					meterSignMirroredScript.SetMileMark((int)m_lastMeterSignDistance - (int)m_MeterSignStartZ);

					UnityEngine.TextMesh	meterSignText = meterSign.GetComponentInChildren<UnityEngine.TextMesh>();
					UnityEngine.TextMesh	meterSignMirroredText = meterSignMirrored.GetComponentInChildren<UnityEngine.TextMesh>();

	                // The offset grows with the player's distance and caps at 0.75 from z 50000;
	                // at z 25000 it is 0.375.
	                float distFudge = (0.75f * UnityEngine.Mathf.Clamp((playerZ/50000.0f),0.0f,1.0f));
					meterSignText.offsetZ -= distFudge;
					meterSignMirroredText.offsetZ -= distFudge;

                    UnityEngine.Debug.Log("distance fudge: " + distFudge.ToString());

				}
            }

	        // Every block is parented under this builder, including the first one.
	        roadSegment.transform.parent = transform;
	        // The road's own texture swappers pick the day or the night texture.
	        roadSegment.BroadcastMessage(dayTime ? "TurnOnStripeTexture" : "TurnOffStripeTexture", UnityEngine.SendMessageOptions.DontRequireReceiver);

		    // Each call adds one block; the recursion stops once the last tracked block is more
		    // than m_BuildOutDistance ahead of the player.
		    m_prevBlock = roadSegment;
            BuildNextBlock();
		}

		UnityEngine.GameObject CreateCityBlock(UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot)
		{
			// The Create helpers raise their run counter before building, so the count includes
			// the block being built.
			m_numCityBlocksInRow++;
            UnityEngine.GameObject roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetRandom("RoadTiles", _pos, _rot);
			return roadSegment;
		}

		UnityEngine.GameObject CreateHillsBlock(string _stage, UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot)
		{
			m_numHillBlocksInRow++;
            UnityEngine.GameObject roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("HillTiles", _stage, _pos, _rot);
			return roadSegment;
		}

		UnityEngine.GameObject CreateBridgeBlock(string _stage, UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot)
		{
            // Bridges keep no run counter; their length is fixed by their stages.
            UnityEngine.GameObject roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("BridgeTiles", _stage, _pos, _rot);
			return roadSegment;
		}

		UnityEngine.GameObject CreateForestBlock(string _stage, UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot)
		{
			m_numForestBlocksInRow++;
            UnityEngine.GameObject roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("ForestTiles", _stage, _pos, _rot);
			return roadSegment;
		}

		UnityEngine.GameObject CreateDividedRoad(string _stage, UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot)
		{
			m_numDividedRoadBlocksInRow++;
            UnityEngine.GameObject roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("DividedRoad", _stage, _pos, _rot);
			return roadSegment;
		}

		/// <summary>
		/// The flag passed in is allowSlowSpawns. Below level 6, on a roll under 50, or when the
		/// flag is false, a plain tunnel start is built; otherwise the start comes from the
		/// TunnelMidBlocked group.
		/// </summary>
		UnityEngine.GameObject CreateTunnelStart(UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot, bool _allowDividedHighway)
		{
			UnityEngine.GameObject roadSegment = null;

			int expLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem("kExpLevel");
			AiChaserSpawnerScript.AiType spawnType = EchoServiceLocator.singleton.AiSpawner.CurrentSpawnType;
			// This roll is separate from the one made in BuildNextBlock.
			int rndInt = UnityEngine.Random.Range(0,100);
			if (expLevel < 6 || rndInt < 50 || !_allowDividedHighway)
			{
                roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific("TunnelTiles", "TunnelStart", _pos, _rot);
			}
			else
			{
                roadSegment = EchoServiceLocator.singleton.PrefabFactory.  GetSpecific("TunnelMidBlocked", "TunnelStart", _pos, _rot);
			}
			return roadSegment;
		}

        UnityEngine.GameObject CreateTunnelMid(RoadTileScript _pTile, UnityEngine.Vector3 _pos, UnityEngine.Quaternion _rot)
		{
			UnityEngine.GameObject roadSegment = null;

	        // The piece follows the previous tile's lane restriction; for LeftBlocked or
	        // RightBlocked no branch matches and null is returned.
	        if (_pTile.MyLaneRestriction == RoadTileScript.LaneRestriction.None)
	        {
				roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific ("TunnelTiles", "TunnelMid", _pos, _rot);
			}
            else if (_pTile.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
            {
				roadSegment = EchoServiceLocator.singleton.PrefabFactory.GetSpecific ("TunnelMidBlocked", "TunnelMid", _pos, _rot);
			}
			return roadSegment;
		}

        /// <summary>
        /// The object passed in is a child of a road block; its parent is removed from both lists
        /// and handed to the factory. Removing a block that is not listed leaves the lists
        /// unchanged.
        /// </summary>
        public void CleanupBlock(UnityEngine.GameObject _boundry)
	    {
	        UnityEngine.GameObject roadSegment = _boundry.transform.parent.gameObject;

	        if (m_tunnelBlocks.Contains(roadSegment))
	        {
	            m_tunnelBlocks.Remove(roadSegment);
	        }

	        m_Blocks.Remove(roadSegment);

            EchoServiceLocator.singleton.PrefabFactory.Exterminate(roadSegment, 0);
	    }

        /// <summary>
        /// The lists are created here, so BuildNextBlock, StartUp and the queries depend on Awake
        /// having run.
        /// </summary>
        void Awake()
        {
            m_tunnelBlocks = new List<UnityEngine.GameObject>();
            m_Blocks = new List<UnityEngine.GameObject>();

            if (EchoServiceLocator.singleton.GameInfo.GameMode == "Endless")
	        {
	            mEndlessMode = true;
	        }

            // These subscriptions are paired with the unsubscriptions in OnDestroy.
            EchoSignalManager.Instance.SubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.SubscribeToSignal("StopGame", StopGame);
	    }

		/// <summary>
		/// Fills the road out to the build-out distance through the recursion in BuildNextBlock.
		/// </summary>
		public void StartUp()
		{
			BuildNextBlock();
		}

		void OnDestroy()
	    {
	        m_Blocks.Clear();
	        m_tunnelBlocks.Clear();

            EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", StartGame);
            EchoSignalManager.Instance.UnsubscribeToSignal("StopGame", StopGame);
	    }

        /// <summary>
        /// Called every frame by the game engine.
        /// </summary>
        void Update()
        {
        }

	    /// <summary>
	    /// Presets the block count from the fog distance, so a fog distance of 600 gives 6 and
	    /// skips the warm-up at once.
	    /// </summary>
	    public void StartGame()
	    {
			m_inGame = true;
			//do an estimated math guess
			m_numBlocksBuiltInGame = (int)(EchoServiceLocator.singleton.PerformanceManager.MaxFogDistance / 100);
	    }

	    public void StopGame()
	    {
	        m_inGame = false;
        }

		/// <summary>
		/// True while any tunnel block is still tracked, including blocks behind the player that
		/// have not been cleaned up yet.
		/// </summary>
		public bool AnyTunnelBlocksInBuildOut()
		{
			bool retVal = false;

			if (m_tunnelBlocks.Count > 0)
			{
				retVal = true;
			}

			return retVal;
        }

		/// <summary>
		/// True when any tracked tunnel block has a lane restriction other than None.
		/// </summary>
		public bool AnySplitTunnelBlocksInBuildOut()
		{
			bool retVal = false;

			for (int i = 0; i < m_tunnelBlocks.Count; i++)
			{
				RoadTileScript tileData = m_tunnelBlocks[i].GetComponent<RoadTileScript>();

				if (tileData.MyLaneRestriction != RoadTileScript.LaneRestriction.None)
				{
					retVal = true;
				}
			}

			return retVal;
        }

		/// <summary>
		/// Checks every tracked block, not only tunnels, for any lane restriction other than None.
		/// </summary>
		public bool AnySplitBlocksInBuildOut()
		{
			bool retVal = false;

			for (int i = 0; i < m_Blocks.Count; i++)
			{
				RoadTileScript tileData = m_Blocks[i].GetComponent<RoadTileScript>();

				if (tileData.MyLaneRestriction != RoadTileScript.LaneRestriction.None)
				{
					retVal = true;
				}
			}

			return retVal;
        }
		#endregion
	}
}
