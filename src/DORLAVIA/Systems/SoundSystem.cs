using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// Plays the game's sound effects on the scene's AudioSource.
    /// </summary>
    public class SoundSystem
    {
        private AudioSource m_Source;

        public void PlayAudioBallHit(int hitObjID)
        {
            if (m_Source == null)
            {
                m_Source = Object.FindObjectOfType<AudioSource>();
            }
            if (m_Source != null)
            {
                m_Source.PlayOneShot(m_Source.clip);
            }
        }
    }
}
