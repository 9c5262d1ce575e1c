/*
 * Drives the game's behaviours the way the engine's frame loop would. Load destroys every root
 * object, has Scenes build the requested scene, and starts its behaviours at once. Frame runs
 * queued async continuations, sets the frame time, calls Update on each active behaviour, clears
 * one-frame input, and only then loads a scene that was requested during the frame. PressKey and
 * Drag feed input and each run frames of their own. Screen renders the scene, grid, dialogs and
 * alerts as text by reading the scripts' public fields. Exceptions thrown inside invoked behaviour
 * methods are collected in Errors and do not propagate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GoogleMobileAds.Api;
using MaterialUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorsaTor.WordSearch.Example {
    /// <summary>
    /// Does Unity's part: loads the scenes that SceneManager asks for, calls Start and Update on
    /// every live behaviour, runs awaited continuations on its frame thread, passes the player's
    /// touches on and tells what the screen shows.
    /// </summary>
    public class Host {
        /// <summary>Runs posted continuations when the host's frame thread asks, as Unity's context does.</summary>
        private class FrameContext : SynchronizationContext {
            /// <summary>
            /// Concurrent because an awaited task can finish on a thread-pool thread and Post from
            /// there, while Run drains the queue on the frame thread.
            /// </summary>
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); }
            /// <summary>
            /// Drains until empty, so work that a continuation posts during this call also runs in
            /// this call rather than waiting a frame.
            /// </summary>
            public void Run() {
                while (queue.TryDequeue(out var work)) work.Item1(work.Item2);
            }
        }

        private readonly FrameContext context = new FrameContext();
        /// <summary>
        /// Holds each behaviour whose Start has been called, so Start happens once even though
        /// eachBehaviour visits every behaviour each frame.
        /// </summary>
        private readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        public string Scene { get; private set; }
        public gameScript Game { get; private set; }
        public LeaderBoardScript Board { get; private set; }
        /// <summary>
        /// Filled by Send with the exceptions that behaviour methods throw.
        /// </summary>
        public readonly List<Exception> Errors = new List<Exception>();

        public Host(string dataPath) {
            // Set before the first Load, so anything the start page reads or writes uses this
            // folder.
            Application.persistentDataPath = dataPath;
            // Installed before Load, so awaits begun in the start page's Start resume through this
            // queue.
            SynchronizationContext.SetSynchronizationContext(context);
            Load("startPage");
        }

        /// <summary>Unloads the scene on screen and loads "startPage", "game" or "Leaderboard".</summary>
        public void Load(string scene) {
            // Only root objects are destroyed, because destroying a parent takes its children with
            // it.
            foreach (GameObject gameObject in GameObject.All) {
                if (gameObject.transform.parent == null) UnityEngine.Object.Destroy(gameObject);
            }
            Scene = scene;
            // Only these two scenes build objects. The start page leaves Game and Board null, and
            // Screen and Program.run use that to tell scenes apart.
            Game = scene == "game" ? Scenes.BuildGame() : null;
            Board = scene == "Leaderboard" ? Scenes.BuildLeaderboard() : null;
            // A null method only starts the new behaviours, so Start runs during the load rather
            // than at the next Frame.
            eachBehaviour(null);
        }

        /// <summary>The start page's "new MODE SIZE": the preferences set, any saved game removed.</summary>
        public void NewGame(GameType mode, GridSize size) {
            PlayerPrefs.SetInt("Mode", (int)mode);
            PlayerPrefs.SetInt("Level", (int)size);
            // Removing the save leaves the game scene nothing to resume. File.Delete does nothing
            // when the file is absent.
            File.Delete(Path.Combine(Application.persistentDataPath, gameScript.SAVED_GAME));
            Load("game");
        }

        public void Frame(float deltaTime) {
            // The context is per thread, so it is set on whichever thread calls Frame before the
            // queue runs.
            SynchronizationContext.SetSynchronizationContext(context);
            // Continuations run before Update, so a server answer posted since the last frame is
            // seen by this frame's Update.
            context.Run();
            Time.deltaTime = deltaTime;
            eachBehaviour("Update");
            // Keys and button releases last one frame. They are cleared after the Update pass, so
            // a key from PressKey is seen by exactly one pass.
            Input.keysDown.Clear();
            Input.buttonsUp.Clear();
            // A scene asked for during Update loads only after every behaviour has updated. The
            // request is cleared before Load, so a request made by the new scene's Start is kept
            // for the next frame.
            string scene = SceneManager.pendingScene;
            SceneManager.pendingScene = null;
            if (scene != null) Load(scene);
        }

        /// <summary>Starts each new behaviour, then calls the named method on each live one.</summary>
        private void eachBehaviour(string method) {
            // GameObject.All also yields the prefab templates under the inactive holder, which the
            // activeInHierarchy check skips.
            foreach (GameObject gameObject in GameObject.All) {
                foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>()) {
                    // This is a break rather than a continue because activity belongs to the
                    // object. It is checked per component because a behaviour earlier in the loop
                    // may deactivate its own object.
                    if (!gameObject.activeInHierarchy) break;
                    // Add returns false once a behaviour is started, so Start runs exactly once,
                    // just before that behaviour's first other call.
                    if (started.Add(behaviour)) Send(behaviour, "Start");
                    if (method != null) Send(behaviour, method);
                }
            }
        }

        public void Send(MonoBehaviour behaviour, string method, params object[] args) {
            // The lookup includes private methods. A behaviour without the method is skipped
            // silently, like an engine message.
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try {
                info?.Invoke(behaviour, args);
            } catch (TargetInvocationException ex) {
                // Only exceptions thrown inside the method arrive wrapped here. The inner one is
                // recorded and logged, so one failing script does not stop the rest of the frame.
                Errors.Add(ex.InnerException);
                UnityEngine.Debug.LogException(ex.InnerException);
            }
        }

        /// <summary>What a phone does when the game leaves the screen.</summary>
        public void LoseFocus() {
            foreach (GameObject gameObject in GameObject.All) {
                // Unlike eachBehaviour, this reaches every component, active or not, and it never
                // triggers Start.
                foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>()) Send(behaviour, "OnApplicationFocus", false);
            }
        }

        public void PressKey(KeyCode key) {
            Input.keysDown.Add(key);
            // A zero-length frame handles the key at once without advancing timers.
            Frame(0);
        }

        public puzzlecharScript Letter(int row, int column) {
            // A letter's matrix position holds the column in x and the row in y. The result is
            // null when no letter matches.
            return GameObject.FindGameObjectsWithTag("puzzleChar").Select(go => go.GetComponent<puzzlecharScript>())
                .FirstOrDefault(letter => letter.getMatrixPosition().x == column && letter.getMatrixPosition().y == row);
        }

        /// <summary>Pointer down on one letter, enter on the other, release, a frame after each.</summary>
        public void Drag(int row1, int column1, int row2, int column2) {
            puzzlecharScript from = Letter(row1, column1), to = Letter(row2, column2);
            if (from == null || to == null) throw new ArgumentException("No letter there");
            PointerEventData data = new PointerEventData();
            // Each pointer step is followed by a frame, so the game sees the press, the moved
            // selection and the release in separate frames.
            from.OnPointerDown(data);
            Frame(0);
            // A drag onto the same letter skips the exit and enter events.
            if (to != from) {
                from.OnPointerExit(data);
                to.OnPointerEnter(data);
                Frame(0);
            }
            from.OnPointerUp(data);
            // The release is also given as a Fire1 button-up for this frame, for code that reads
            // the button rather than the pointer event.
            Input.buttonsUp.Add("Fire1");
            Frame(0);
        }

        /// <summary>
        /// This is the most recently shown alert, or null. Program routes yes and no to it.
        /// </summary>
        public DialogAlert Alert { get { return DialogManager.Shown.LastOrDefault(); } }
        /// <summary>
        /// The end dialog with again, leaderboard and main menu counts as open while the game's
        /// mask image is active.
        /// </summary>
        public bool DialogOpen { get { return Game != null && Game.maskImage.activeSelf; } }
        /// <summary>
        /// The menu counts as open whenever the game canvas sits left of its origin, at any
        /// negative x.
        /// </summary>
        public bool MenuOpen { get { return Game != null && Game.gameCanvas.transform.localPosition.x < 0; } }

        /// <summary>The letters of the grid by row and column, and the cells that a line covers.</summary>
        public string[,] Grid(out bool[,] covered) {
            puzzlecharScript[] letters = GameObject.FindGameObjectsWithTag("puzzleChar").Select(go => go.GetComponent<puzzlecharScript>()).ToArray();
            // The grid is square and sized from the highest row index. For example, rows 0 to 11
            // give 12 by 12. With no letters the grid is 0 by 0 and is returned before the line
            // pass.
            int rows = letters.Length == 0 ? 0 : (int)letters.Max(l => l.getMatrixPosition().y) + 1;
            string[,] grid = new string[rows, rows];
            covered = new bool[rows, rows];
            foreach (puzzlecharScript letter in letters) grid[(int)letter.getMatrixPosition().y, (int)letter.getMatrixPosition().x] = letter.GetComponent<Text>().text;
            if (rows == 0) return grid;
            // Every letter is taken to be as wide as the first, and that width is the cell size.
            float cell = ((RectTransform)letters[0].transform).sizeDelta.x;
            // Maps a point to the letter whose anchored position is closest, in the same local
            // space as each line's position.
            Func<Vector3, Vector2> nearest = point => letters.OrderBy(l => (((RectTransform)l.transform).anchoredPosition - (Vector2)point).magnitude).First().getMatrixPosition();
            foreach (GameObject line in GameObject.FindGameObjectsWithTag("imgLine")) {
                // The line starts 2/3 of a cell before the first letter and is 4/3 of a cell longer
                // than the drag (gameScript.drawLine).
                RectTransform rect = (RectTransform)line.transform;
                // The offsets use integer division, as the line is drawn. With a 90-unit cell the
                // start moves 180/3 = 60 along the line, and the end sits at the width minus 360/3
                // = 120.
                Vector3 start = rect.localPosition + rect.localRotation * new Vector3((int)(2 * cell) / 3, 0, 0);
                Vector3 end = start + rect.localRotation * new Vector3(rect.sizeDelta.x - (int)(4 * cell) / 3, 0, 0);
                Vector2 from = nearest(start), to = nearest(end);
                // Lines are straight or diagonal, so the step count is the larger of the row and
                // column distances. For example, (2,3) to (6,7) is 4 steps covering 5 cells.
                int steps = (int)Math.Max(Math.Abs(to.x - from.x), Math.Abs(to.y - from.y));
                for (int i = 0; i <= steps; i++) {
                    // Math.Sign moves each axis by -1, 0 or +1 per step, so every cell from one
                    // end to the other, both included, is marked.
                    covered[(int)(from.y + Math.Sign(to.y - from.y) * i), (int)(from.x + Math.Sign(to.x - from.x) * i)] = true;
                }
            }
            return grid;
        }

        /// <summary>What the screen shows, as text.</summary>
        public string Screen() {
            StringBuilder screen = new StringBuilder();
            // The start page, the menu, the game grid and the leaderboard exclude one another. The
            // open menu hides the grid. The dialog and alerts are added after whichever of these
            // is shown.
            if (Scene == "startPage") {
                screen.AppendLine("== START PAGE ==" + (gameScript.savedGameExists() ? "   (a saved game can be continued)" : ""));
                screen.AppendLine("new MODE SIZE | continue | settings | leaderboard | quit");
            } else if (Game != null && MenuOpen) {
                screen.AppendLine("== " + Game.title.GetComponent<Text>().text + "MENU ==");
                // Every public gameScript field ending in Switch is listed through reflection.
                // Each must hold a GameObject with a Toggle.
                foreach (FieldInfo field in typeof(gameScript).GetFields().Where(f => f.Name.EndsWith("Switch"))) {
                    screen.AppendLine("  " + field.Name.Replace("Switch", "").ToLower() + ": " + (((GameObject)field.GetValue(Game)).GetComponent<Toggle>().isOn ? "on" : "off"));
                }
                var buttons = new[] { (Game.resumeButton, "resume"), (Game.startButton, "newgame"), (Game.exitButton, "mainmenu"), (Game.purchaseButton, "purchase"), (Game.restoreButton, "restore") };
                // Only buttons whose objects are active are offered.
                screen.AppendLine("  buttons: " + string.Join(" | ", buttons.Where(b => b.Item1.activeSelf).Select(b => b.Item2)));
            } else if (Game != null) {
                // The HURRY flag appears once the alert panel's alpha rises above zero. Trim
                // removes the padding left when the timer or count is empty.
                screen.AppendLine((Game.gameTime.text + "   " + Game.gameCount.text + (BannerView.AnyShown ? "   [banner ad]" : "")
                    + (Game.alertPanel.GetComponent<Image>().color.a > 0 ? "   !! HURRY !!" : "")).Trim());
                string[,] grid = Grid(out bool[,] covered);
                screen.Append("    ");
                for (int c = 0; c < grid.GetLength(1); c++) screen.Append(c.ToString().PadLeft(2) + " ");
                screen.AppendLine();
                for (int r = 0; r < grid.GetLength(0); r++) {
                    screen.Append(r.ToString().PadLeft(3) + " ");
                    // Covered cells are bracketed and others are padded with spaces, so every
                    // column is three characters wide, matching the header.
                    for (int c = 0; c < grid.GetLength(1); c++) screen.Append(covered[r, c] ? "[" + grid[r, c] + "]" : " " + grid[r, c] + " ");
                    screen.AppendLine();
                }
                // Struck words in the TextMeshPro markup become ~~word~~ before the other tags are
                // stripped. The lazy match keeps two struck words on one line apart.
                string words = Regex.Replace(Game.wordList.GetComponent<TextMeshProUGUI>().text, "<s>(.*?)</s>", "~~$1~~");
                screen.AppendLine("Words: " + Regex.Replace(words, "<[^>]*>", ""));
                if (Game.gridMatrix.activeSelf) screen.AppendLine("(grid lines on)");
            } else if (Board != null) {
                screen.Append(Leaderboard());
            }
            // DialogOpen implies Game is set, so Game can be read here whichever branch ran.
            if (DialogOpen) {
                screen.AppendLine("== " + Game.dialogTitle.GetComponent<TextMeshProUGUI>().text + " ==");
                screen.AppendLine(Game.dialogText.GetComponent<TextMeshProUGUI>().text);
                screen.AppendLine("again | leaderboard | mainmenu");
            }
            foreach (DialogAlert alert in DialogManager.Shown) {
                screen.AppendLine("** " + alert.titleText + ": " + alert.bodyText);
                screen.AppendLine("   yes = " + alert.affirmativeText + " | no = " + alert.dismissiveText);
            }
            return screen.ToString();
        }

        private static string texts(GameObject row, params string[] names) {
            // Names are searched among both legacy Text and TextMeshPro children and joined with
            // two spaces. A name with no match leaves part null, and reading its text then throws
            // NullReferenceException.
            List<Component> parts = new List<Component>(row.GetComponentsInChildren<Text>());
            parts.AddRange(row.GetComponentsInChildren<TextMeshProUGUI>());
            return string.Join("  ", names.Select(name => {
                Component part = parts.FirstOrDefault(p => p.name == name);
                return part is Text text ? text.text : ((TextMeshProUGUI)part).text;
            }));
        }

        private string Leaderboard() {
            StringBuilder screen = new StringBuilder();
            // This ripple color marks the selected size button. First throws when no button
            // carries it.
            Color selected = new Color32(30, 136, 229, 255);
            string size = new[] { (Board.Page1SmallButton, "small"), (Board.Page1MediumButton, "medium"), (Board.Page1LargeButton, "large") }
                .First(b => b.Item1.GetComponent<MaterialRipple>().graphicColor.Equals(selected)).Item2;
            screen.AppendLine("== LEADERBOARD: " + size + " ==   size 1|2|3, back");
            screen.AppendLine("-- Page 1: games / best time / total   this week | all time");
            foreach (Transform row in Board.Page1ContentPanel.transform) {
                // The heading's line breaks are flattened and it is padded to 20 characters,
                // followed by this week's figures and then the all-time figures.
                screen.AppendLine("  " + texts(row.gameObject, "heading").Replace("\n", " ").PadRight(20) + texts(row.gameObject, "games1", "best1", "total1") + "  |  " + texts(row.gameObject, "games2", "best2", "total2"));
            }
            screen.AppendLine("-- Page 2: online top three this week");
            foreach (Transform row in Board.Page2ContentPanel.transform) {
                StringBuilder line = new StringBuilder("  " + texts(row.gameObject, "heading").Replace("\n", " ").PadRight(20) + texts(row.gameObject, "myScore"));
                for (int rank = 1; rank <= 3; rank++) {
                    // A rank is printed only when the row has an Image child named for it.
                    if (row.gameObject.GetComponentsInChildren<Image>().Any(i => i.name == "Image" + rank)) line.Append("   " + rank + ". " + texts(row.gameObject, "name" + rank, "score" + rank));
                }
                screen.AppendLine(line.ToString());
            }
            screen.AppendLine("-- Page 3: " + Board.achievementHeading.GetComponent<Text>().text);
            foreach (Transform row in Board.Page3ContentPanel.transform) {
                // Each Image under the row prints one character: * for the gold star sprite and .
                // for any other.
                string stars = string.Concat(row.gameObject.GetComponentsInChildren<Image>().Select(i => i.sprite == Board.starGold ? "*" : "."));
                float progress = row.gameObject.GetComponent<LinearProgressIndicator>().currentProgress;
                // Progress is a fraction capped at 100 percent. For example, 0.456 prints 45% and
                // 1.2 prints 100%.
                screen.AppendLine("  " + stars + " " + texts(row.gameObject, "title", "progressText") + " (" + Math.Min(100, (int)(progress * 100)) + "%)  " + texts(row.gameObject, "description"));
            }
            return screen.ToString();
        }
    }
}
