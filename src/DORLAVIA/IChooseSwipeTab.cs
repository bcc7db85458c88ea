/*
 * Lets a swipe choose a tab by its index.
 */
namespace DORLAVIA
{
    public interface IChooseSwipeTab
    {
        void ChooseTabBySwipeIndex(int index);
    }
}
