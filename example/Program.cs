/*
 * Plays the game from a console. It reads the options, starts a local leaderboard server when it
 * can, and has a background thread queue each typed line. Each loop pass takes at most one
 * command, routes it through run by scene and by what is open, and then runs a frame of real
 * elapsed time. The screen is printed again after a command, and otherwise only when the state
 * string changes. The wait command holds back further commands while frames keep running. Quit or
 * end of input ends the loop, sends focus loss and disposes the server.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LeaderboardStandIn;
using UnityEngine;

namespace LorsaTor.WordSearch.Example {
    /// <summary>
    /// The console host: starts the leaderboard server stand-in, runs frames in real time and
    /// turns typed commands into the player's touches and button presses.
    /// </summary>
    public static class Program {
        /// <summary>
        /// Position plus one is the number that choice casts to GameType or GridSize. For example,
        /// "countdown" gives 2.
        /// </summary>
        private static readonly string[] modes = { "standard", "countdown", "numbers", "letters", "oneword" };
        private static readonly string[] sizes = { "small", "medium", "large" };

        public static void Main(string[] args) {
            // The flag is cleared before any scene is built.
            if (args.Contains("--words")) gameScript.isBible = false;
            int data = Array.IndexOf(args, "--data");
            // --data needs a following argument. Without one, the default persistent data path is
            // kept.
            string dataPath = data >= 0 && data + 1 < args.Length ? args[data + 1] : Application.persistentDataPath;
            LeaderboardServer server = null;
            try {
                server = new LeaderboardServer(AWSUtils.serverAddress);
            } catch (Exception ex) {
                Console.WriteLine("(leaderboard server not started: " + ex.Message + ")");
            }

            Host host = new Host(dataPath);
            BlockingCollection<string> commands = new BlockingCollection<string>();
            // The reader thread only enqueues, so all game calls stay on the main thread. End of
            // input becomes quit. As a background thread, it does not keep the process alive after
            // Main returns.
            new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            Console.Write(host.Screen());
            string shown = state(host);
            Stopwatch clock = Stopwatch.StartNew();
            DateTime waitUntil = DateTime.MinValue;
            while (true) {
                // While waiting, commands stay queued and the frames below still run.
                if (DateTime.Now >= waitUntil && commands.TryTake(out string command)) {
                    // Commands are lowered before matching. Scene names keep their case because
                    // they come from host.Scene.
                    string[] words = command.Trim().ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 0 && words[0] == "quit") break;
                    // For example, "wait 2.5" delays the next command by 2.5 seconds. A wait
                    // without a number falls through to run.
                    if (words.Length > 0 && words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], out float seconds)) {
                        waitUntil = DateTime.Now.AddSeconds(seconds);
                        continue;
                    }
                    try {
                        if (words.Length > 0 && !run(host, words)) Console.WriteLine("? unknown here: " + command);
                    } catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException) {
                        Console.WriteLine("? " + ex.Message);
                    }
                    // A zero-length frame applies the command before the screen is printed.
                    host.Frame(0);
                    Console.Write(host.Screen());
                    shown = state(host);
                }
                // This includes the 30 ms sleep and any command handling, so game timers follow
                // real time.
                float deltaTime = (float)clock.Elapsed.TotalSeconds;
                clock.Restart();
                host.Frame(deltaTime);
                // The ticking timer is not part of the state, so it alone never reprints the
                // screen.
                if (state(host) != shown) {
                    Console.Write(host.Screen());
                    shown = state(host);
                }
                Thread.Sleep(30);
            }
            host.LoseFocus();
            server?.Dispose();
        }

        /// <summary>What, when it changes by itself, is shown again (the timer alone is not).</summary>
        private static string state(Host host) {
            // The whole leaderboard text is included because server answers change it without any
            // scene, dialog or alert change.
            return host.Scene + host.DialogOpen + host.MenuOpen + (host.Alert != null) + (host.Board != null ? host.Screen() : "");
        }

        private static int choice(string word, string[] names) {
            int index = Array.IndexOf(names, word);
            // For example, "medium" gives 2 and "3" gives 3. Any other word throws
            // FormatException.
            return index >= 0 ? index + 1 : int.Parse(word);
        }

        private static bool run(Host host, string[] words) {
            gameScript game = host.Game;
            // Scene-level commands match on the scene and first word together.
            switch (host.Scene + " " + words[0]) {
                case "startPage new":
                    host.NewGame((GameType)choice(words[1], modes), (GridSize)choice(words[2], sizes));
                    return true;
                case "startPage continue":
                    host.Load("game");
                    return true;
                case "startPage settings":
                    // The settings page is the game scene opened with this static flag set.
                    gameScript.showLeaderboardOnly = true;
                    host.Load("game");
                    return true;
                case "startPage leaderboard":
                    host.Load("Leaderboard");
                    return true;
                case "Leaderboard size":
                    host.Board.changeSize(int.Parse(words[1]));
                    return true;
                case "Leaderboard back":
                    host.Board.clickBack();
                    return true;
            }
            // Every command below needs the game scene.
            if (game == null) return false;
            // An open alert takes yes and no ahead of the dialog and menu.
            if (host.Alert != null && (words[0] == "yes" || words[0] == "no")) {
                if (words[0] == "yes") host.Alert.AffirmativeButtonClicked(); else host.Alert.DismissiveButtonClicked();
                return true;
            }
            if (host.DialogOpen) {
                switch (words[0]) {
                    case "again": game.dialogPlayAgain(); return true;
                    case "leaderboard": game.dialogLeaderboard(); return true;
                    case "mainmenu": game.dialogMainMenu(); return true;
                }
                return false;
            }
            if (words[0] == "back") {
                // "back" acts as the Escape key in any game state not handled above.
                host.PressKey(KeyCode.Escape);
                return true;
            }
            if (host.MenuOpen) {
                // Lowering lost the field's capitals, so they are restored. For example,
                // "gridlines" becomes gridLinesSwitch.
                var toggle = typeof(gameScript).GetField(words[0].Replace("lines", "Lines").Replace("mode", "Mode") + "Switch");
                if (toggle != null) {
                    var control = ((GameObject)toggle.GetValue(game)).GetComponent<UnityEngine.UI.Toggle>();
                    // Flipping isOn fires the listener Scenes attached, which calls the switch's
                    // Click handler.
                    control.isOn = !control.isOn;
                    return true;
                }
                switch (words[0]) {
                    case "resume": game.resumeGameClick(); return true;
                    case "newgame": game.startNewGameClick(); return true;
                    case "mainmenu": game.mainMenuClick(); return true;
                    case "purchase": game.purchaseClick(); return true;
                    case "restore": game.restoreClick(); return true;
                }
                return false;
            }
            switch (words[0]) {
                case "drag":
                    // The arguments are row then column for each end, as Host.Drag takes them.
                    int[] cells = words.Skip(1).Select(int.Parse).ToArray();
                    host.Drag(cells[0], cells[1], cells[2], cells[3]);
                    return true;
                case "menu": game.OnMenuClicked(); return true;
                case "mainmenu": game.mainMenuClick(); return true;
            }
            return false;
        }
    }
}
