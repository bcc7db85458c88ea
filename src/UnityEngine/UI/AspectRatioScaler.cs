/*
 * In FitInParent mode, fits a layout designed for m_ParentOriginSize into the current parent size,
 * using the smaller of the two axis ratios as one uniform factor. Normally that factor becomes the
 * local scale. With m_IsScaleScrollGrid set, the scale stays at 1 and the GridLayoutGroup's cell
 * size and spacing are scaled instead. Update re-runs the fit once after each enable and whenever
 * the parent size changes. While the fit runs, the driven tracker marks scale as controlled, and
 * the tracker is cleared on disable.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AspectRatioScaler : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode
        {
            None,
            FitInParent
        }

        [SerializeField] private AspectMode m_AspectMode;
        [SerializeField] private Vector2 m_ParentOriginSize;
        [System.NonSerialized] private RectTransform m_Rect;
        /// <summary>
        /// Set on enable so the first fit happens in the next Update rather than during OnEnable.
        /// </summary>
        private bool m_DelayedSetDirty = false;
        

        [SerializeField] private bool m_IsScaleScrollGrid;
        [SerializeField] private Vector2 m_CellSizeOrigin;
        [SerializeField] private Vector2 m_CellSpaceOrigin;
        /// <summary>
        /// Starts at zero, so any parent with a non-zero size triggers a fit on the first Update.
        /// </summary>
        private Vector2 m_LastParentSize = Vector2.zero;
        private DrivenRectTransformTracker m_Tracker;

        protected AspectRatioScaler()
        {
        }

        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                    m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

        /// <summary>
        /// Copies only the mode and the origin size; the grid settings are left unchanged.
        /// </summary>
        public void Copy(AspectRatioScaler other)
        {
            m_AspectMode = other.m_AspectMode;
            m_ParentOriginSize = other.m_ParentOriginSize;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_DelayedSetDirty = true;
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (m_DelayedSetDirty)
            {
                m_DelayedSetDirty = false;
                SetDirty();
            }
            if(m_LastParentSize != GetParentSize())
            {
                UpdateRect();
            }
        }
        protected override void OnRectTransformDimensionsChange()
        {
        }

        public void UpdateRect()
        {
            // When the component is inactive nothing changes, and m_LastParentSize keeps its old
            // value.
            if (!IsActive())
                return;

            // Cleared first, so None mode releases control of the scale.
            m_Tracker.Clear();
            switch (m_AspectMode)
            {
                case AspectMode.None:
                    break;
                case AspectMode.FitInParent:
                    {
                        m_Tracker.Add(this, rectTransform, DrivenTransformProperties.Scale);
                        
                        Vector2 parentSize = GetParentSize();
                        Vector3 newScale = Vector3.one;
                        // With an origin of 1080×1920 and a parent of 540×1200, the ratios are 0.5
                        // and 0.625. The minimum, 0.5, gives a scale of (0.5, 0.5, 1).
                        newScale.x = parentSize.x / m_ParentOriginSize.x;
                        newScale.y = parentSize.y / m_ParentOriginSize.y;
                        float retScale = Mathf.Min(newScale.x, newScale.y);
                        newScale.x = retScale;
                        newScale.y = retScale;
                        // Resetting to 1 first means grid mode does not keep a scale left over
                        // from an earlier fit.
                        rectTransform.localScale = Vector3.one;
                        // Recording the size here keeps Update from refitting until the parent
                        // size changes.
                        m_LastParentSize = parentSize;
                        if(m_IsScaleScrollGrid)
                        {
                            // Grid mode needs a GridLayoutGroup on the same object. Cells are
                            // scaled from the stored originals each time, so repeated fits do not
                            // compound.
                            var grid = gameObject.GetComponent<GridLayoutGroup>();
                            grid.cellSize = m_CellSizeOrigin * retScale;
                            grid.spacing = m_CellSpaceOrigin * retScale;
                        }
                        else
                        {
                            rectTransform.localScale = newScale;
                        }
                        break;
                    }
            }

        }

        private Vector2 GetParentSize()
        {
            var parent = rectTransform.parent as RectTransform;
            if (!parent)
                return Vector2.zero;
            return parent.rect.size;
        }
        #region ILayoutController Members

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }

        #endregion
        
        #region 

        protected void SetDirty()
        {
            UpdateRect();
        }
        #endregion
    }
}
