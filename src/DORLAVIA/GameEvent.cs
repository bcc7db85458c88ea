/*
 * Names every event passed through the event controller. Events are grouped by screen or feature,
 * and listeners branch on these values.
 */
namespace DORLAVIA
{
    /// <summary>
    /// Unity stores serialized enum fields, such as EventButton's m_Event, as numbers. Inserting or
    /// reordering members therefore changes which event existing buttons raise; add new members at
    /// the end.
    /// </summary>
    public enum GameEvent
    {
        // Menu tabs
        CLICK_TAB_SHOP,
        CLICK_TAB_100_BALL,
        CLICK_TAB_LEVEL,
        CLICK_TAB_CLASSIC,
        CLICK_TAB_BALL,
        CLICK_TAB_LB,

        // Menu and popups
        CLICK_MENU,
        CLICK_PAUSE,
        CLICK_CLOSE_PAUSE,
        CLICK_SETTING,
        CLICK_CLOSE_SETTING,
        CLICK_RETRY,
        CLICK_FACEBOOK,
        CLICK_PLAY_100,
        CLICK_PLAY_CLASSIC,
        CLICK_PLAY_LEVEL,
        CLICK_NEXT_LEVEL,
        FIRST_TIME_PLAY,

        // Gameplay
        TEST_START_NEW,
        TEST_SHOT_BALL,
        TEST_NEXT_TURN,
        TEST_PAUSE,
        TEST_RESUME,
        TEST_SLOW,
        TEST_WIN,
        TEST_GAME_OVER,
        UPDATE_LINEDOWN,
        SHOW_WARNING,

        // Continue offer
        SHOW_CONTINUE,
        CLOSE_CONTINUE,
        CLICK_CONTINUE,
        CONTINUE_AFTER_LOSE,

        // Skills
        CLICK_SKILL_UNDO,
        CLICK_SKILL_LIGHTNING,
        CLICK_SKILL_ADDBALL,
        SKILL_UNDO_SHOT,
        SKILL_LIGHTNING,
        SKILL_ADD_BALLS,

        // Rubies, rewards and shop
        UPDATE_RUBY,
        UPDATE_REWARD_PROGRESS,
        SHOW_REWARD_EFFECT,
        HIDE_REWARD_EFFECT,
        RANDOM_REWARD_GO,
        SET_REWARD_GO,
        REWARD_GO_DONE,
        OPEN_POPUP_SHOP,
        CLOSE_POPUP_SHOP,
        SHOP_BALL_CLICK,
        IAP_NOADS_CLICK,
        IAP_PACK_CLICK,
        IAP_RUBY_CLICK,
        ACTIVE_NO_ADS,

        // Ads
        HIDE_LOGO_AFTER_LOADED_AD,
        SHOW_LOGO_AD_LOAD_FAIL,

        // Leaderboard
        CLICK_FB_LOGIN,
        CLICK_GUEST_LOGIN,
        CLICK_CONFIRM_NAME,
        CLOSE_INPUT_NAME_LB,
        CLICK_WORLD_LB,
        CLICK_FRIEND_LB,
        CLICK_CLASSIC_LB,
        CLICK_100BALL_LB,
        CLICK_LEVEL_LB,
        LOG_LEADERBOARD,

        // Notifications
        SCHEDULE_DAILY_NOTI
    }
}
