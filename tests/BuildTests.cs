/*
 * Checks that the scene's controllers start with the menu on its level tab, and that raising
 * TEST_START_NEW reaches its listeners: the in-game screen replaces the menu and the event is
 * logged.
 */
using DORLAVIA;
using Xunit;

namespace Tests
{
    public class BuildTests : SceneTest
    {
        [Fact]
        public void EventControllerStartsControllersAndHandsEventsToListeners()
        {
            // BehaviourStart ran: the menu shows on the level tab.
            Assert.True(Active("MenuScreen"));
            Assert.False(Active("IngameScreen"));
            Assert.Equal("tab_icon_level", SpriteOf("BigTabIcon"));

            Raise(GameEvent.TEST_START_NEW);

            Assert.True(Active("IngameScreen"));
            Assert.False(Active("MenuScreen"));
            Assert.Contains("TEST_START_NEW", S.Log.Events);
        }
    }
}
