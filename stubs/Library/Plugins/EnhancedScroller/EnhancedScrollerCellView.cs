// Stand-in for the EnhancedScroller plugin: the base of a cell the scroller places and recycles.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int cellIndex;
        public int dataIndex;

        // The prefab this cell was made from, so the scroller recycles it for the same prefab.
        internal EnhancedScrollerCellView sourcePrefab;
    }
}
