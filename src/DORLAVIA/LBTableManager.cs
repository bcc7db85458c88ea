/*
 * Switches between two tables and highlights one of three mode buttons by swapping on and off
 * sprites. Init must run first; it finds the buttons under the second child of child 0 and the
 * tables under that object's third child. ChooseLB sets exactly one table active and exactly one
 * mode button to its on sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class LBTableManager : MonoBehaviour
    {
        [Header("Sprite")]
        [SerializeField] private Sprite m_ClassicOn;
        [SerializeField] private Sprite m_ClassicOff;
        [SerializeField] private Sprite m_LevelOn;
        [SerializeField] private Sprite m_LevelOff;
        [SerializeField] private Sprite m_OneHundredOn;
        [SerializeField] private Sprite m_OneHundredOff;

        private Image m_ClassicBtn;
        private Image m_LevelBtn;
        private Image m_OneHundredBtn;
        private GameObject m_WorldMode;
        private GameObject m_FriendMode;

        public void Init()
        {
            Transform modes = transform.GetChild(0).GetChild(1);
            // Hierarchy order is OneHundred, Level, Classic, which is the reverse of the order in
            // which ChooseLB tests modes.
            m_OneHundredBtn = modes.GetChild(0).GetComponent<Image>();
            m_LevelBtn = modes.GetChild(1).GetComponent<Image>();
            m_ClassicBtn = modes.GetChild(2).GetComponent<Image>();

            Transform tables = transform.GetChild(0).GetChild(2);
            m_WorldMode = tables.GetChild(0).gameObject;
            // Table 0 is the world table and table 1 the friend table.
            m_FriendMode = tables.GetChild(1).gameObject;
        }

        /// <summary>
        /// Type and mode are handled independently: type picks the visible table, and mode picks
        /// the sprites.
        /// </summary>
        public void ChooseLB(LBType type, Mode mode)
        {
            // Choose type btn
            if (type == LBType.World)
            {
                m_WorldMode.SetActive(true);
                m_FriendMode.SetActive(false);
            }
            else
            {
                // Any LBType other than World shows the friend table.
                m_WorldMode.SetActive(false);
                m_FriendMode.SetActive(true);
            }
            // Choose mode btn
            if (mode == Mode.Classic)
            {
                m_ClassicBtn.sprite = m_ClassicOn;
                m_LevelBtn.sprite = m_LevelOff;
                m_OneHundredBtn.sprite = m_OneHundredOff;
            }
            else if (mode == Mode.Level)
            {
                m_ClassicBtn.sprite = m_ClassicOff;
                m_LevelBtn.sprite = m_LevelOn;
                m_OneHundredBtn.sprite = m_OneHundredOff;
            }
            else // Default is OneHundredBall
            {
                m_ClassicBtn.sprite = m_ClassicOff;
                m_LevelBtn.sprite = m_LevelOff;
                m_OneHundredBtn.sprite = m_OneHundredOn;
            }
        }

    }
}
