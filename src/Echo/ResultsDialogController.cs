using VelvaLia;
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    /// <summary>
    /// ResultsDialogController
    /// 
    /// Handles logic for results UI
    /// </summary>
    public class ResultsDialogController : UIDialogBase
    {

        // Text Objects
        [SerializeField] Text m_totalScore;
        /// <summary>
        /// Older results screen, driven frame by frame from Update through numbered stages rather
        /// than by an FSM.
        /// </summary>
        [SerializeField] Text m_distance;
        [SerializeField] Text m_killScore;
        [SerializeField] Text m_bonus;
        [SerializeField] Text m_level;
        [SerializeField] Slider m_levelBar;
        [SerializeField] Text m_highScore;
        [SerializeField] Text m_nextLevelXP;
        [SerializeField] Text m_xpEarned;

        // Animation Calculation values
        int m_anim_totalScore;

        // Session values
        SessionStatsEarnedData m_lastSession;

        // Calculated Target values
        int m_distance_target;
        int m_killscore_target;
        int m_bonus_target;

        // Current Step Values
        int m_anim_distance;
        int m_anim_killScore;
        int m_anim_bonus;
        bool m_anim_overranLevel;
        int m_anim_level;
        int m_anim_levelPts;
        int m_anim_xpEarned;

        // Results animation
        Vector3 m_highlightTextScale = new Vector3(1.2f, 1.2f, 1.2f);
        int m_totalScoreFontSize;
        int m_distanceFontSize;
        int m_killScoreFontSize;
        int m_bonusScoreFontSize;
        int m_levelFontSize;
        /// <summary>
        /// -1 together with m_stageCompleted true makes the first Update start stage 0.
        /// </summary>
        int m_stage;
        float m_stageTimer;
        int m_incrementor;
        bool m_stageCompleted;
        bool m_sequenceCompleted;

        // Misc results
        [SerializeField] GameObject m_resultsGameObject;
        [SerializeField] GameObject m_levelUpGameObject;
        [SerializeField] GameObject m_okButtonGameObject;
        bool m_beatHighScore;

        // Show is called when the dialog is created
        public override void OnShow(object parameter = null)
        {
            base.OnShow(null);

            // Grab the last session data
            m_lastSession = EchoServiceLocator.singleton.StatsManager.LastSessionStats;

            // Create initial text display
            m_totalScore.text = "0";
            m_distance.text = "0";
            m_killScore.text = "0";
            m_bonus.text = "0";
            m_level.text = m_lastSession.baseExpLevel.ToString();
            m_xpEarned.text = "0";
            m_nextLevelXP.text = string.Format("{0}/{1}",
                m_lastSession.baseExpPtsLevel,
                m_lastSession.expPtsNeededForThis);
            m_highScore.text = m_lastSession.prevHighScore.ToString();

            // Grab initial text sizes, for text grow/shrink animations
            m_totalScoreFontSize = m_totalScore.fontSize;
            m_distanceFontSize = m_distance.fontSize;
            m_killScoreFontSize = m_killScore.fontSize;
            m_bonusScoreFontSize = m_bonus.fontSize;
            m_levelFontSize = m_level.fontSize;

            // Set level animation data
            m_anim_overranLevel = false;
            m_anim_level = m_lastSession.baseExpLevel;
            m_anim_levelPts = m_lastSession.baseExpPtsLevel;
            m_anim_xpEarned = 0;
            SetLevelSlider(m_anim_level, m_anim_levelPts, m_lastSession.expPtsNeededForThis);

            // Reset all text sizes and colors
            ResetText(m_totalScore);
            ResetText(m_distance);
            ResetText(m_killScore);
            ResetText(m_bonus);
            ResetText(m_level);
            ResetText(m_nextLevelXP);
            ResetText(m_xpEarned);

            // Reset all stage variables so the anim will start on frame 1
            m_stage = -1;
            m_stageCompleted = true;
            m_sequenceCompleted = false;

            // High score boolean
            m_beatHighScore = false;

            // Ok button is invisible to start with, it will animated in
            // when all stages have been completed
            m_okButtonGameObject.SetActive(false);
        }        

        // Sets the level up slider based on what is currently in the session data
        // Will set to empty if we just levelled up
        float SetLevelSlider(int _currentLevel, int _currentPts, int _maxPts)
        {
            m_level.text = _currentLevel.ToString();
            float sliderValue = (float)_currentPts / (float)_maxPts;
            m_levelBar.value = sliderValue;
            return sliderValue;
        }

        void Update()
        {
			// StartNextStage is called first when the previous stage has finished, so the new
			// stage is ticked in the same frame.
			if (Application.isPlaying && !m_sequenceCompleted)
			{
				if (m_stageCompleted)
				{
					StartNextStage();
				}

				UpdateStage();
			}
        }

        void StartNextStage()
        {
            m_stageCompleted = false;
            m_stage++;

            // start the next stage
            switch (m_stage)
            {
                // Distance travelled
                case 0:
                    HilightText(m_distance);
                    HilightText(m_totalScore);
                    m_stageTimer = 0.75f;                    
                    // Each stage lasts 0.75s and the increment assumes 60 updates per second.
                    m_incrementor = CalculateIncrementor(m_lastSession.distanceTraveled, m_stageTimer);
                    m_anim_distance = 0;
                    m_anim_totalScore = 0;
                    break;

                // Destruction
                case 1:
                    HilightText(m_killScore);
                    HilightText(m_totalScore);
                    m_stageTimer = 0.75f;                    
                    m_incrementor = CalculateIncrementor(m_lastSession.destructionScore, m_stageTimer);
                    m_anim_killScore = 0;
                    break;

                // Bonus
                case 2:
                    HilightText(m_bonus);
                    HilightText(m_totalScore);
                    m_stageTimer = 0.75f;                    
                    m_incrementor = CalculateIncrementor(m_lastSession.bonusScore, m_stageTimer);
                    m_anim_bonus = 0;
                    break;

                // XP Earned for enemies
                case 3:
                    HilightText(m_level);
                    HilightText(m_nextLevelXP);
                    HilightText(m_xpEarned);
                    m_stageTimer = 0.75f;
                    m_incrementor = CalculateIncrementor(m_lastSession.expPtsFromDestructionEarned, m_stageTimer);
                    break;
                            
                // All stages complete, tween sequence completed
                default:
                    m_sequenceCompleted = true;
                    break;
            }
        }

        // Update valid stage
        void UpdateStage()
        {
            // Subtract from stage timer, check for stage completion
            m_stageTimer -= Time.fixedDeltaTime;
            if (m_stageTimer < 0)
            {
                CompleteStage();
            }
            else
            {
                // while active, increment animation values
                switch (m_stage)
                {
                    case 0: // Distance
                        // increment values
                        m_anim_distance += m_incrementor;
                        // The total accumulates across stages 0 to 2; CompleteStage snaps it to
                        // the exact sums to remove truncation error.
                        m_anim_totalScore += m_incrementor;
                        // update text
                        m_distance.text = m_anim_distance.ToString();
                        SetScoreAgainstHighScore(m_anim_totalScore);
                        break;

                    case 1: // Destruction score
                        // increment values
                        m_anim_killScore += m_incrementor;
                        m_anim_totalScore += m_incrementor;
                        // update text
                        m_killScore.text = m_anim_killScore.ToString();
                        SetScoreAgainstHighScore(m_anim_totalScore);
                        break;

                    case 2: // Bonus score
                        // increment values
                        m_anim_bonus += m_incrementor;
                        m_anim_totalScore += m_incrementor;
                        // update text
                        m_bonus.text = m_anim_bonus.ToString();
                        SetScoreAgainstHighScore(m_anim_totalScore);
                        break;

                    case 3: // XP earned
                        // increment values
                        m_anim_xpEarned += m_incrementor;
                        m_anim_levelPts += m_incrementor;

                        // Check if we've levelled up; once only, as the session holds one level-up
                        if (!m_anim_overranLevel && m_anim_levelPts > m_lastSession.expPtsNeededForThis)
                        {
                            m_anim_levelPts = 0;
                            m_anim_level += 1;
                            m_anim_overranLevel = true;
                        }

                        // Either reach required points for the level that we started this session with, or
                        // a new level and the required points for the next level

                        // Base new level reaching required points off our own current state (animated)

                        int nextXPNeeded = m_anim_overranLevel ? m_lastSession.expPtsNeededForNext : m_lastSession.expPtsNeededForThis;
                        m_nextLevelXP.text = string.Format("{0}/{1}",
                            m_anim_levelPts, nextXPNeeded);

                        // Write level and XP values
                        m_xpEarned.text = m_anim_xpEarned.ToString();

                        // Set the slider, also based on our new values, as opposed to
                        // session values
                        SetLevelSlider(m_anim_level, m_anim_levelPts, nextXPNeeded);
                        break;

                    // All stages complete, tween sequence completed
                    default:
                        break;
                }
            }
        }

        // This stage is now complete, clean up all concerned UI
        void CompleteStage()
        {
            switch (m_stage)
            {
                case 0: // Distance
                    ResetText(m_distance);
                    ResetText(m_totalScore);
                    // Snaps to the exact session value, because the integer increments truncate.
                    // Example: 100 over 45 frames steps 2 each frame and reaches only 90.
                    m_anim_distance = m_lastSession.distanceTraveled;
                    m_anim_totalScore = m_lastSession.distanceTraveled;
                    m_distance.text = m_anim_distance.ToString();
                    SetScoreAgainstHighScore(m_anim_totalScore);
                    break;

                case 1: // Destruction score
                    ResetText(m_killScore);
                    ResetText(m_totalScore);
                    m_anim_killScore = m_lastSession.destructionScore;
                    m_anim_totalScore = m_lastSession.distanceTraveled + m_lastSession.destructionScore;
                    m_killScore.text = m_anim_killScore.ToString();
                    SetScoreAgainstHighScore(m_anim_totalScore);
                    break;

                case 2: // Bonus score
                    ResetText(m_bonus);
                    ResetText(m_totalScore);
                    m_anim_bonus = m_lastSession.bonusScore;
                    m_anim_totalScore = m_lastSession.distanceTraveled + m_lastSession.destructionScore + m_lastSession.bonusScore;
                    m_bonus.text = m_anim_bonus.ToString();
                    SetScoreAgainstHighScore(m_anim_totalScore);
                    break;

                case 3: // XP from missions and enemies
                    ResetText(m_level);
                    ResetText(m_nextLevelXP);
                    ResetText(m_xpEarned);
                    // The XP stage counts only destruction XP; mission XP is not shown on this
                    // screen.
                    m_xpEarned.text =  m_lastSession.expPtsFromDestructionEarned.ToString();
                    m_okButtonGameObject.SetActive(true);

                    // The truncated steps can stop short of a level-up that the session holds.
                    if (!m_anim_overranLevel && m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned > m_lastSession.expPtsNeededForThis)
                    {
                        m_anim_level += 1;
                        m_anim_overranLevel = true;
                    }
                    
		    if (m_anim_overranLevel)
                    {
			// overran level, set animation slider to reset
			int xp = m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned - m_lastSession.expPtsNeededForThis;
			SetLevelSlider(m_anim_level, xp, m_lastSession.expPtsNeededForNext);
                        m_nextLevelXP.text = string.Format("{0}/{1}",
                            xp, m_lastSession.expPtsNeededForNext);

			// change canvas to display level up message
			m_resultsGameObject.SetActive(false);
			m_levelUpGameObject.SetActive(true);
                    }
                    else
                    {
                        // If we did not manage to max out our level bar, then simply set the current values in the
                        // animation slider

                        // Set correct XP values
                        SetLevelSlider(m_anim_level, m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned,
                            m_lastSession.expPtsNeededForThis);
                        m_nextLevelXP.text = string.Format("{0}/{1}",
                            m_lastSession.baseExpPtsLevel + m_lastSession.expPtsFromDestructionEarned,
                            m_lastSession.expPtsNeededForThis);
                    }
                    
                    break;
            }

            // Start the next stage
            StartNextStage();
        }
        
        // Write the score to the UI, swap to new highscore display if needed
        void SetScoreAgainstHighScore(int _nowscore)
        {
            // Previous score
            m_totalScore.text = m_anim_totalScore.ToString();

            // New score, if beat high score
            if (_nowscore > m_lastSession.prevHighScore)
            {
                m_highScore.text = _nowscore.ToString();
            }
        }

        // Change text colour and grow text size
        void HilightText(Text _text)
        {
            _text.color = Color.yellow;
            _text.transform.localScale = m_highlightTextScale; // Vector3(1.2, 1.2, 1.2)
        }

        // Reset size/col to default
        void ResetText(Text _text)
        {
            _text.color = Color.white;
            _text.transform.localScale = Vector3.one;
        }

        // Calculates the incrementor value based on an integer total and a
        // number of seconds to present it across.
        int CalculateIncrementor(int _value, float _secondsToPresent)
        {
            // Frames at a nominal 60 per second. Example: 0.75s is 45 frames, so 900 points step
            // 20 per frame.
            float frames = _secondsToPresent * 60f;
            if (frames <= 0)
            {
                return _value;
            }

            float f = (_value / frames);
            // Truncates, so values smaller than the frame count give 0 and the counter never moves
            // until CompleteStage snaps it.
            return (int)f;
        }
        
        // play button pressed
        public void ResultsPlayButtonPressed()
        {
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Player Restart");
            EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
            EchoSignalManager.Instance.EmitSignal("StartGame");
            UIManager.singleton.CloseDialog("ResultsDialog2");
            Time.timeScale = 1f;
        }

        // done button pressed
        public void ResultsDoneButtonPressed()
        {
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game Complete");
            Time.timeScale = 1f;
            UIManager.singleton.CloseDialog("ResultsDialog2");
        }

        // loot button pressed
        public void ResultsLootButtonPressed()
        {
            UIManager.singleton.CloseDialog("ResultsDialog2");
            UIManager.singleton.ShowDialog("LootCrateDialog", null);
        }
    }
}
