using System;
using System.Globalization;
using System.Text;
using DORLAVIA;
using DORLAVIA.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The start: builds the main scene, runs the frame loop and takes commands from standard input.
    /// </summary>
    public static class Program
    {
        private const string Help =
@"commands:
  show [name]            the active objects (under name) with their texts, sprites and buttons
  click <name>           click a button
  type <name> <text>     type into an input field and end the edit
  raise <EVENT> [args]   raise a game event; args: 12, 1.5, true, RewardType.Ruby, text
  frames <n> | wait <s>  run n frames | run frames for s seconds of game time
  pause | resume         send the app to the background and back
  swipe left|right       swipe the menu's tab bar
  hit <damage>           the gameplay reports a hit (Systems.HitPoint)
  ballhit <obstacle>     the gameplay reports a ball hitting an obstacle
  level <n>              choose level n in the level list
  best <board> <score>   the gameplay stores a new best score for a board
  tutorial on|off        the gameplay starts or ends the tutorial
  classic <turns>        the gameplay ends a classic game after turns turns
  balls100 <score>       the gameplay ends a 100-ball game with score
  state                  rubies, skills, reward progress, reminders
  quit";

        private static Scene s_Scene;
        private static int s_SeenAlerts;
        private static int s_SeenPrompts;
        private static int s_SeenUrls;
        private static int s_SeenSounds;

        public static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            EngineHost.Reset();
            // The loader scene comes first and asks for the main scene, which the engine then loads.
            var loader = new GameObject("ChooseSceneLoad").AddComponent<ChooseSceneLoad>();
            loader.sceneNormal = 1;
            while (EngineHost.LoadedScenes.Count == 0)
            {
                EngineHost.Frame();
            }
            Console.WriteLine("scene loaded: " + EngineHost.LoadedScenes[0]);
            UnityEngine.Object.Destroy(loader.gameObject);
            s_Scene = SceneBuilder.Build();
            s_Scene.Log.Print = true;
            EngineHost.Frames(2);
            EngineHost.Settle();
            Console.WriteLine("ready (type help)");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Run(line);
                    EngineHost.Settle();
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                Report();
            }
        }

        private static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : string.Empty;
            switch (words[0])
            {
                case "help":
                    Console.WriteLine(Help);
                    break;
                case "show":
                    Show(words.Length > 1 ? Need(words[1]) : null);
                    break;
                case "click":
                    var button = Need(rest).GetComponent<Button>();
                    if (!button.gameObject.activeInHierarchy || !button.interactable)
                    {
                        Console.WriteLine("(the button is hidden or locked)");
                    }
                    EngineHost.Click(button);
                    EngineHost.Frame();
                    break;
                case "type":
                    string text = words.Length > 2 ? rest.Substring(rest.IndexOf(' ') + 1) : string.Empty;
                    EngineHost.EndEdit(Need(words[1]).GetComponent<InputField>(), text);
                    break;
                case "raise":
                    var gameEvent = (GameEvent)Enum.Parse(typeof(GameEvent), words[1]);
                    var param = new object[words.Length - 2];
                    for (int i = 0; i < param.Length; i++)
                    {
                        param[i] = ParseArg(words[i + 2]);
                    }
                    s_Scene.Events.RaiseEvent(gameEvent, null, param);
                    EngineHost.Frame();
                    break;
                case "frames":
                    EngineHost.Frames(int.Parse(words[1]));
                    break;
                case "wait":
                    EngineHost.Frames((int)Math.Ceiling(float.Parse(words[1]) / EngineHost.FrameStep));
                    break;
                case "pause":
                    EngineHost.ApplicationPause(true);
                    break;
                case "resume":
                    EngineHost.ApplicationPause(false);
                    break;
                case "swipe":
                    UnityEngine.Object.FindObjectOfType<SwipeMenu>().Swipe(words[1] == "left" ? -1 : 1);
                    EngineHost.Frame();
                    break;
                case "hit":
                    Systems.HitPoint.OnHit(int.Parse(words[1]));
                    break;
                case "ballhit":
                    s_Scene.Obstacles.OnBallHit(Need(words[1]).GetInstanceID(), 0);
                    break;
                case "level":
                    s_Scene.Levels.currentIndex = int.Parse(words[1]) - 1;
                    break;
                case "best":
                    ServicesManager.DataNormal().SetString(words[1], words[2]);
                    break;
                case "classic":
                    s_Scene.Progress.LastTurnClassic = int.Parse(words[1]);
                    break;
                case "balls100":
                    s_Scene.Progress.ScoreBalls100 = int.Parse(words[1]);
                    break;
                case "tutorial":
                    Systems.Tutorial.SetRunTutorial(words[1] == "on");
                    break;
                case "state":
                    State();
                    break;
                default:
                    Console.WriteLine("unknown command (type help)");
                    break;
            }
        }

        private static GameObject Need(string name)
        {
            GameObject go = s_Scene.Find(name);
            if (go == null)
            {
                throw new ArgumentException("no object named " + name);
            }
            return go;
        }

        /// <summary>
        /// 12 is an int, 1.5 a float, true a bool, Type.Value an enum of the game, anything else text.
        /// </summary>
        private static object ParseArg(string word)
        {
            int i;
            float f;
            bool b;
            if (int.TryParse(word, out i))
            {
                return i;
            }
            if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                return f;
            }
            if (bool.TryParse(word, out b))
            {
                return b;
            }
            int dot = word.IndexOf('.');
            if (dot > 0)
            {
                Type type = typeof(GameEvent).Assembly.GetType("DORLAVIA." + word.Substring(0, dot));
                if (type != null && type.IsEnum)
                {
                    return Enum.Parse(type, word.Substring(dot + 1));
                }
            }
            return word;
        }

        private static void Show(GameObject root)
        {
            foreach (GameObject go in EngineHost.AllObjects)
            {
                if (root == null ? go.transform.parent == null : go == root)
                {
                    ShowTree(go, 0);
                }
            }
        }

        private static void ShowTree(GameObject go, int depth)
        {
            if (!go.activeSelf)
            {
                return;
            }
            var line = new StringBuilder(new string(' ', depth * 2) + go.name);
            var text = go.GetComponent<Text>();
            if (text != null)
            {
                line.Append(" \"" + text.text + "\"");
            }
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                line.Append(" sprite=" + image.sprite.name);
                if (image.fillAmount < 1f)
                {
                    line.Append(" fill=" + image.fillAmount.ToString("0.00"));
                }
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                line.Append(button.interactable ? " [button]" : " [button locked]");
            }
            var input = go.GetComponent<InputField>();
            if (input != null)
            {
                line.Append(" input=\"" + input.text + "\"");
            }
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                line.Append(" sprite=" + sprite.sprite.name + " alpha=" + sprite.color.a.ToString("0.00"));
            }
            if (go.transform.localScale != Vector3.one || go.transform.eulerAngles.z != 0f)
            {
                line.Append(" scale=" + go.transform.localScale + " rotation=" + go.transform.eulerAngles.z.ToString("0.#"));
            }
            var particles = go.GetComponent<ParticleSystem>();
            if (particles != null && particles.isPlaying)
            {
                line.Append(" (playing)");
            }
            Console.WriteLine(line);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                ShowTree(go.transform.GetChild(i).gameObject, depth + 1);
            }
        }

        private static void State()
        {
            UserData user = s_Scene.User;
            Console.WriteLine("rubies " + user.Ruby + ", lightning " + user.LightningSkillCount + ", add ball "
                + user.AddBallSkillCount + ", undo " + user.UndoSkillCount + ", no ads " + user.IsNoAds);
            RewardData reward = s_Scene.RewardData;
            Console.WriteLine("reward progress " + reward.CurrentScore + "/" + reward.MaxScore + " toward "
                + reward.CurrentReward.type + " x" + reward.CurrentReward.Amount);
            Console.WriteLine("level " + (s_Scene.Levels.currentIndex + 1) + ", continues used " + s_Scene.Continue.Count
                + ", bonus damage " + Systems.HitPoint.BonusDam + ", time scale " + Time.timeScale);
            foreach (var noti in LocalNotification.Pending)
            {
                Console.WriteLine("reminder " + noti.Id + " in " + noti.DelayMs / 60000 + " min: " + noti.Title + ": "
                    + noti.Message + (noti.Sound ? " (sound " + noti.SoundName + ")" : string.Empty));
            }
        }

        /// <summary>
        /// Prints what the device stand-ins were asked to show or play since the last command.
        /// </summary>
        private static void Report()
        {
            for (; s_SeenAlerts < NativeToolkit.Alerts.Count; s_SeenAlerts++)
            {
                Console.WriteLine("alert: " + NativeToolkit.Alerts[s_SeenAlerts]);
            }
            for (; s_SeenPrompts < NativeToolkit.RatePrompts.Count; s_SeenPrompts++)
            {
                Console.WriteLine("rate prompt: " + NativeToolkit.RatePrompts[s_SeenPrompts]);
            }
            for (; s_SeenUrls < EngineHost.OpenedUrls.Count; s_SeenUrls++)
            {
                Console.WriteLine("opened url: " + EngineHost.OpenedUrls[s_SeenUrls]);
            }
            var played = UnityEngine.Object.FindObjectOfType<AudioSource>().PlayedOneShots;
            for (; s_SeenSounds < played.Count; s_SeenSounds++)
            {
                Console.WriteLine("sound: " + played[s_SeenSounds].name);
            }
        }
    }
}
