/*
 * Drives an enemy helicopter that rides a spline and fires through up to five BurstFireManager
 * slots: three aimed at the player car and two at objects tagged "Fodder". Start points the player
 * car's target at this helicopter and emits the hazard-lowering signal. The fodder shooters record
 * each target they pick in m_fodderTargets, so later shots pick a different one.
 * SplineAnimatorFinish and HealthWentToZero share one teardown: stop the spline, drop queued shots
 * and targets, then remove the spline and the helicopter. HealthComp sends HealthWentToZero when
 * health hits zero, and OnDestroy reports the death to the AI spawner.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using VelvaLia.Util.Impl;
using SplineKitPro;

namespace Echo
{
	public class EnemyHeliBrain : MonoBehaviour
	{
		/// <summary>
		/// Any fire manager may be left unassigned; each shooting method checks for null and then
		/// does nothing.
		/// </summary>
		[SerializeField] private BurstFireManager m_leftFireManager;
		[SerializeField] private BurstFireManager m_centerFireManager;
		[SerializeField] private BurstFireManager m_rightFireManager;
		[SerializeField] private BurstFireManager m_leftFodderFireManager;
		[SerializeField] private BurstFireManager m_rightFodderFireManager;

		private GameObject m_target;
		private HealthComp m_healthComp;
		private SKSplineAnimator m_splineAnim;
		/// <summary>
		/// Holds the fodder already shot at; both search methods skip these entries, and the list
		/// only empties in the teardown methods.
		/// </summary>
		private List<GameObject> m_fodderTargets = new List<GameObject>();

		private void Start()
		{
			m_healthComp = gameObject.GetComponent<HealthComp>();
			m_healthComp.ResetHealth();
			m_splineAnim = gameObject.GetComponent<SKSplineAnimator>();

			EchoServiceLocator.singleton.PlayerCar.SetTarget( gameObject );
			EchoSignalManager.Instance.EmitSignal( "kLowerHazards" );
		}

		private void OnDestroy()
		{
			// Runs whenever Unity destroys this object, so the AI spawner hears of the death
			// however it came about.
			EchoServiceLocator.singleton.AiSpawner.SmartAiDied( gameObject, 0f );
		}

		private void OnSpawnEnemyCopter( )
		{
		}

		/// <summary>
		/// Picks the nearest untargeted fodder on one side and ahead. The side comes from the sign
		/// of the offset along transform.right, with negative meaning left, and a positive dot with
		/// transform.forward keeps only fodder in front. For an offset of (-3, 0, 4) in the
		/// helicopter's own axes, the right component is -3 so it counts as left, forward is 4 so
		/// it is ahead, and its distance is 5. Returns null when nothing qualifies.
		/// </summary>
		private GameObject FindClosestFodder( bool left )
		{
			GameObject closestFodder = null;
			float closestDist = float.MaxValue;
			GameObject[] allFodder = GameObject.FindGameObjectsWithTag("Fodder");
			for( int i = 0; i < allFodder.Length; ++i )
			{
				if( m_fodderTargets.Contains(allFodder[i]) )
					continue;

				Vector3 fodderDir = allFodder[i].transform.position - transform.position;
				bool isLeft = Vector3.Dot( fodderDir, transform.right ) < 0.0f;
				if( left && isLeft || !left && !isLeft )
				{
					if( Vector3.Dot( transform.forward, fodderDir ) > 0.0f )
					{
						float dist = Vector3.Distance( transform.position, allFodder[i].transform.position );
						if( dist >= 0.0f && dist < closestDist )
						{
							closestFodder = allFodder[i];
							closestDist = dist;
						}
					}
				}
			}

			return closestFodder;
		}

		/// <summary>
		/// Applies the same forward and already-targeted filters with no side test and keeps the
		/// largest distance; returns null when no fodder is ahead.
		/// </summary>
		private GameObject FindFurthestFodder()
		{
			GameObject furthestFodder = null;
			float furthestDist = 0.0f;
			GameObject[] allFodder = GameObject.FindGameObjectsWithTag("Fodder");
			for( int i = 0; i < allFodder.Length; ++i )
			{
				if( m_fodderTargets.Contains(allFodder[i]) )
					continue;

				Vector3 fodderDir = allFodder[i].transform.position - transform.position;
				if( Vector3.Dot( transform.forward, fodderDir ) > 0.0f )
				{
					float dist = Vector3.Distance( transform.position, allFodder[i].transform.position );
					if( dist > furthestDist )
					{
						furthestFodder = allFodder[i];
						furthestDist = dist;
					}
				}
			}

			return furthestFodder;
		}

		private void Shoot( SKCmd cmd )
		{
			// The lane of the player's x position picks the gun: lanes below 2 use the right
			// manager, lanes above 2 use the left, and lane 2 uses the center, so lane 0 fires
			// ShootRight.
			int laneIndex = MathHelper.calculateLane( EchoServiceLocator.singleton.PlayerCar.transform.position.x );
			if( laneIndex < 2 )
			{
				ShootRight( cmd );
			}
			else if( laneIndex > 2 )
			{
				ShootLeft( cmd );
			}
			else
			{
				ShootCenter( cmd );
			}
		}

		private void ShootLeft( SKCmd cmd )
		{
			if( m_leftFireManager != null )
			{
				GameObject playerCar = EchoServiceLocator.singleton.PlayerCar.gameObject;
				m_leftFireManager.SetTarget( playerCar );
				m_leftFireManager.Shoot();
			}
		}

		private void ShootCenter( SKCmd cmd )
		{
			if( m_centerFireManager != null )
			{
				GameObject playerCar = EchoServiceLocator.singleton.PlayerCar.gameObject;
				m_centerFireManager.SetTarget( playerCar );
				m_centerFireManager.Shoot();
			}
		}

		private void ShootRight( SKCmd cmd )
		{
			if( m_rightFireManager != null )
			{
				GameObject playerCar = EchoServiceLocator.singleton.PlayerCar.gameObject;
				m_rightFireManager.SetTarget( playerCar );
				m_rightFireManager.Shoot();
			}
		}

		private void ShootFodderLeft( SKCmd cmd )
		{
			if( m_leftFodderFireManager != null )
			{
				GameObject target = FindClosestFodder(true);
				if( target != null )
				{
					// This only makes sense if every fodder left only shoots at one target. Going with it though, as it adds variation.
					m_fodderTargets.Add( target );
				}

				// When no fodder qualifies, the manager still fires, with a null target.
				m_leftFodderFireManager.SetTarget( target );
				m_leftFodderFireManager.Shoot();
			}
		}

		private void ShootFodderRight( SKCmd cmd )
		{
			if( m_rightFodderFireManager != null )
			{
				GameObject target = FindClosestFodder(false);
				if( target != null )
				{
					// This only makes sense if every fodder right only shoots at one target. Going with it though, as it adds variation.
					m_fodderTargets.Add( target );
				}

				m_rightFodderFireManager.SetTarget( target );
				m_rightFodderFireManager.Shoot();
			}
		}

		private void SplineAnimatorFinish()
		{
			// Halts the animator and rewinds it to tVal 0 with unit velocity, then evaluates it at
			// that point before anything is removed.
			m_splineAnim.Run = false;
			m_splineAnim.Velocity = 1f;
			m_splineAnim.tVal = 0f;
			m_splineAnim.Evaluate();

			// Queued shots are cleared on the left and right managers, then pending spline
			// commands are cleared, so none of them fire during teardown.
			if( m_leftFireManager != null )
				m_leftFireManager.ClearDelayedShots();
			if( m_rightFireManager != null )
				m_rightFireManager.ClearDelayedShots();

			m_splineAnim.ClearDelayedCommands();

			m_fodderTargets.Clear();

			// Exterminate the helicopter and the spline it is riding
			TALDEVANGameObject.Exterminate( m_splineAnim.SplineGameObject, 0.0f );
			TALDEVANGameObject.Exterminate( gameObject, 0.0f );
		}

		private void HealthWentToZero( string hitByType )
		{
			// Reached through HealthComp's SendMessage once health reaches zero, after HealthComp
			// has already set up its explosion and removal.
			m_splineAnim.Run = false;
			m_splineAnim.Velocity = 1f;
			m_splineAnim.tVal = 0f;
			m_splineAnim.Evaluate();

			if( m_leftFireManager != null )
				m_leftFireManager.ClearDelayedShots();
			if( m_rightFireManager != null )
				m_rightFireManager.ClearDelayedShots();

			m_splineAnim.ClearDelayedCommands();

			m_fodderTargets.Clear();

			// Exterminate the helicopter and the spline it is riding
			TALDEVANGameObject.Exterminate( m_splineAnim.SplineGameObject, 0.0f );
			TALDEVANGameObject.Exterminate( gameObject, 0.0f );
		}
	}
}
