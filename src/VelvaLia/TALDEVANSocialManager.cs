/*
 * Connects the game to Google Play Games through Unity's Social API. Start activates the Play
 * Games platform, creates the leaderboard and profile caches and starts authentication, whose
 * callback sets m_isAuthentiated and emits kSocialAuthenticated through TaldevanSignalManager.
 * Most other methods act only once that flag is set: LoadLeaderboard creates and caches a
 * leaderboard on first use and fetches its top scores, then LoadUserProfilesForLeaderboard fetches
 * the profiles of those scorers so GetUserName can answer from the cache. Scores and achievement
 * progress are reported through the platform, the latter as incremental steps while progress is
 * below one.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections;
using System.Collections.Generic;
using Range = UnityEngine.SocialPlatforms.Range;

namespace VelvaLia {

        //--------------------------------------
        // TALDEVAN Social Manager
        //--------------------------------------
        // Features:
        // 1] Authenticate user with Google PGP.
        // 2] Load the Local User's friends.
        // 3] Report progress on leaderboards.
        // 4] View leaderboards.
        // 5] View achievements.
        // 6] Report progress on achievements.
        // 7] Signal SocialAuthenticated when authenticated.
        
        public class TaldevanSocialManager : MonoBehaviour {
                
                /// <summary>
                /// Written only by the authentication callback in Start; false before that callback
                /// runs and after a failed attempt.
                /// </summary>
                protected bool m_isAuthentiated;
                /// <summary>
                /// Keyed by leaderboard id; an entry exists once LoadLeaderboard has created it,
                /// and ReportLeaderboardScore and GetLeaderboard act only on ids present here.
                /// </summary>
                protected Dictionary<string, ILeaderboard> m_leaderboards;
                /// <summary>
                /// Keyed by user id and filled from LoadUsers results; entries are only added or
                /// overwritten, never removed.
                /// </summary>
                protected Dictionary<string, IUserProfile> m_userProfiles;
                
                /// <summary>
                /// True from a progress report until its platform callback runs.
                /// </summary>
                protected bool m_isAchievementReporting;
                
                //--------------------------------------
                // MonoBehaviour methods
                
                protected virtual IEnumerator Start() {
                                // Order matters: the Play Games platform is activated before
                                // Social.localUser is used, so authentication goes to Play Games,
                                // and the caches exist before the authentication callback can let
                                // other methods proceed.
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager Start()" );
                                
                                // Enable Google Play Games debug mode
                                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
                                
                                // Activate PGP social API instead of Native Social API
                                GooglePlayGames.PlayGamesPlatform.Activate();
                                
                                // Remember leader boards and their data
                                m_leaderboards = new Dictionary<string, ILeaderboard>();
                                
                                // Temporary store for user profile data (this object has accessors, thus can't store them in the leader boards themselves)
                                m_userProfiles = new Dictionary<string, IUserProfile>();
                                
                                // Authenticate the player
                                Social.localUser.Authenticate( (bool success) => {
                                                if (success) {
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager Authenticate() Success: local user is " + Social.localUser.userName + ", " + Social.localUser.id );
                                                                // Listeners of kSocialAuthenticated take no
                                                                // parameters, matching how TaldevanSignalManager
                                                                // registers that signal.
                                                                m_isAuthentiated = true;
                                                                
                                                                // Notify success
                                                                TaldevanSignalManager.Instance.EmitSignal( TaldevanSignalManager.kSocialAuthenticated );
                                                }
                                                else {
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager Authenticate() Failed" );
                                                                // A failed attempt is not retried here, so the flag
                                                                // stays false and the gated methods keep doing
                                                                // nothing.
                                                                m_isAuthentiated = false;
                                                }
                                });
                                
                                // Start yields once and ends without waiting for the
                                // authentication result; code that depends on it is notified
                                // through kSocialAuthenticated.
                                yield return null;
                }
                
                //--------------------------------------
                // Class methods
                
                //--------------------------------------
                // Load the list of friends of the local user
                protected void LoadFriendsList() {
                                // Before authentication the call does nothing and logs nothing.
                                if (m_isAuthentiated) {
                                                // LoadFriends runs asynchronously; the callback's
                                                // flag says whether the friends list on
                                                // Social.localUser was filled.
                                                Social.localUser.LoadFriends( (bool success) => {
                                                                if (success) {
                                                                                // Friends are only logged; the list stays on
                                                                                // Social.localUser.friends and is not stored in this
                                                                                // class.
                                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadFriendsList() Received " + Social.localUser.friends.Length + " friends" );
                                                                                foreach( IUserProfile friend in Social.localUser.friends ) {
                                                                                                // Each friend is logged through the profile's own
                                                                                                // string form.
                                                                                                if(Debug.isDebugBuild) Debug.Log( friend );
                                                                                }
                                                                }
                                                                else {
                                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadFriendsList() Failed" );
                                                                }
                                                });
                                }
                }

                //--------------------------------------
                // Show a leaderboard display
                protected void ShowLeaderboard( string boardName )
                {
                                // Opens the Play Games leaderboard screen for this id directly,
                                // without the authentication check or cache the other leaderboard
                                // methods use.
                                GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI( boardName );
                }
                
                //--------------------------------------
                // Loads leaderboard data without displaying it
                protected void LoadLeaderboard( string boardName ) 
                {
                                // The null test covers calls made before Start has created the
                                // cache.
                                if (!m_isAuthentiated || null == m_leaderboards) {
                                                // The request is dropped, not queued, so it has to
                                                // be made again once authentication has succeeded.
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadLeaderboard(" + boardName + ") Not ready" );
                                                return;
                                }
                                
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadLeaderboard(" + boardName + ")" );
                                
                                // A board is created and cached only once per id; later calls
                                // reuse the same ILeaderboard and just reload its scores.
                                if (!m_leaderboards.ContainsKey(boardName)) {
                                                // First time this leaderboard is loaded
                                                ILeaderboard leaderboard = Social.CreateLeaderboard();
                                                leaderboard.id = boardName;
                                                // Requests ranks 1 to 25: Range takes a starting
                                                // rank and a count, so only this first page reaches
                                                // LoadUserProfilesForLeaderboard.
                                                leaderboard.range = new Range(1, 25);
                                                m_leaderboards[boardName] = leaderboard;
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadLeaderboard(" + boardName + ") Created" );
                                }
                                else {
                                                // A second request while a load is in flight returns
                                                // early, which keeps two LoadScores calls from
                                                // overlapping on one board.
                                                if (m_leaderboards[boardName].loading) {
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadLeaderboard(" + boardName + ") Already loading." );
                                                                return;
                                                }
                                }
                                
                                // Load data
                                m_leaderboards[boardName].LoadScores( (bool result) => {
                                                if (result) {
                                                                // The board is looked up again by name inside the
                                                                // callback; it is the same object the request was
                                                                // made on, since entries are never replaced after
                                                                // creation.
                                                                ILeaderboard leaderboard = m_leaderboards[boardName];
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadLeaderboard(" + boardName + ") Received " + leaderboard.scores.Length + " scores" );
                                                                
                                                                // Profiles are requested only when at least one
                                                                // score came back, so LoadUsers is never called with
                                                                // an empty id list from here.
                                                                if (leaderboard.scores.Length > 0) {
                                                                                // Load profiles for first (regular) batch of users
                                                                                LoadUserProfilesForLeaderboard( boardName );
                                                                }
                                                }
                                                else {
                                                                // A failed load keeps the board in the cache, so a
                                                                // later LoadLeaderboard call retries with the same
                                                                // object.
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadLeaderboard(" + boardName + ") Failed" );
                                                }
                                });
                }
                
                //--------------------------------------
                // For each entry in the Leader Board, load the user profile for those users present in the first score page.
                protected void LoadUserProfilesForLeaderboard( string boardName ) {
                                // Besides authentication, the board must already be in the cache,
                                // which holds when LoadLeaderboard calls this from its callback.
                                if ( !m_isAuthentiated || !m_leaderboards.ContainsKey(boardName) || null == m_userProfiles) {
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadUserProfilesForLeaderboard(" + boardName + ") Not ready" );
                                                return;
                                }
                                
                                // Create a list of users to load from the first page of leader board scores
                                List<string> users = new List<string>();
                                // The ids come from whatever scores the last completed load left
                                // on the board, within the range set in LoadLeaderboard.
                                foreach (IScore score in m_leaderboards[boardName].scores) {
                                                // Each score contributes its user id; an id
                                                // appearing twice is passed on twice.
                                                users.Add(score.userID);
                                }
                                
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadUserProfilesForLeaderboard(" + boardName + ") for " + users.Count + " users" );
                                
                                // LoadUsers answers asynchronously; until it does, GetUserName
                                // returns an empty string for these ids.
                                Social.LoadUsers(users.ToArray(), (profiles) => {
                                                // store each profile in dictionary
                                                foreach(IUserProfile profile in profiles) {
                                                                // A profile seen again from another board or a
                                                                // reload overwrites the earlier entry for the same
                                                                // id.
                                                                m_userProfiles[profile.id] = profile;
                                                }
                                });
                }
                
                
                //--------------------------------------
                // Reports user progress on timed challenges
                public void ReportLeaderboardScore( long highScore, string boardName ) 
                {
                                // A score is only sent for a board LoadLeaderboard has already
                                // cached; otherwise the call is dropped without a log.
                                // Short-circuiting keeps the dictionary from being touched before
                                // authentication.
                                if ( m_isAuthentiated && m_leaderboards.ContainsKey(boardName) ) 
                                {
                                                // The callback only logs; the cached board's scores
                                                // are not reloaded after a report.
                                                Social.ReportScore( highScore, boardName, (bool success) => {
                                                                if (success) {
                                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager ReportLeaderboardScore(" + highScore + ", " + boardName + ") Succeeded" );
                                                                }
                                                                else {
                                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager ReportLeaderboardScore(" + highScore + ", " + boardName + ") Failed" );
                                                                }
                                                });
                                }
                }
                
                
                //--------------------------------------
                // Retrieves cached leaderboard data
                public ILeaderboard GetLeaderboard( string boardName )
                {
                                // Returns the cached object even while a load is in progress, so
                                // its scores are those of the previous load or none yet.
                                if ( m_isAuthentiated && null != m_leaderboards && m_leaderboards.ContainsKey(boardName) ) 
                                {
                                                return m_leaderboards[boardName];
                                }
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager GetLeaderboard(" + boardName + ") Not found" );
                                // Null for an unknown board, before authentication, or before
                                // Start has created the cache.
                                return null;
                }
                
                //--------------------------------------
                // Get cached user name from user id, or empty string if not found or in the progress of querying.
                public string GetUserName( string userID )
                {
                                // Only profiles fetched by LoadUserProfilesForLeaderboard are
                                // known here; any other id, including the local user's, gives an
                                // empty string unless it also appeared on a loaded board.
                                if ( null != m_userProfiles && m_userProfiles.ContainsKey(userID) ) 
                                {
                                                return m_userProfiles[userID].userName;
                                }
                                return string.Empty;
                }
                
                //--------------------------------------
                // Gets the user name if signed in or 'Me' otherwise
                public string GetLocalUserName()
                {
                                // Falls back to the fixed text Me when the local user's name is
                                // empty.
                                string name = "Me";
                                if (Social.localUser.userName.Length > 0) {
                                                name = Social.localUser.userName;
                                }   
                                return name;
                }

                //--------------------------------------
                // Shows user achievements
                public void ShowAchievements()
                {
                                // Shows the platform achievements screen with no authentication
                                // check, unlike the loading and reporting methods below.
                                Social.ShowAchievementsUI();
                }
                
                //--------------------------------------
                // Loads cached user achievements
                protected void LoadAchievements()
                {
                                // Before authentication nothing happens; afterwards the platform's
                                // achievement list is fetched and only its length is logged,
                                // nothing is cached.
                                if (m_isAuthentiated) {
                                                Social.LoadAchievements( (IAchievement[] achievements) => {
                                                                if (achievements.Length > 0) {
                                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadAchievements() Received " + achievements.Length + " achievements" );
                                                                }
                                                                else {
                                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanSocialManager LoadAchievements() Error: no achievements found" );
                                                                }
                                                });
                                }
                }
                
                
                //--------------------------------------
                // Reports user progress on an achievement
                public void ReportAchievementProgress( string achievementID, double progress, bool forceShow = false )
                {
                                // Nothing is reported before authentication; after it, progress of
                                // zero or below is sent only when forceShow is set.
                                if (m_isAuthentiated) {
                                                // Protect against multiple runs when conditions are met and the Update isn't called in time.
                                                // Only if we meet the conditions to show the Achievement progress popup.
                                                if (progress > 0.0 || forceShow) {
                                                                // Set before the request and cleared in whichever
                                                                // callback answers it.
                                                                m_isAchievementReporting = true;
                                                                // Between 0 and 1, progress becomes whole steps:
                                                                // 0.456 gives 45. SetStepsAtLeast raises the stored
                                                                // count to these steps, so a repeated report of the
                                                                // same progress adds nothing.
                                                                if (progress > 0.0 && progress < 1.0) {
                                                                                // Use the incremental steps of PGP, because it displays proper progress popup.
                                                                                GooglePlayGames.PlayGamesPlatform.Instance.SetStepsAtLeast(achievementID, (int)Mathf.Floor((float)progress * 100.0f), (bool success) => {
                                                                                                // Reset flag
                                                                                                m_isAchievementReporting = false;
                                                                                                // The flag is cleared before the result is checked,
                                                                                                // so it resets on failure as well.
                                                                                                if (success) {
                                                                                                                // The log shows the original fraction, not the step
                                                                                                                // count that was sent.
                                                                                                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanSocialManager PGP.SetStepsAtLeast({0}, {1}) Success", achievementID, progress ) );
                                                                                                }
                                                                                                else {
                                                                                                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanSocialManager PGP.SetStepsAtLeast({0}, {1}) Failed", achievementID, progress ) );
                                                                                                }       
                                                                                });
                                                                }
                                                                else {
                                                                                // Progress of 1.0 or more, and forced reports of
                                                                                // zero or less, go through Social.ReportProgress as
                                                                                // a percentage: 1.0 becomes 100.0, 1.5 becomes
                                                                                // 150.0, and 0.0 stays 0.0.
                                                                                Social.ReportProgress(achievementID, progress * 100.0, (bool success) => {
                                                                                                // Reset flag
                                                                                                m_isAchievementReporting = false;
                                                                                                // Same handling as the steps callback: the flag is
                                                                                                // cleared first, then the outcome is logged with the
                                                                                                // original fractional progress value.
                                                                                                if (success) {
                                                                                                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanSocialManager ReportAchievementProgress({0}, {1}) Success", achievementID, progress ) );
                                                                                                }
                                                                                                else {
                                                                                                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanSocialManager ReportAchievementProgress({0}, {1}) Failed", achievementID, progress ) );
                                                                                                }
                                                                                });
                                                                }
                                                }
                                }
                }
        }
}
