/*
 * Shows a single board, or a pair of boards, through a view. LeaderBoardModule fetches the rows
 * over HTTP.
 */
namespace Root
{
    public interface ILeaderBoardService
    {
        void ShowLeaderBoard(string boardId, ILeaderBoardView view);

        void ShowLeaderBoard(string boardId, string boardId2, ILeaderBoardView2 view);
    }
}
