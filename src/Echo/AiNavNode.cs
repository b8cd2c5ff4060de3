/*
 * One cell of AiNavGrid, holding its blocked state, the object blocking it and links to its four
 * neighbours. traverse is a recursive depth-first search that pushes each visited cell onto the
 * grid's path. It goes forward first, then sideways in the order the grid's road coverage prefers,
 * and pops the cell again on a dead end. The search uses up the links and open flags that init
 * sets, so init must run before each new search.
 */
using UnityEngine;

namespace Echo
{
    public class AiNavNode
    {
        /// <summary>
        /// Each open flag starts true where a neighbour exists. traverse clears the flag for the
        /// side it entered from, and it stays cleared until the next init.
        /// </summary>
        private bool m_topOpen = false;
        private bool m_leftOpen = false;
        private bool m_rightOpen = false;
        private bool m_bottomOpen = false;
        private bool m_blocked = false;
        private GameObject m_blockerObj;
        private AiNavNode m_topNode = null;
        private AiNavNode m_leftNode = null;
        private AiNavNode m_rightNode = null;
        private AiNavNode m_bottomNode = null;
        private int m_x = 0;
        private int m_z = 0;
        private AiNavGrid m_grid = null;

        public AiNavNode()
        {
        }

        //this is bad form to call from the constructor
        public void init(AiNavGrid _grid, int _x, int _z)
        {
            // Relies on the grid having created every node and set its lane limits first, since
            // neighbours are fetched through getNode and compared with LeftmostLane and
            // RightmostLane.
            m_blocked = false;
            m_blockerObj = null;
            m_grid = _grid;
            m_x = _x;
            m_z = _z;
            m_topOpen = m_leftOpen = m_rightOpen = m_bottomOpen = false;

            m_topNode = m_leftNode = m_rightNode = m_bottomNode = null;

            // Sideways links stop at the grid's lane limits, so with lanes 1..3 a node in lane 1
            // has no left neighbour.
            if (m_x > _grid.LeftmostLane)
            {
                m_leftNode = _grid.getNode(m_x - 1, m_z);
                m_leftOpen = true;
            }

            if (m_x < _grid.RightmostLane)
            {
                m_rightNode = _grid.getNode(m_x + 1, m_z);
                m_rightOpen = true;
            }

            if (m_z > 0)
            {
                m_bottomNode = _grid.getNode(m_x, m_z - 1);
                m_bottomOpen = true;
            }

            if (m_z < AiNavGrid.AiNavGridZSize - 1)
            {
                m_topNode = _grid.getNode(m_x, m_z + 1);
                m_topOpen = true;
            }
        }

        /// <summary>
        /// Returns true once a path through this node reaches row 9, leaving the route on the
        /// grid's stack.
        /// </summary>
        public bool traverse(AiNavSide _fromSide)
        {
            if (m_blocked == true)
            {
                return false;
            }

            //push ourselves onto the stack
            m_grid.pushPathNode(this);

            // Reaching row 9 ends the search successfully, and this node stays pushed as the last
            // entry.
            if (m_z >= AiNavGrid.AiNavGridZSize - 1)
            {
                m_grid.madeItToEnd();
                return true;
            }

            // Closing the entry side stops the search from stepping straight back to where it came
            // from.
            if (_fromSide == AiNavSide.NavLeft)
            {
                m_leftOpen = false;
            }
            else if (_fromSide == AiNavSide.NavRight)
            {
                m_rightOpen = false;
            }

            //try to drive straight for as long as we can
            if (m_topOpen == true)
            {
                // Moving forward is always tried first, so sideways steps happen only to get
                // around a blocked or dead-end column.
                if (m_topNode.traverse(AiNavSide.NavBottom) == true)
                {
                    return true;
                }
            }

            //get the heading
            bool goLeft = false;
            bool goRight = false;
            // TrackPlayer prefers the side toward the player's lane and reads the player car's
            // position each time a node reaches this point.
            if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.TrackPlayer)
            {
                float xPos = EchoServiceLocator.singleton.PlayerCar.gameObject.transform.position.x;
                int playerLane = MathHelper.calculateLane(xPos);
                // A node in the player's lane or to its left prefers going right.
                if (m_x > playerLane)
                {
                    goLeft = true;
                }
                else
                {
                    goRight = true;
                }
            }
            else if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.Random)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    goLeft = true;
                }
                else
                {
                    goRight = true;
                }
            }
            else if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.FavorLeft)
            {
                goLeft = true;
            }
            else if (m_grid.AiRoadCoverage == AiNavBrain.RoadCoverage.FavorRight)
            {
                goRight = true;
            }

            // The preferred side is tried first and the other side second, so when both sides are
            // open, a node can escape either way whatever the mode.
            if (goRight == true)
            {
                if (m_rightOpen == true)
                {
                    if (m_rightNode.traverse(AiNavSide.NavLeft) == true)
                    {
                        return true;
                    }
                }

                if (m_leftOpen == true)
                {
                    if (m_leftNode.traverse(AiNavSide.NavRight) == true)
                    {
                        return true;
                    }
                }
            }
            else // go left
            {
                if (m_leftOpen == true)
                {
                    if (m_leftNode.traverse(AiNavSide.NavRight) == true)
                    {
                        return true;
                    }
                }

                if (m_rightOpen == true)
                {
                    if (m_rightNode.traverse(AiNavSide.NavLeft) == true)
                    {
                        return true;
                    }
                }
            }


            //we were in a dead end, so pop ourselves and tell our caller we are done
            m_grid.popPathNode();
            // Every node pushed on a failed branch is popped before false is returned, so a search
            // that fails from the start node leaves the path empty.
            return false;
        }

        public void print()
        {
        }

        public bool getBlocked()
        {
            return m_blocked;
        }

        public GameObject getBlocker()
        {
            return m_blockerObj;
        }

        /// <summary>
        /// AiNavGrid.addEvalInteractive calls this with true; a second object on the same cell
        /// replaces the first as the blocker.
        /// </summary>
        public void setBlocked(bool _val, GameObject _blocker)
        {
            m_blocked = _val;
            m_blockerObj = _blocker;
        }

        public int getX()
        {
            return m_x;
        }
    }
}
