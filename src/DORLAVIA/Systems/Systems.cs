namespace DORLAVIA
{
    /// <summary>
    /// The game systems shared by the controllers. The EventController creates them anew when a
    /// scene starts.
    /// </summary>
    public static class Systems
    {
        public static HitPointSystem HitPoint { get; private set; }
        public static LeaderBoardSystem LeaderBoard { get; private set; }
        public static SoundSystem Sound { get; private set; }
        public static TutorialSystem Tutorial { get; private set; }

        public static void Init()
        {
            HitPoint = new HitPointSystem();
            LeaderBoard = new LeaderBoardSystem();
            Sound = new SoundSystem();
            Tutorial = new TutorialSystem();
        }
    }
}
