namespace Root
{
    /// <summary>
    /// The server's answer for a board: the top rows, then the caller's own rank, best and country.
    /// score2 is only sent for a board ranked by two scores.
    /// </summary>
    [System.Serializable]
    public class LeaderBoardInfo
    {
        public LeaderBoardRowInfo[] rows;
        public int rank;
        public int score;
        public int score2;
        public string country;
    }
}
