/*
 * Runs the console program end to end. The test puts a scripted command list, ending with quit, in
 * place of standard input and captures standard output. The finally block restores both streams
 * even if Main throws. The captured text must start with the scene-loaded line, hold the sound,
 * sprite and event lines the commands produce, and contain no "error:".
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartTakesCommandsFromStandardInput()
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var written = new StringWriter();
            try
            {
                // "show" runs before any tab change, so it lists BigTabIcon with the level icon,
                // and "ballhit Obstacle1" produces the "sound: ball_hit" line.
                Console.SetIn(new StringReader("show\nraise CLICK_TAB_LB\nshow ScreenLB\nclick TabClassic\nraise TEST_START_NEW\nballhit Obstacle1\nquit\n"));
                Console.SetOut(written);
                Start.Program.Main(new string[0]);
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }

            string text = written.ToString();
            Assert.StartsWith("scene loaded: 1", text);
            Assert.Contains("sound: ball_hit", text);
            Assert.Contains("BigTabIcon sprite=tab_icon_level", text);
            Assert.Contains("event: CLICK_TAB_LB", text);
            Assert.Contains("GuestLoginBtn sprite=guestloginbtn [button]", text);
            Assert.Contains("event: CLICK_TAB_CLASSIC", text);
            Assert.DoesNotContain("error:", text);
        }
    }
}
