// Stand-in for the LoopScrollRect plugin's vertical list: records the cell count, the first shown index and the refreshes.
namespace UnityEngine.UI
{
    public class LoopVerticalScrollRect : ScrollRect
    {
        public int totalCount;

        public int FirstIndex { get; private set; }

        public int RefreshCount { get; private set; }

        public void InitScroll(int totalCount, int startIndex)
        {
            this.totalCount = totalCount;
            RefillScroll(startIndex);
        }

        public void RefreshCells()
        {
            RefreshCount++;
        }

        // The first shown index is kept inside 0 .. totalCount - 1 (0 for an empty list).
        public void RefillScroll(int index)
        {
            FirstIndex = Mathf.Clamp(index, 0, Mathf.Max(0, totalCount - 1));
        }
    }
}
