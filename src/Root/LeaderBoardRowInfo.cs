namespace Root
{
    /// <summary>
    /// One row of a board as the server sends it.
    /// </summary>
    [System.Serializable]
    public class LeaderBoardRowInfo
    {
        public string id;
        public string name;
        public string country;
        public int score;
        public int score2;
    }
}
