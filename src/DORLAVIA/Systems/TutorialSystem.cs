namespace DORLAVIA
{
    /// <summary>
    /// Tells whether the tutorial is running; the gameplay starts and ends it.
    /// </summary>
    public class TutorialSystem
    {
        private bool m_IsRunTutorial;

        public void SetRunTutorial(bool isRun)
        {
            m_IsRunTutorial = isRun;
        }

        public bool IsRunTutorial()
        {
            return m_IsRunTutorial;
        }
    }
}
