/*
 * Player login and profile. ScoreModule and LeaderBoardModule read the user id and name from it,
 * and ScoreModule submits nothing unless IsLoggedIn is true and the id is non-empty.
 */
using System;

namespace Root
{
    public interface ILoginService
    {
        void Login(string inputName, Action<bool> callback, bool isOldNick = false);

        void IsHaveServerName(Action<bool> callback);

        string GetUserId();

        bool IsLoggedIn();

        string GetUserName();

        void SubmitName(string name, Action<bool> callback);

        void SubmitCountry(string countryCode);

        bool IsSubmitCountry();

        string GetCountry();
    }
}
