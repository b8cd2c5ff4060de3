using UnityEngine;

namespace Echo
{
    /// <summary>
    /// Score and progress values for a single play session: base values at the start, amounts
    /// earned during the session, and end-of-session results.
    /// </summary>
    public class SessionStatsEarnedData
    {
        // Base Progress Stats for Exp Bar
        public int baseExpLevel = 0;
        public int baseExpPtsLevel = 0;
        // Earned Exp
        public int expPtsFromDestructionEarned = 0;
        public int expPtsFromMissionsEarned = 0;
        
        // Base Coin Count
        public int baseCoins = 0;
        // Earned Coins
        public int coinsEarned = 0;
        
        // Exp Progress Stats
        public int expPtsNeededForThis = 0;
        public int expPtsNeededForNext = 0;
        
        // End of Session Stats
        public int distanceTraveled = 0;
        public int destructionScore = 0;
        public int bonusScore = 0;
        public int prevHighScore = 0;
    }
}
