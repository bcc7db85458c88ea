// Stand-in for the EnhancedScroller plugin: asks its delegate for every cell (no virtualisation) and recycles cell views.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScroller : MonoBehaviour
    {
        private readonly List<EnhancedScrollerCellView> m_Active = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> m_Recycled = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public ScrollRect ScrollRect
        {
            get { return GetComponent<ScrollRect>(); }
        }

        public IReadOnlyList<EnhancedScrollerCellView> ActiveCellViews
        {
            get { return m_Active; }
        }

        // Rebuilds every cell from the delegate; earlier cells are reused, unused ones are deactivated.
        public void ReloadData()
        {
            m_Active.RemoveAll(cell => cell == null);
            m_Recycled.RemoveAll(cell => cell == null);
            m_Recycled.AddRange(m_Active);
            m_Active.Clear();
            if (Delegate != null)
            {
                Transform container = Container;
                int count = Delegate.GetNumberOfCells(this);
                float offset = 0f;
                for (int i = 0; i < count; i++)
                {
                    float size = Delegate.GetCellViewSize(this, i);
                    EnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                    if (cell == null)
                    {
                        continue;
                    }
                    m_Recycled.Remove(cell);
                    cell.cellIndex = i;
                    cell.dataIndex = i;
                    if (cell.transform.parent != container)
                    {
                        cell.transform.SetParent(container, false);
                    }
                    cell.transform.SetSiblingIndex(m_Active.Count);
                    RectTransform rect = cell.transform as RectTransform;
                    if (rect != null)
                    {
                        // Cells are stacked top-down by their sizes with no spacing or padding.
                        // The EnhancedScroller plugin also applies its spacing and padding
                        // settings and can scroll horizontally.
                        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -offset);
                    }
                    offset += size;
                    cell.gameObject.SetActive(true);
                    m_Active.Add(cell);
                }
                RectTransform content = container as RectTransform;
                if (content != null)
                {
                    content.sizeDelta = new Vector2(content.sizeDelta.x, offset);
                }
            }
            foreach (EnhancedScrollerCellView cell in m_Recycled)
            {
                cell.gameObject.SetActive(false);
            }
        }

        // A recycled view of the same prefab if there is one, else a new copy of the prefab.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            for (int i = 0; i < m_Recycled.Count; i++)
            {
                // Views are matched by prefab reference here, whereas the plugin matches recycled
                // views by their cellIdentifier string.
                if (m_Recycled[i].sourcePrefab == cellPrefab)
                {
                    EnhancedScrollerCellView reused = m_Recycled[i];
                    m_Recycled.RemoveAt(i);
                    return reused;
                }
            }
            EnhancedScrollerCellView cell = Instantiate(cellPrefab, Container);
            cell.sourcePrefab = cellPrefab;
            return cell;
        }

        private Transform Container
        {
            get
            {
                ScrollRect scrollRect = ScrollRect;
                return scrollRect != null && scrollRect.content != null ? scrollRect.content : transform;
            }
        }
    }
}
