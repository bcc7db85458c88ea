namespace DORLAVIA
{
    /// <summary>
    /// Keeps the running score of the current game. The gameplay reports each hit; the screen that
    /// shows the score attaches OnTotalScore.
    /// </summary>
    public class HitPointSystem
    {
        public int BonusDam;
        public System.Action<int> OnTotalScore;

        private int m_TotalScore;

        /// <summary>
        /// A hit scores its damage plus the bonus damage granted for the turn.
        /// </summary>
        public void OnHit(int damage)
        {
            m_TotalScore += damage + BonusDam;
            if (OnTotalScore != null)
            {
                OnTotalScore(m_TotalScore);
            }
        }

        public void OnUndoScore(int score)
        {
            m_TotalScore = score;
        }
    }
}
