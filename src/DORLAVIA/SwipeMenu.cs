using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// The menu's tab bar: places the big tab and the divider lines for the chosen tab, and turns a
    /// swipe into a choice of the neighbouring tab.
    /// </summary>
    public class SwipeMenu : MonoBehaviour
    {
        // The menu opens on the level tab.
        [SerializeField] private int m_MinTabIndex = 2;

        private IChooseSwipeTab m_Chooser;
        private RectTransform m_BigTab;
        private Vector2[] m_BigTabPos;
        private RectTransform[] m_Lines;
        private Vector2[,] m_LinePos;

        public int MinTabIndex
        {
            get { return m_MinTabIndex; }
        }

        /// <summary>
        /// Runs again after a resolution change, so it puts the tabs back in place when they are set.
        /// </summary>
        public void Init(IChooseSwipeTab chooser)
        {
            m_Chooser = chooser;
            if (m_BigTab != null && m_Lines != null)
            {
                SetMixTabIndex(m_MinTabIndex);
            }
        }

        public void SetBotTab(RectTransform bigTab, Vector2[] bigTabPos)
        {
            m_BigTab = bigTab;
            m_BigTabPos = bigTabPos;
        }

        public void SetLine(RectTransform[] lines, Vector2[,] linePos)
        {
            m_Lines = lines;
            m_LinePos = linePos;
        }

        public void SetMixTabIndex(int index)
        {
            m_MinTabIndex = index;
            m_BigTab.anchoredPosition = m_BigTabPos[index];
            for (int i = 0; i < m_Lines.Length; i++)
            {
                m_Lines[i].anchoredPosition = m_LinePos[index, i];
            }
        }

        /// <summary>
        /// A swipe toward the left (-1) or right (+1) chooses the neighbouring tab, if there is one.
        /// </summary>
        public void Swipe(int direction)
        {
            int index = m_MinTabIndex + direction;
            if (index >= 0 && index < m_BigTabPos.Length)
            {
                m_Chooser.ChooseTabBySwipeIndex(index);
            }
        }
    }
}
