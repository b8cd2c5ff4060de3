/*
 * Builds a five-lane by ten-row occupancy grid ahead of one AI car and finds a forward route
 * through it. init resets every node and links its neighbours within the allowed lanes.
 * populateGrid then marks cells holding fodder cars, static hazards, centre-blocked road tiles and
 * the player. findPath runs AiNavNode's depth-first search, which pushes and pops nodes on the
 * path array. The calls must come in that order: init would clear the marks populateGrid sets, and
 * the search reads those marks.
 */
using System;
using UnityEngine;

namespace Echo
{
    public class AiNavGrid
    {
        /// <summary>
        /// Lanes 0..4 run across and rows 0..9 run ahead; addEvalInteractive maps each row to 20
        /// feet.
        /// </summary>
        public static int AiNavGridXSize = 5;
        public static int AiNavGridZSize = 10;

        private AiNavBrain.RoadCoverage m_coverage = AiNavBrain.RoadCoverage.Random;
        /// <summary>
        /// Sized to hold every node, which bounds the path length. Index 0 holds the start node
        /// whenever a path exists.
        /// </summary>
        private AiNavNode[] m_pathArray = new AiNavNode[AiNavGridZSize * AiNavGridXSize];
        private int m_numNodesInPath = 0;
        private AiNavNode[,] m_grid = new AiNavNode[AiNavGridXSize, AiNavGridZSize];
        private AiNavNode m_startNode = null; //position where the ai is located
        /// <summary>
        /// The AI car's z in whole feet, truncated; all rows are measured from it.
        /// </summary>
        private int m_zStart = 0;
        private GameObject m_smartAi = null;
        private int m_leftmostLane = 0;
        private int m_rightmostLane = 0;

        public AiNavBrain.RoadCoverage AiRoadCoverage
        {
            get { return m_coverage; }
            set { m_coverage = value; }
        }

        public int LeftmostLane { get { return m_leftmostLane; } }

        public int RightmostLane { get { return m_rightmostLane; } }

        public AiNavGrid()
        {
            for (int x = 0; x < AiNavGridXSize; x++)
            {
                for (int z = 0; z < AiNavGridZSize; z++)
                {
                    m_grid[x, z] = new AiNavNode();
                }
            }
        }

        /// <summary>
        /// Clears the blocks and the start node and relinks neighbours. The lane limits are stored
        /// first because AiNavNode.init reads them.
        /// </summary>
        public void init(int _leftmostLane, int _rightmostLane)
        {
            m_startNode = null;
            m_leftmostLane = _leftmostLane;
            m_rightmostLane = _rightmostLane;
            for (int x = 0; x < AiNavGridXSize; x++)
            {
                for (int z = 0; z < AiNavGridZSize; z++)
                {
                    m_grid[x, z].init(this, x, z);
                }
            }
        }

        public GameObject GetSmartAI()
        {
            return m_smartAi;
        }

        /// <summary>
        /// 0 when no route was found or no start node was set; otherwise at least 10, one node per
        /// row from 0 to 9 plus any sideways steps.
        /// </summary>
        public int GetPathStackDepth()
        {
            return m_numNodesInPath;
        }

        public AiNavNode getNode(int _x, int _z)
        {
            return m_grid[_x, _z];
        }

        public AiNavNode getStartNode()
        {
            return m_startNode;
        }

        public void pushPathNode(AiNavNode _node)
        {
            m_pathArray[m_numNodesInPath++] = _node;
        }

        public AiNavNode popPathNode()
        {
            AiNavNode node = null;
            if (m_numNodesInPath > 0)
            {
                m_numNodesInPath--;
                node = m_pathArray[m_numNodesInPath];
            }
            return node;
        }

        public float getPathX(int _index)
        {
            return m_pathArray[_index].getX();
        }

        public GameObject getPathBlocker(int _index)
        {
            return ((m_pathArray[_index]).getBlocker());
        }

        /// <summary>
        /// Sets the start node and the blocked cells from the scene, relying on the reset done by
        /// init just before. The left and right variants start one lane over from the target lane.
        /// </summary>
        public void populateGrid(GameObject _smartAi, int _targetLane, bool _leftGrid = false, bool _rightGrid = false)
        {
            m_smartAi = _smartAi;
            int targetLane = _targetLane;
            m_startNode = null;

            // These bounds use columns 0 and 4 rather than the lane limits. A left grid at lane 0
            // or a right grid at lane 4 gets no start node and therefore an empty path.
            if(_leftGrid && targetLane > 0)
            {
                m_startNode = m_grid[targetLane - 1, 0];
            }
            else if (_rightGrid && targetLane < AiNavGridXSize - 1)
            {
                m_startNode = m_grid[targetLane + 1, 0];
            }
            else if (_leftGrid == false && _rightGrid == false)
            {
                m_startNode = m_grid[targetLane, 0];
            }

            m_zStart = (int)(m_smartAi.transform.position.z / MathHelper.FeetToMeters);

            // Other AiNavBrains are Active(Fodder, props)
            if (EchoServiceLocator.singleton.FodderSpawner)
            {

                var fodderCars = EchoServiceLocator.singleton.FodderSpawner.FodderCars;
                foreach (var item in fodderCars)
                {                
                    // Tumbling fodder cars and pooled, inactive ones are not treated as obstacles.
                    if (item.Tumbling == false && EchoServiceLocator.singleton.PoolableManager.IsObjectPooledAndInactive(item.gameObject) == false)
                    {
                        addEvalInteractive(item.gameObject);
                    }
                }

                var staticHazards = EchoServiceLocator.singleton.FodderSpawner.StaticHazards;
                foreach (var item in staticHazards)
                {
                    // Example: a hazard in row 3 blocks rows 2 through 5 of its lane.
                    addEvalInteractive(item, -1); //behind
                    addEvalInteractive(item);//add before.  
                    addEvalInteractive(item, 1); // Straddle the hazard
                    addEvalInteractive(item, 2); // 40 feet ahead +-
                }

                //set the center lane to be blocked
                var blocks = EchoServiceLocator.singleton.LaneBuilder.Blocks;
                foreach (var item in blocks)
                {
                    RoadTileScript road = item.GetComponent<RoadTileScript>();
                    if (road.MyLaneRestriction == RoadTileScript.LaneRestriction.CenterBlocked)
                    {
                        // Blocks rows from the tile's own row onward, as many as 150 divided by
                        // FeetToMeters and by the 20-foot row; rows past 9 are dropped.
                        int maxBlockedCount = (int)(150.0f / MathHelper.FeetToMeters / 20.0f);
                        for (int z = 0; z < maxBlockedCount; z++)
                        {
                            addEvalInteractive(item, z);
                        }
                    }
                }
            }

            // Player
            GameObject playerCar = EchoServiceLocator.singleton.PlayerCar.gameObject;
            // The player blocks its cell unless this grid belongs to the player car itself.
            if (playerCar && playerCar != _smartAi)
            {
                addEvalInteractive(playerCar); // add grids around the smart car
            }
        }

        public void findPath()
        {
            m_numNodesInPath = 0;
            if (m_startNode != null)
            {
                m_startNode.traverse(AiNavSide.NavBottom);
            }
        }

        public void madeItToEnd()
        {
        }

        /// <summary>
        /// Example: an object 50 feet ahead of m_zStart lands in row 2, since 50 / 20 = 2.5 is
        /// truncated. Truncation rounds toward zero, so objects less than 20 feet behind also fall
        /// in row 0 before any offset is added.
        /// </summary>
        public void addEvalInteractive(GameObject _interactive, int _zOffset = 0)
        {
            int x = MathHelper.calculateLane(_interactive.transform.position.x);
            int z = (int)(((_interactive.transform.position.z / MathHelper.FeetToMeters) - m_zStart) / 20.0f);

            z += _zOffset; // Spawn interactive object N units in front of current offset

            // Anything off the grid is ignored rather than clamped.
            if (x >= 0 && x < AiNavGridXSize && z >= 0 && z < AiNavGridZSize)
            {
                m_grid[x, z].setBlocked(true, _interactive);
            }
        }
    }
}
