/*
 * Keeps one ranked list of rows per board mode, plus each user's display name and flag, and serves
 * the rows of the current mode to an EnhancedScroller as its delegate. Server data comes in
 * through the SetData setters. They turn score dictionaries into rows, and SetRows ranks those
 * rows and replaces that mode's list. Names and flags are merged by user id and never removed.
 * SetMode only switches which list GetRows returns for later calls and changes no cell already
 * built. SetUserViewPrefab has to run before the scroller asks for cell sizes or views, since both
 * read the prefab.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Root;
using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// Holds the rows of the three boards, ranked, and serves the scroller the rows of the mode on
    /// screen.
    /// </summary>
    public class LeaderBoardSystem : IEnhancedScrollerDelegate
    {
        /// <summary>
        /// One board entry. score2 stays 0 for the single-score boards, so ties there fall through
        /// to the original order.
        /// </summary>
        private class Row
        {
            public string userId;
            public int score1;
            public int score2;
        }

        private LBUserUI m_UserViewPrefab;
        private Mode m_Mode = Mode.Level;
        /// <summary>
        /// Display names by user id. A user missing here is shown by id.
        /// </summary>
        private Dictionary<string, string> m_Names = new Dictionary<string, string>();
        /// <summary>
        /// Null values are kept for users whose country had no matching sprite.
        /// </summary>
        private Dictionary<string, Sprite> m_Flags = new Dictionary<string, Sprite>();
        /// <summary>
        /// Ranked rows per mode, each list replaced whole by SetRows. GetRows adds an empty list
        /// for a mode the first time it is asked about.
        /// </summary>
        private Dictionary<Mode, List<Row>> m_Rows = new Dictionary<Mode, List<Row>>();

        public void SetUserViewPrefab(LBUserUI prefab)
        {
            m_UserViewPrefab = prefab;
        }

        public void SetMode(Mode mode)
        {
            m_Mode = mode;
        }

        public bool IsHaveData()
        {
            return GetRows().Count > 0;
        }

        public void SetUsersName(Dictionary<string, string> names)
        {
            foreach (var pair in names)
            {
                // A later call overwrites the name of the same id, and ids absent from names keep
                // their earlier name.
                m_Names[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Keeps each user's flag; a country with no sprite leaves that user without one.
        /// </summary>
        public void SetFlag(Dictionary<string, string> countries, Dictionary<string, Sprite> flags)
        {
            foreach (var pair in countries)
            {
                Sprite flag;
                // A null country becomes the empty string because Dictionary throws on a null key.
                // TryGetValue leaves flag null when no sprite matches, and that null overwrites
                // any earlier flag of the user.
                flags.TryGetValue(pair.Value ?? string.Empty, out flag);
                m_Flags[pair.Key] = flag;
            }
        }

        public void SetDataBalls100(Dictionary<string, int> scores)
        {
            SetData(Mode.OneHundred, scores);
        }

        public void SetDataClassic(Dictionary<string, int> scores)
        {
            SetData(Mode.Classic, scores);
        }

        public void SetDataLevel(Dictionary<string, Score2> scores)
        {
            var rows = new List<Row>();
            foreach (var pair in scores)
            {
                rows.Add(new Row { userId = pair.Key, score1 = pair.Value.score1, score2 = pair.Value.score2 });
            }
            SetRows(Mode.Level, rows);
        }

        /// <summary>
        /// Fills a cell with the row at idx of the mode on screen; rank is the row's place.
        /// </summary>
        public void ScrollCellIndex(int idx, LBUserUI cell)
        {
            // idx must lie in 0..count-1 of the current mode's rows, or the indexer throws. Rank 1
            // is the row at index 0, the highest score.
            Row row = GetRows()[idx];
            int rank = idx + 1;
            string name;
            if (!m_Names.TryGetValue(row.userId, out name))
            {
                // Falls back to the raw user id when no name was set.
                name = row.userId;
            }

            switch (m_Mode)
            {
                case Mode.OneHundred:
                    cell.SetData100ball(rank, name, row.score1);
                    break;
                case Mode.Classic:
                    cell.SetDataClassic(rank, name, row.score1);
                    break;
                default:
                    // The level board's first score is the level and its second the stars.
                    cell.SetDataLevel(rank, name, row.score2, row.score1);
                    break;
            }

            Sprite flag;
            // A user with no flag, or one stored as null, gets SetFlag(null).
            m_Flags.TryGetValue(row.userId, out flag);
            cell.SetFlag(flag);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return GetRows().Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell gets the prefab's height. With no prefab set this throws.
            return m_UserViewPrefab.GetComponent<RectTransform>().rect.height;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller supplies a recycled or new copy of the prefab. dataIndex runs over
            // 0..GetNumberOfCells-1, the same index range ScrollCellIndex takes.
            LBUserUI cell = scroller.GetCellView(m_UserViewPrefab) as LBUserUI;
            cell.SetData(dataIndex);
            return cell;
        }

        private void SetData(Mode mode, Dictionary<string, int> scores)
        {
            var rows = new List<Row>();
            foreach (var pair in scores)
            {
                rows.Add(new Row { userId = pair.Key, score1 = pair.Value });
            }
            SetRows(mode, rows);
        }

        private void SetRows(Mode mode, List<Row> rows)
        {
            // A stable sort keeps the server's order between equal scores.
            var ranked = new List<Row>(rows);
            // The copy is sorted while rows stays untouched, so rows.IndexOf, which finds each Row
            // by reference, gives its original position throughout. List.Sort alone is unstable.
            // The order is higher score1 first, then higher score2, then original position. For
            // example, level rows (5,1), (5,3), (7,0) rank as (7,0), (5,3), (5,1).
            ranked.Sort((a, b) =>
            {
                int compare = b.score1.CompareTo(a.score1);
                if (compare == 0)
                {
                    compare = b.score2.CompareTo(a.score2);
                }
                return compare != 0 ? compare : rows.IndexOf(a).CompareTo(rows.IndexOf(b));
            });
            m_Rows[mode] = ranked;
        }

        private List<Row> GetRows()
        {
            List<Row> rows;
            if (!m_Rows.TryGetValue(m_Mode, out rows))
            {
                rows = new List<Row>();
                // Storing the new list means repeat calls for this mode return the same empty
                // instance until a setter replaces it.
                m_Rows[m_Mode] = rows;
            }
            return rows;
        }
    }
}
