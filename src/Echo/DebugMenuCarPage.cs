/*
 * Edits the player car at run time: swipe sensitivity, god mode and weapon cheats, an XP read-out,
 * and the car's fire managers with their managed shots. Initialize caches the car, its HealthComp,
 * FireConfigManager, child WeaponLaunchers and the "Weapons" prefab names; while no car is found,
 * the GUI callback shows a notice and calls Initialize again on each pass. CustomizedOnGUI picks
 * one fire manager by a wrapping index and hands it to FireManagerGUI, which edits its
 * type-specific settings and shot list and passes the selected shot to ManagedShotGUI. The
 * selection indices are fields, so a choice persists from one GUI pass to the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Echo
{
	public class DebugMenuCarPage : DebugMenuPage
	{		
		/// <summary>
		/// Width of the label between each pair of &lt;&lt; and &gt;&gt; buttons, shared by the
		/// shot, projectile-type and launcher selectors.
		/// </summary>
		const float kButtonSelectLabelWidth = 180;
		
		HealthComp m_healthComp;
		CarScript m_carScript;
		FireConfigManager m_fireConfigManager;
		/// <summary>
		/// Filled once by Initialize from the car's children; the launcher selector cycles through
		/// this list, and a shot's launcher is shown only if it is in it.
		/// </summary>
		List<WeaponLauncher> m_weapLaunchers;
		/// <summary>
		/// Names from the prefab map's "Weapons" category; a shot's m_projectileType must equal one
		/// of these for its selector to be drawn.
		/// </summary>
		List<string> m_projectileTypes;
		
		Vector2 m_scrollPosition = Vector2.zero;
		
		/// <summary>
		/// Leaves every field unset and registers no CustomOnGUI callback; only the public
		/// constructor wires the page up.
		/// </summary>
		protected DebugMenuCarPage ()
		{
		}
		
		public DebugMenuCarPage (DebugMenu debugMenu, string name) : base (debugMenu, name)
		{
			// Runs before the callback is registered, so the fields are already filled on the
			// first draw if the car exists by then.
			Initialize ( );
			
			CustomOnGUI = new Action (  CustomizedOnGUI );
		}	
		
		/// <summary>
		/// If PlayerCar is null, nothing else is assigned and the other fields keep their previous
		/// values; CustomizedOnGUI tests only m_carScript before using them all.
		/// </summary>
		void Initialize ( )
		{
			m_carScript = EchoServiceLocator.singleton.PlayerCar;
			if ( m_carScript != null )
			{
				m_weapLaunchers = m_carScript.GetComponentsInChildren<WeaponLauncher> ( ).ToList ( );
				m_healthComp = m_carScript.GetComponent<HealthComp> ( );
				m_fireConfigManager = m_carScript.GetComponent<FireConfigManager> ( );
				m_projectileTypes = EchoServiceLocator.singleton.PrefabMap.GetNamesForCategory ( "Weapons" );
			}
		}
		
		/// <summary>
		/// m_fireManagerIndex only ever grows and is applied modulo the manager count: with 3
		/// managers, index 4 selects manager 1. m_projectileTypeIndex and m_weapLauncherIndex are
		/// recomputed from the shown shot on each pass.
		/// </summary>
		int m_fireConfigIndex = 0;
		int m_fireManagerIndex = 0;
		int m_managedShotIndex = 0;
		int m_projectileTypeIndex = 0;
		int m_weapLauncherIndex = 0;
		void CustomizedOnGUI ( )
		{
			// Returns before BeginScrollView, so no layout groups are left open on this path.
			if ( m_carScript == null )
			{
				GUILayout.Label ( "Player Car not found.");
				Initialize ( );
				return;
			}
			
			m_scrollPosition = GUILayout.BeginScrollView ( m_scrollPosition );

			GUILayout.BeginHorizontal ( );
			GUILayout.Label ( PlayerDyn.SwipeSensitivity.ToString(), GUILayout.Width(125));
			// The slider bounds the value to the range 1 to 15; the label on the left shows the
			// current value.
			PlayerDyn.SwipeSensitivity = GUILayout.HorizontalSlider ( PlayerDyn.SwipeSensitivity, 1, 15 );
			GUILayout.EndHorizontal ( );
			
			// Each toggle is written back on every pass, so the car's flags always match what the
			// page shows.
			m_healthComp.GodMode = GUILayout.Toggle ( m_healthComp.GodMode, "God Mode" );
			m_carScript.KillerWeapons = GUILayout.Toggle ( m_carScript.KillerWeapons, "Killer Weapons" );
			m_carScript.InfiniteWeapons = GUILayout.Toggle ( m_carScript.InfiniteWeapons, "Infinite Weapons" );
			
			// Both stats are read by key on each pass and only displayed; nothing here writes
			// them.
			int iLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem ( "kExpLevel" );
			int xpForLevel = EchoServiceLocator.singleton.StatsManager.GetIntItem ( "kExpForLevel" );
			
			GUILayout.Label ( "Current XP Level: " + iLevel.ToString ( ) );
			
			GUILayout.Label ( "Current XP Points: " + xpForLevel.ToString ( ) );

			// Weapon editor: one fire manager of the car at a time; its button steps to the next.
			FireManager[] fireManagers = m_carScript.GetComponentsInChildren<FireManager> ( );
			// Fire managers are fetched again on every pass, so the same modulo index may select a
			// different manager if the set of managers changes. Clicking advances to the next one
			// and resets the shot index, because that index referred to the previous manager's
			// shot list.
			if ( fireManagers.Length > 0 && GUILayout.Button ( "Fire Manager: " + fireManagers[m_fireManagerIndex % fireManagers.Length].name ) )
			{
				m_fireManagerIndex++;
				m_managedShotIndex = 0;
			}
			if ( fireManagers.Length > 0 )
				FireManagerGUI ( fireManagers[m_fireManagerIndex % fireManagers.Length] );
									
			GUILayout.EndScrollView ( );
		}
		
		/// <summary>
		/// Type-specific sections are chosen by as-casts, so each section appears only for a
		/// manager of that type. The shot-list controls below are drawn for any manager, even one
		/// with no shots yet.
		/// </summary>
		void FireManagerGUI ( FireManager fireManager )
		{
			if ( fireManager != null )
			{
				if ( fireManager.m_managedShots.Count > 0 )
				{
					GUILayout.BeginHorizontal ( );
					GUILayout.Label ( "Powerup Category" );
					fireManager.m_powerupCategory = GUILayout.TextField ( fireManager.m_powerupCategory );
					GUILayout.EndHorizontal ( );
					
					DoubleTapFireManager doubleTapFireManager = fireManager as DoubleTapFireManager;	
					if ( doubleTapFireManager != null )
					{
						GUILayout.BeginHorizontal ( );
						GUILayout.Label ( "m_cooldown" );
						// A value of -1000 is shown as an empty field, and any text that does not
						// parse, including an empty field, stores -1000. Typing "0.5" sets 0.5;
						// clearing the field sets -1000, which is then shown empty again.
						string cooldown = doubleTapFireManager.m_cooldown == -1000 ? string.Empty : doubleTapFireManager.m_cooldown.ToString ( );
						cooldown = GUILayout.TextField ( cooldown );
						float fCooldown;
						if ( float.TryParse ( cooldown, out fCooldown ) )
							doubleTapFireManager.m_cooldown = fCooldown;
						else
							doubleTapFireManager.m_cooldown = -1000;
						GUILayout.EndHorizontal ( );
					}
					
					FixedRateFireManager fixedRateFireManager = fireManager as FixedRateFireManager;
					if ( fixedRateFireManager != null )
					{
						fixedRateFireManager.OnlyOnInputDown = GUILayout.Toggle ( fixedRateFireManager.OnlyOnInputDown, "Only Fire On Input Down" );
						
						GUILayout.BeginHorizontal ( );
						GUILayout.Label ( "Fire Interval" );
						string fireInterval = fixedRateFireManager.FireInterval == -1000 ? string.Empty : fixedRateFireManager.FireInterval.ToString ( );
						fireInterval = GUILayout.TextField ( fireInterval );
						float fInterval;
						if ( float.TryParse ( fireInterval, out fInterval ) )
							fixedRateFireManager.FireInterval = fInterval;
						else
							fixedRateFireManager.FireInterval = -1000;
						GUILayout.EndHorizontal ( );
					}
					
					BurstFireManager burstFireManager = fireManager as BurstFireManager;
					if ( burstFireManager != null )
					{					
						burstFireManager.UseTapToShoot = GUILayout.Toggle ( burstFireManager.UseTapToShoot, "Use Tap To Shoot" );
					 	burstFireManager.UseSwipeUpToShoot = GUILayout.Toggle ( burstFireManager.UseSwipeUpToShoot, "Use Swipe Up To Shoot" );
					 	burstFireManager.UseSwipeDownToShoot = GUILayout.Toggle ( burstFireManager.UseSwipeDownToShoot, "Use Swipe Down To Shoot" );
					
						GUILayout.BeginHorizontal ( );
						GUILayout.Label ( "Projectiles Per Sec", GUILayout.Width ( 125 ));
						// Parsed as an int, so text such as "2.5" fails and stores -1000 like an
						// empty field.
						string projectilesPerSec = burstFireManager.ProjectilesPerSec == -1000 ? string.Empty : burstFireManager.ProjectilesPerSec.ToString ( );
						projectilesPerSec = GUILayout.TextField ( projectilesPerSec );
						int iBurstRate;
						if ( int.TryParse ( projectilesPerSec, out iBurstRate ) )
							burstFireManager.ProjectilesPerSec = iBurstRate;
						else
							burstFireManager.ProjectilesPerSec = -1000;
						GUILayout.EndHorizontal ( );
						
						GUILayout.BeginHorizontal ( );
						GUILayout.Label ( "Projectiles Per Burst", GUILayout.Width ( 125 ));
						// The string variable from the previous row is reused here to hold the
						// projectiles-per-burst text.
						projectilesPerSec = burstFireManager.ProjectilesPerBurst == -1000 ? string.Empty : burstFireManager.ProjectilesPerBurst.ToString ( );
						projectilesPerSec = GUILayout.TextField ( projectilesPerSec );
						if ( int.TryParse ( projectilesPerSec, out iBurstRate ) )
							burstFireManager.ProjectilesPerBurst = iBurstRate;
						else
							burstFireManager.ProjectilesPerBurst = -1000;
						GUILayout.EndHorizontal ( );
						
						GUILayout.BeginHorizontal ( );
				 		GUILayout.Label ( "Burst Interval", GUILayout.Width ( 125 ));
				 		string burstInterval = burstFireManager.BurstInterval == -1000 ? string.Empty : burstFireManager.BurstInterval.ToString ( );
						burstInterval = GUILayout.TextField ( burstInterval );
				 		float fInterval;
						if ( float.TryParse ( burstInterval, out fInterval ) )
						{
							// The timer is reset when the interval changes, so a new interval
							// takes effect at once and not after the old countdown ends.
							if ( fInterval != burstFireManager.BurstInterval )
								burstFireManager.BurstTimer = fInterval;
				 			burstFireManager.BurstInterval = fInterval;
						}
						else
							burstFireManager.BurstInterval = -1000;
				 		GUILayout.EndHorizontal ( );

					}
					
					GUILayout.BeginHorizontal ( );
					GUILayout.Label ( "Managed Shot", GUILayout.Width(125) );
					// Stepping back from 0 wraps to the last shot: with 3 shots, index 0 becomes
					// 2.
					if ( GUILayout.Button ( "<<" ) )
					{
						m_managedShotIndex--;
						if ( m_managedShotIndex < 0 )
							m_managedShotIndex = fireManager.m_managedShots.Count - 1;
					}
					// Shows the shot's index in the list, not a name.
					GUILayout.Label ( m_managedShotIndex.ToString (), GUILayout.Width(kButtonSelectLabelWidth) );

					if ( GUILayout.Button ( ">>" ) )
					{
						m_managedShotIndex++;
						if ( m_managedShotIndex >= fireManager.m_managedShots.Count )
							m_managedShotIndex = 0;
					}
					GUILayout.EndHorizontal ( );
				}
				
				GUILayout.BeginHorizontal ( );
				// A new shot starts with the first launcher and the first projectile type, if there
				// are any, and becomes the selected shot.
				if ( GUILayout.Button ( "Add Managed Shot" ) )
				{
					ManagedShot managedShot = new ManagedShot ( );
					managedShot.m_launcher = m_weapLaunchers.Count > 0 ? m_weapLaunchers[0] : null;
					managedShot.m_projectileType = m_projectileTypes.Count > 0 ? m_projectileTypes[0] : null;
					fireManager.m_managedShots.Add ( managedShot );
					// Selecting the new last entry makes the editor below show the shot just
					// added.
					m_managedShotIndex = fireManager.m_managedShots.Count - 1;
				}
				
				if ( fireManager.m_managedShots.Count > 0 &&
					GUILayout.Button ( "Remove Managed Shot" ) )
				{
					// The shot is looked up by the current index and removed from the list; the
					// index is then reset to 0 so that it stays in range, and if the list is now
					// empty, the Count test below skips the shot editor.
					fireManager.m_managedShots.Remove ( fireManager.m_managedShots[m_managedShotIndex] );
					m_managedShotIndex = 0;
				}
				GUILayout.EndHorizontal ( );
				
				if ( fireManager.m_managedShots.Count > 0 )
				{
					// The index is kept in range by wrapping on << and >>, by the add step that
					// selects the last entry and by the reset after removal.
					ManagedShotGUI ( fireManager.m_managedShots[m_managedShotIndex] );
				}
			}
		}

		/// <summary>
		/// An empty projectile type or a null launcher is first defaulted to the first entry of its
		/// list. A value that is not in its list makes IndexOf or Contains fail, so that selector
		/// is not drawn and the value is kept. Each selector writes its choice back to the shot on
		/// every pass, so a click takes effect at once.
		/// </summary>
		void ManagedShotGUI ( ManagedShot managedShot )
		{
			if ( managedShot != null )
			{
				GUILayout.BeginHorizontal ( );
				if ( string.IsNullOrEmpty(managedShot.m_projectileType) && m_projectileTypes.Count > 0 )
				{
					managedShot.m_projectileType = m_projectileTypes[0];
				}
				
				// -1 here means the shot's type is not among the "Weapons" names, and the
				// projectile-type row stays empty.
				m_projectileTypeIndex = m_projectileTypes.IndexOf ( managedShot.m_projectileType );
				if ( m_projectileTypeIndex >= 0 )
				{
					GUILayout.Label ( "Projectile Type", GUILayout.Width ( 125 ) );

					if ( GUILayout.Button ( "<<" ) )
					{
						m_projectileTypeIndex--;
						if ( m_projectileTypeIndex < 0 )
							m_projectileTypeIndex = m_projectileTypes.Count - 1;
					}
					// Falls back to a fixed label when the list entry itself is null.
					string projectileType = (m_projectileTypes[m_projectileTypeIndex] != null) ? m_projectileTypes[m_projectileTypeIndex] : "NO DEF PROJ TYPES";
					GUILayout.Label ( projectileType, GUILayout.Width ( kButtonSelectLabelWidth ) );

					if ( GUILayout.Button ( ">>" ) )
					{
						m_projectileTypeIndex++;
						if ( m_projectileTypeIndex >= m_projectileTypes.Count )
							m_projectileTypeIndex = 0;
					}							            
					// Stores the selected name even when neither button was pressed; it then
					// equals the value the shot already had.
					managedShot.m_projectileType = m_projectileTypes[m_projectileTypeIndex];
				}
				GUILayout.EndHorizontal ( );
				
				if ( managedShot.m_launcher == null && 
					m_weapLaunchers.Count > 0 )
				{
					managedShot.m_launcher = m_weapLaunchers[0];
				}
				
				// A launcher not among those found on the car hides the selector, as an unknown
				// type does.
				if ( m_weapLaunchers.Contains ( managedShot.m_launcher ) )
				{
					GUILayout.BeginHorizontal ( );
					// Found by reference in the list gathered from the car, so the index matches
					// the launcher the shot holds.
					m_weapLauncherIndex = m_weapLaunchers.IndexOf ( managedShot.m_launcher );
					GUILayout.Label ( "Weapon Launcher", GUILayout.Width ( 125 ) );
					
					if ( GUILayout.Button ( "<<" ) )
					{
						m_weapLauncherIndex--;
						if ( m_weapLauncherIndex < 0 )
							m_weapLauncherIndex = m_weapLaunchers.Count - 1;
					}
					
					string weapLauncherName = m_weapLaunchers[m_weapLauncherIndex].name;
					GUILayout.Label ( weapLauncherName, GUILayout.Width ( kButtonSelectLabelWidth ) );
					
					if ( GUILayout.Button ( ">>" ) )
					{
						m_weapLauncherIndex++;
						if ( m_weapLauncherIndex >= m_weapLaunchers.Count )
							m_weapLauncherIndex = 0;
					}							
					
					// Writes back the launcher at the possibly stepped index; e.g. with 2
					// launchers, >> from index 1 wraps to 0.
					managedShot.m_launcher = m_weapLaunchers[m_weapLauncherIndex];
					GUILayout.EndHorizontal ( );
				}
				
				GUILayout.BeginHorizontal ( );
				GUILayout.Label ( "Delay", GUILayout.Width ( 125 ) );
				// Delay, both spreads, both smoothers and the homing radius all use the same -1000
				// empty-field scheme, and the delay and fDelay variables are reused for each of
				// them.
				string delay = managedShot.m_delay == -1000 ? string.Empty : managedShot.m_delay.ToString ( );
				delay = GUILayout.TextField ( delay );
				float fDelay;
				if ( float.TryParse ( delay, out fDelay ) )
					managedShot.m_delay = fDelay;
				else
					managedShot.m_delay = -1000;
				GUILayout.EndHorizontal ( );
				
				GUILayout.BeginHorizontal ( );
				GUILayout.Label ( "H Spread", GUILayout.Width ( 125 ) );
				delay = managedShot.m_hSpread == -1000 ? string.Empty : managedShot.m_hSpread.ToString ( );
				delay = GUILayout.TextField ( delay );
				if ( float.TryParse ( delay, out fDelay ) )
					managedShot.m_hSpread = fDelay;
				else
					managedShot.m_hSpread = -1000;
				GUILayout.EndHorizontal ( );
				
				GUILayout.BeginHorizontal ( );
				GUILayout.Label ( "V Spread", GUILayout.Width ( 125 ) );
				delay = managedShot.m_vSpread == -1000 ? string.Empty : managedShot.m_vSpread.ToString ( );
				delay = GUILayout.TextField ( delay );
				if ( float.TryParse ( delay, out fDelay ) )
					managedShot.m_vSpread = fDelay;
				else
					managedShot.m_vSpread = -1000;
				GUILayout.EndHorizontal ( );
				
				GUILayout.BeginHorizontal ( );
				GUILayout.Label ( "Pitch Smoother", GUILayout.Width ( 125 ) );
				delay = managedShot.m_pitchSmoother == -1000 ? string.Empty : managedShot.m_pitchSmoother.ToString ( );
				delay = GUILayout.TextField ( delay );
				if ( float.TryParse ( delay, out fDelay ) )
					managedShot.m_pitchSmoother = fDelay;
				else
					managedShot.m_pitchSmoother = -1000;
				GUILayout.EndHorizontal ( );
				
				GUILayout.BeginHorizontal ( );
				GUILayout.Label ( "Heading Smoother", GUILayout.Width ( 125 ) );
				delay = managedShot.m_headingSmoother == -1000 ? string.Empty : managedShot.m_headingSmoother.ToString ( );
				delay = GUILayout.TextField ( delay );
				if ( float.TryParse ( delay, out fDelay ) )
					managedShot.m_headingSmoother = fDelay;
				else
					managedShot.m_headingSmoother = -1000;
				GUILayout.EndHorizontal ( );
				
				GUILayout.BeginHorizontal ( );
				GUILayout.Label ( "Homing Radius", GUILayout.Width ( 125 ) );
				delay = managedShot.m_homingRadius == -1000 ? string.Empty : managedShot.m_homingRadius.ToString ( );
				delay = GUILayout.TextField ( delay );
				if ( float.TryParse ( delay, out fDelay ) )
					managedShot.m_homingRadius = fDelay;
				else
					managedShot.m_homingRadius = -1000;
				GUILayout.EndHorizontal ( );
			}
		}
	}
}
