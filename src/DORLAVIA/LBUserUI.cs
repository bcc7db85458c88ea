/*
 * Scroller cell that draws one ranked row in one of three layouts: 100-ball score, level with
 * stars, or classic turns. Each mode setter hides the other layouts, shows a rank badge, writes
 * the labels, and caches the values in a per-mode record so that the overload with no arguments
 * can redraw them. A rank of 0 deactivates the cell and leaves its cache unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace DORLAVIA
{
    public class LBUserUI : EnhancedScrollerCellView
    {
        [Header("Rank")]
        [SerializeField] private GameObject m_Rank1;
        [SerializeField] private GameObject m_Rank2;
        [SerializeField] private GameObject m_Rank3;
        [SerializeField] private GameObject m_RankBig;
        [SerializeField] private GameObject m_RankVeryBig;
        [SerializeField] private Text m_RankBigTxt;
        [SerializeField] private Text m_RankVeryBigTxt;

        [Header("Name")]
        [SerializeField] private Text m_UserName;
        [SerializeField] private Image m_Flag;

        [Header("100 ball mode")]
        [SerializeField] private GameObject m_OneHundredMode;
        [SerializeField] private Text m_Score100;

        [Header("Classic mode")]
        [SerializeField] private GameObject m_ClassicMode;
        [SerializeField] private Text m_Turn;

        [Header("Level mode")]
        [SerializeField] private GameObject m_LevelMode;
        [SerializeField] private Text m_Star;
        [SerializeField] private Text m_Level;

        private Sprite m_CountryFlag;

        /// <summary>
        /// Caches start at rank 0, so calling a no-argument setter before any data has been set
        /// hides the cell.
        /// </summary>
        private Data100Ball m_Data100Ball = new Data100Ball();
        private DataLevel m_DataLevel = new DataLevel();
        private DataClassic m_DataClassic = new DataClassic();
        
        public void SetData(int idx)
        {
            // Passes this cell and its row index to Systems.LeaderBoard.ScrollCellIndex; no labels
            // are written here.
            Systems.LeaderBoard.ScrollCellIndex(idx, this);
        }

        public void SetData100ball()
        {
            // Redraws from the cache; this only repeats what the last full call showed.
            SetData100ball(m_Data100Ball.rank, m_Data100Ball.name, m_Data100Ball.score);
        }

        public void SetData100ball(int rank, string name, int score)
        {
            // Hide
            if (rank == 0)
            {
                // None of the setters call SetActive(true), so reactivating a hidden cell is left
                // to the caller.
                gameObject.SetActive(false);
                return;
            }
            HideAllMode();
            m_OneHundredMode.SetActive(true);
            SetIconByRank(rank);
            m_UserName.text = name;
            m_Score100.text = score.ToString();
            // The cache is updated after display, so the no-argument overload can repaint the same
            // row.
            m_Data100Ball.rank = rank;
            m_Data100Ball.name = name;
            m_Data100Ball.score = score;
        }

        public void SetDataLevel()
        {
            // Redraws the level row from the cached values.
            SetDataLevel(m_DataLevel.rank, m_DataLevel.name, m_DataLevel.star, m_DataLevel.level);
        }

        public void SetDataLevel(int rank, string name, int star, int level)
        {
            // Hide
            if (rank == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            // Hiding every layout first means only the level group is visible afterwards.
            HideAllMode();
            m_LevelMode.SetActive(true);
            SetIconByRank(rank);
            m_UserName.text = name;
            m_Level.text = level.ToString();
            m_Star.text = star.ToString();
            m_DataLevel.rank = rank;
            m_DataLevel.name = name;
            m_DataLevel.star = star;
            m_DataLevel.level = level;
        }

        public void SetDataClassic()
        {
            // Redraws the classic row from the cached values.
            SetDataClassic(m_DataClassic.rank, m_DataClassic.name, m_DataClassic.turn);
        }

        public void SetDataClassic(int rank, string name, int turn)
        {
            // Hide
            if (rank == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            HideAllMode();
            m_ClassicMode.SetActive(true);
            SetIconByRank(rank);
            m_UserName.text = name;
            // The classic layout shows a turn count in place of a score.
            m_Turn.text = turn.ToString();
            m_DataClassic.rank = rank;
            m_DataClassic.name = name;
            m_DataClassic.turn = turn;
        }

        public void SetFlag(Sprite img)
        {
            m_Flag.sprite = img;
            // The sprite is kept as well as shown on the flag image.
            m_CountryFlag = img;
        }

        private void HideAllMode()
        {
            // Clears all three layouts so the one enabled afterwards is the only one visible.
            m_OneHundredMode.SetActive(false);
            m_ClassicMode.SetActive(false);
            m_LevelMode.SetActive(false);
        }

        private void SetIconByRank(int rank)
        {
            // Default hide all
            m_Rank1.SetActive(false);
            m_Rank2.SetActive(false);
            m_Rank3.SetActive(false);
            m_RankBig.SetActive(false);
            m_RankVeryBig.SetActive(false);

            // Ranks 1, 2 and 3 each have their own badge, 4 to 50 use the big badge with the
            // number, and 51 or more use the very-big badge. A rank below 1 logs an error and
            // shows no badge; the setters never pass 0 here because they return before this call.
            if (rank < 1)
            {
                Debug.LogError("Invailid rank");
            }
            else if (rank == 1)
            {
                m_Rank1.SetActive(true);
            }
            else if (rank == 2)
            {
                m_Rank2.SetActive(true);
            }
            else if (rank == 3)
            {
                m_Rank3.SetActive(true);
            }
            else if (rank < 51)
            {
                m_RankBig.SetActive(true);
                m_RankBigTxt.text = rank.ToString();
            }
            else
            {
                m_RankVeryBig.SetActive(true);
                m_RankVeryBigTxt.text = rank.ToString();
            }
        }

        /// <summary>
        /// Snapshot of the last 100-ball row shown.
        /// </summary>
        private class Data100Ball
        {
            public int rank = 0;
            public string name = null;
            public int score = 0;
        }

        /// <summary>
        /// Same role for the level row, adding star and level counts.
        /// </summary>
        private class DataLevel
        {
            public int rank = 0;
            public string name = null;
            public int star = 0;
            public int level = 0;
        }

        /// <summary>
        /// Same role for the classic row, holding the turn count.
        /// </summary>
        private class DataClassic
        {
            public int rank = 0;
            public string name = null;
            public int turn = 0;
        }
    }
}
