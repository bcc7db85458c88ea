namespace Root
{
    /// <summary>
    /// The server's answer for a known player.
    /// </summary>
    [System.Serializable]
    public class UserInfo
    {
        public string name;
    }
}
