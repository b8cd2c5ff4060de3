/*
 * Shows the end-of-session results screen. OnShow reads the last session's stats, fills the score,
 * coin and XP displays, copies the values into the PlayMakerFSM and sends it "BeginResults". The
 * FSM and animations then call back into the public methods. SetExperience tweens the XP bar. If
 * earned XP passes the level goal, control runs through SetExperienceRollover, then
 * SetExperiencePart2 and SetExperiencePart3 via Invoke, which raise the level and re-enter
 * SetExperienceDoIt with the remainder. Once the XP fits within a level, SetExperienceDone tallies
 * the bonus coins and reveals the OK button. The tweens are tagged with the GameObject's instance
 * id so they can be killed together.
 */
using DG.Tweening;
using VelvaLia;
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class ResultsDialog2Controller : UIDialogBase
    {
        /// <summary>
        /// Cached session stats; read only in OnShow.
        /// </summary>
        private SessionStatsEarnedData m_lastSession;

        public PlayMakerFSM m_fsm;
        public PlayMakerFSM m_messageFsm;

        public GameObject m_lootPrizeFx;
        public Transform m_lookPrizeFxParent;
        public Transform m_barAnim;
        public Slider m_bar;
        public GameObject m_levelUpText;
        public GameObject m_okButton;
        /// <summary>
        /// Set on the first level-up rollover. It gates the loot button and stops "WonLoot" from
        /// being triggered again on a second rollover in the same run.
        /// </summary>
        bool m_hasLoot = false;

        public Text m_barxpText;          // Experience text
        public Text m_levelText;           // Level text
        public Text m_highScoreText;
        public Text m_scoreTotalText;
        /// <summary>
        /// Coins before this session; the tally counts up from here.
        /// </summary>
        int m_baseCoins;
        /// <summary>
        /// Coins added by the tally; zero skips the tally entirely.
        /// </summary>
        int m_bonusCoins;
        public Text m_coinsText;
        public Text m_bonusCoinsText;
        public GameObject m_bonusCoinEffect;

        /// <summary>
        /// Level being displayed; incremented by SetExperiencePart3 on each rollover.
        /// </summary>
        int m_level;
        /// <summary>
        /// XP within the current level, driven upward by the counter tweens.
        /// </summary>
        int m_experience;
        /// <summary>
        /// XP still to be added; each rollover subtracts the part used to fill the bar.
        /// </summary>
        int m_experienceEarned;
        /// <summary>
        /// XP needed to finish m_level; recomputed after each rollover.
        /// </summary>
        int m_experienceGoal;
        int m_highScore;
        int m_scoreTotal;
        public Transform m_BarStart;
        public Transform m_BarEnd;
        public GameObject m_electricBarSizzle;
        public GameObject m_electricBarBurst;

        public override void OnShow(object parameter)
        {
            base.OnShow(null);

            StatsManager sm = EchoServiceLocator.singleton.StatsManager;
            m_lastSession = sm.LastSessionStats;

            // get data
            m_highScore = m_lastSession.prevHighScore;

            m_level = m_lastSession.baseExpLevel;              
            m_experience = m_lastSession.baseExpPtsLevel;    
            // Earned XP is the sum of destruction and mission XP.
            m_experienceEarned = m_lastSession.expPtsFromDestructionEarned + m_lastSession.expPtsFromMissionsEarned;
            m_experienceGoal = ExpNeededForNextLevel(m_level);
            
            int distance = m_lastSession.distanceTraveled;
            int enemies = m_lastSession.destructionScore;
            int bonus = m_lastSession.bonusScore;           
            // Sum used by UpdateTotalScore as its count-up target.
            m_scoreTotal = distance + enemies + bonus;

            m_baseCoins = m_lastSession.baseCoins;
            m_bonusCoins = m_lastSession.coinsEarned;
            // The bonus label stays hidden at "+ 0" until SetExperienceDone pops it in.
            m_bonusCoinsText.gameObject.SetActive(false);
            m_bonusCoinsText.text = "+ 0";
            m_coinsText.text = m_baseCoins.ToString("N0");

            m_okButton.SetActive(false);        // disable ok button for XP sizzle, it will appear during coin tally

            int xpFromEnemies = m_lastSession.expPtsFromDestructionEarned;
            int xpFromMissions = m_lastSession.expPtsFromMissionsEarned;
            int xpTotal = xpFromEnemies + xpFromMissions;

            // xp bar
            m_barxpText.text = string.Format("{0} / {1}", m_experience, m_experienceGoal);
            m_levelText.text = m_level.ToString();
            // Starting fill, e.g. 40 XP of a 100 goal gives 0.4.
            m_bar.value = CalcBarPercent();
            m_levelUpText.SetActive(false);

            m_electricBarSizzle.SetActive(false);
            m_electricBarBurst.SetActive(false);
                        
            // assign fsm variables
            m_fsm = GetComponent<PlayMakerFSM>();            
            // These variable names must match the ones defined on the results FSM, or the lookups
            // find nothing to set.
            m_fsm.FsmVariables.GetFsmInt("highScore").Value = m_highScore;
            m_fsm.FsmVariables.GetFsmInt("scoreDistance").Value = distance;
            m_fsm.FsmVariables.GetFsmInt("scoreEnemies").Value = enemies;
            m_fsm.FsmVariables.GetFsmInt("scoreTotal").Value = m_scoreTotal;
            m_fsm.FsmVariables.GetFsmInt("xpEnemies").Value = xpFromEnemies;
            m_fsm.FsmVariables.GetFsmInt("xpMissions").Value = xpFromMissions;
            m_fsm.FsmVariables.GetFsmInt("xpTotal").Value = xpTotal;
            
            // set messages in message popup fsm
            string[] messages = 
            {
                "You won a Loot Box!",
                "You killed 20 buzzers!",
                "There's a snake in my boot!"
            };
            m_messageFsm.FsmVariables.GetFsmArray("messages").Values = messages;
            m_messageFsm.FsmVariables.GetFsmInt("messageCount").Value = messages.Length;

            // start results FSM
            m_fsm.FsmVariables.GetFsmBool("rollover").Value = (m_experience + m_experienceEarned) > m_experienceGoal;
            // The rollover flag set above uses a strict comparison. For example, 80 of 100 plus 20
            // earned gives 100, which is not over 100, so the bar simply fills to exactly 1
            // without a level-up.
            m_fsm.SendEvent("BeginResults");

            // transition to the menu snapshot
            EchoServiceLocator.singleton.SoundManager.StartBackgroundMusic("UI Music");
            // Blends the audio mixer to the menu snapshot over one second.
            EchoServiceLocator.singleton.SoundManager.MenuSnapshot.TransitionTo(1f);

        }  
        
        private float CalcBarPercent()
        {
            // Fraction of the level completed, in the 0–1 range of the Slider.
            return ((float)m_experience / (float)m_experienceGoal);
        }

        private int ExpNeededForNextLevel(int _level)
        {
            return EchoServiceLocator.singleton.StatsManager.GetExperienceNeededForLevel(_level);
        }

        // additional results animations ---------------------------------------------------------------

        // anim
        public void SpawnLootParticle()
        {
            // Spawns the loot effect at the parent's origin and grows it from zero to scale 6 over
            // one second.
            GameObject lootfx = Instantiate(m_lootPrizeFx);
            lootfx.transform.parent = m_lookPrizeFxParent;
            lootfx.transform.localPosition = Vector3.zero;
            lootfx.transform.localScale = Vector3.zero;
            lootfx.transform.DOScale(6f, 1f);
        }

        // play button pressed
        public void ResultsPlayButtonPressed()
        {
            // Moves the FSM straight into its LeaveResults state; the restart itself is done by
            // ResultsPlayButtonPressedDoIt.
            m_fsm.SetState("LeaveResults");
        }

        // play button pressed
        public void ResultsPlayButtonPressedDoIt()
        {
            // The signals go out in order: the state trigger, restart prep, then game start. After
            // that the dialog closes and normal time scale is restored.
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Player Restart");
            EchoSignalManager.Instance.EmitSignal("PrepForGameRestart");
            EchoSignalManager.Instance.EmitSignal("StartGame");
            UIManager.singleton.CloseDialog("ResultsDialog2");
            Time.timeScale = 1f;
        }

        // done button pressed
        public void ResultsDoneButtonPressed()
        {
            m_fsm.SendEvent("LeaveResults");                    
        }

        // done button pressed
        public void ResultsDoneButtonPressedDoIt()
        {
            EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "End Game Complete");
            Time.timeScale = 1f;
            UIManager.singleton.CloseDialog("ResultsDialog2");
        }

        // loot button pressed
        public void ResultsLootButtonPressed()
        {
            // Does nothing unless a rollover has happened during SetExperience.
            if (m_hasLoot)
            {
                m_fsm.SendEvent("HandleLootBox");
            }
        }  
        
        // loot button pressed
        public void ResultsLootButtonPressedDoIt()
        {
            // Replaces this dialog with the loot crate dialog.
            UIManager.singleton.CloseDialog("ResultsDialog2");
            UIManager.singleton.ShowDialog("LootCrateDialog", null);
        }        

        // anims
        public void MakeBig(GameObject _target, float _duration)
        {
            // Pops the target to 1.3 at time 0 and back to 1 at _duration. For example, a duration
            // of 1 grows for 0.2 s, holds, then shrinks between 1.0 and 1.2 s.
            Sequence s = DOTween.Sequence();
            s.Insert(0, _target.transform.DOScale(1.3f, 0.2f).SetEase(Ease.InOutBack));
            s.Insert(_duration, _target.transform.DOScale(1f, 0.2f).SetEase(Ease.InOutBack));
            s.Play();
            EchoServiceLocator.singleton.SoundManager.PlayClip("Results countdowns");
        }

        public void MakeBarBig(float _duration, bool _rollover)
        {
            Vector3 baseScale = m_barAnim.transform.localScale;
            // A rollover doubles the hold, e.g. 0.5 becomes 1.0.
            float barBurstHold = (_rollover) ? _duration * 2 : _duration;

            Sequence s = DOTween.Sequence();
            s.Insert(0, m_barAnim.DOScale(1.2f, 0.2f).SetEase(Ease.InOutBack));
            // Returns to the scale captured before the pop, not to 1.
            s.Insert(barBurstHold, m_barAnim.DOScale(baseScale, 0.2f).SetEase(Ease.InOutBack));
            s.Play();

        }

        public void PlaceElectricBarSizzle()
        {
            // Places the sizzle along the line from m_BarStart to m_BarEnd at the bar's fill
            // fraction; a value of 0.25 puts it a quarter of the way along.
            Vector3 pos = Vector3.Lerp(m_BarStart.transform.position, m_BarEnd.transform.position, m_bar.value);
            m_electricBarSizzle.transform.position = pos;

            // Called on every counter-tween step, so the clip is requested repeatedly while the
            // sizzle is active.
            if(m_electricBarSizzle.activeSelf)
            {
                EchoServiceLocator.singleton.SoundManager.PlayClip("Results XP bar");
            }
        }

        public void SetExperience()
        {
            // Clears the loot flag so a fresh run can trigger "WonLoot".
            m_hasLoot = false;
            SetExperienceDoIt();
        }

        /// <summary>
        /// SetExperienceDoIt
        /// </summary>
        public void SetExperienceDoIt()
        {
            // Enable sizzle, disable burst
            m_electricBarSizzle.SetActive(true);
            PlaceElectricBarSizzle();

            // Both tweens share this id so that SetExperienceRollover can kill them with one call.
            var id = gameObject.GetInstanceID();

            float duration = 1.5f;

            var xpTotal = m_experience + m_experienceEarned;
            // Rollover example: experience 80, goal 100, earned 50 gives xpTotal 130. xpThisLevel
            // is 20, so 30 is left in m_experienceEarned. The bar fills to 1 and the counter runs
            // to 100. Part3 then moves to the next level and re-enters this method with those 30.
            if (xpTotal > m_experienceGoal)
            {                             
                var xpThisLevel = m_experienceGoal - m_experience;
                m_experienceEarned -= xpThisLevel;

                // Only the bar tween carries the completion callback; the counter tween runs for
                // the same duration alongside it.
                m_bar.DOValue(1, duration, false)
                    .OnComplete(SetExperienceRollover)
                    .SetId(id);

                // Tweens the integer XP up to the goal. Each step rewrites the level and XP labels
                // and moves the sizzle.
                DOTween.To(() => m_experience, x =>
                {
                    m_experience = x;
                    m_levelText.text = m_level.ToString();
                    m_barxpText.text = string.Format("{0} / {1}", m_experience.ToString("N0"), m_experienceGoal.ToString("N0"));
                    PlaceElectricBarSizzle();
                }, m_experienceGoal, duration)
                .SetId(id);
            }
            else
            {
                // Partial fill, e.g. 40 plus 30 earned against a goal of 100 targets 0.7.
                var barTarget = (float)xpTotal / (float)m_experienceGoal;

                m_bar.DOValue(barTarget, duration, false)
                .OnComplete(SetExperienceDone)
                .SetId(id);

                DOTween.To(() => m_experience, x =>
                {
                    m_experience = x;
                    m_levelText.text = m_level.ToString();
                    m_barxpText.text = string.Format("{0} / {1}", m_experience.ToString("N0"), m_experienceGoal.ToString("N0"));
                    PlaceElectricBarSizzle();
                }, xpTotal, duration)
                .SetId(id);
            }
        }

        public void SetExperienceDone()
        {
            // Stops the bar effects and the looping XP bar sound before the coin stage.
            m_electricBarSizzle.SetActive(false);
            m_electricBarBurst.SetActive(false);
            EchoServiceLocator.singleton.SoundManager.SetStopTimeForLoopingClip("Results XP bar", 0);

            // With no bonus coins the OK button appears at once.
            if (m_bonusCoins == 0)
            {
                ShowOKButton();
            }
            else
            {
                int start = 0;
                int baseCoins = m_baseCoins;
                int total = baseCoins + m_bonusCoins;

                m_bonusCoinsText.transform.localScale = Vector3.zero;
                m_bonusCoinsText.gameObject.SetActive(true);
                m_bonusCoinEffect.SetActive(true);
                EchoServiceLocator.singleton.SoundManager.PlayClip("Looping Coin");

                // Timeline: from 0 to 0.25 s the bonus label pops to 1.25. From 0.25 to 1.0 s it
                // counts up from "+ 0". At 1.25 s the label shrinks back and the coin label pops.
                // From 1.5 to 2.25 s the coins count up from base to total. From 2.25 to 2.5 s the
                // coin label shrinks.
                Sequence sequence = DOTween.Sequence();
                sequence.Insert(0, m_bonusCoinsText.transform.DOScale(1.25f, 0.25f));
                sequence.Insert(0.25f, DOTween.To(() => start, x =>
                {
                    start = x;
                    m_bonusCoinsText.text = string.Format("+ {0}", start.ToString("N0"));
                }, m_bonusCoins, 0.75f));
                sequence.Insert(1.25f, m_bonusCoinsText.transform.DOScale(1f, 0.25f));

                sequence.Insert(1.25f, m_coinsText.transform.DOScale(1.25f, 0.25f));
                sequence.Insert(1.5f, DOTween.To(() => baseCoins, x =>
                {
                    baseCoins = x;
                    m_coinsText.text = baseCoins.ToString("N0");
                }, total, 0.75f));
                sequence.Insert(2.25f, m_coinsText.transform.DOScale(1f, 0.25f));

                // Uses the same id as the XP tweens, so killing that id also stops this sequence.
                sequence.SetId(gameObject.GetInstanceID());
                sequence.OnComplete(ShowOKButton);

                sequence.Play();
            }
        }

        /// <summary>
        /// Ends the coin effect and its looping sound, then pops the OK button in from zero scale
        /// over 0.5 s. It runs after the tally or directly when there is no bonus.
        /// </summary>
        void ShowOKButton()
        {
            m_bonusCoinEffect.SetActive(false);
            EchoServiceLocator.singleton.SoundManager.SetStopTimeForLoopingClip("Looping Coin", 0);
            m_okButton.SetActive(true);
            m_okButton.transform.localScale = Vector3.zero;
            m_okButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }

        private void SetExperienceRollover()
        {
            EchoServiceLocator.singleton.SoundManager.PlayClip("Level Up");
            m_electricBarSizzle.SetActive(false);
            // Kills the remaining XP tweens with this id without snapping them to their end
            // values.
            DOTween.Kill(gameObject.GetInstanceID(), false);

            // The "WonLoot" animator trigger fires only on the first rollover of a run.
            if (!m_hasLoot)
            {
                Animator animator = GetComponent<Animator>();
                animator.SetTrigger("WonLoot");
            }

            m_hasLoot = true;

            m_electricBarBurst.SetActive(true);
            // The rest of the level-up runs on timers. Part2 starts 0.75 s from now. Bolt sets
            // follow at 0, 0.25, 0.5 and 0.75 s after Part2. Part3 runs 1 s after Part2. Invoke
            // looks these methods up by name, so renaming them breaks the chain.
            Invoke("SetExperiencePart2", 0.75f);
        }

        private void SetExperiencePart2()
        {
            CreateBoltSet();
            Invoke("CreateBoltSet", 0.25f);
            Invoke("CreateBoltSet", 0.5f);
            Invoke("CreateBoltSet", 0.75f);

            Invoke("SetExperiencePart3", 1f);
        }

        private void SetExperiencePart3()
        {
            m_electricBarSizzle.SetActive(false);
            m_electricBarBurst.SetActive(false);

            // Starts the next level from an empty bar. SetExperienceDoIt then repeats with the
            // leftover XP until it fits within a level.
            m_level++;
            m_experience = 0;
            m_experienceGoal = ExpNeededForNextLevel(m_level);

            m_bar.value = 0;
            SetExperienceDoIt();
        }

        public void UpdateTotalScore()
        {
            int score = 0;
            // Counts the total from 0 up over one second. The high score label switches to the
            // localized label plus the running score only while that score exceeds the previous
            // high score.
            DOTween.To(() => score, x =>
            {
                score = x;
                m_scoreTotalText.text = score.ToString("N0");
                if(score > m_highScore)
                {
                    string highScoreText = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_HIGH_SCORE");
                    m_highScoreText.text = highScoreText + " " + score.ToString("N0");
                }
            }, m_scoreTotal, 1f);
        }

        public void CreateBoltSet()
        {
            // Requires a ResultsLightning component on this same GameObject.
            ResultsLightning rl = GetComponent<ResultsLightning>();

            // Each set fires five bolts between the bar ends with no delay.
            int boltCount = 5;
            for (int i = 0; i < boltCount; i++)
            {
                rl.MakeLightning(m_BarStart.position, m_BarEnd.position, 0);
            }
        }

    }
}
