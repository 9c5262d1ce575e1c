/*
 * Builds the object trees that the game and leaderboard scripts read, each as a root object
 * holding its script. Objects the scripts need in a set shape are made first. Then fill creates an
 * object for every public field still null and picks extra components by the field's name. Prefab
 * templates go under a deactivated holder, which keeps them out of Host's Start and Update passes.
 * The game scene also wires each settings switch's Toggle to its Click handler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MaterialUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LorsaTor.WordSearch.Example {
    /// <summary>
    /// Builds the objects of the game scene and of the "Leaderboard" scene that the scripts' public
    /// fields and lookups need, as the Unity scenes hold them. Prefabs sit under an inactive holder,
    /// so they are not part of the live scene.
    /// </summary>
    public static class Scenes {
        public static GameObject Make(string name, GameObject parent, params Type[] components) {
            GameObject gameObject = new GameObject(name);
            // A null parent makes the new object a root.
            gameObject.transform.SetParent(parent?.transform);
            foreach (Type type in components) gameObject.AddComponent(type);
            return gameObject;
        }

        private static void children(GameObject parent, Type type, params string[] names) {
            foreach (string name in names) Make(name, parent, type);
        }

        private static void size(GameObject gameObject, float width, float height) {
            ((RectTransform)gameObject.transform).sizeDelta = new Vector2(width, height);
        }

        /// <summary>
        /// Sets each public field of the script still empty: a blank sprite, or an object of the
        /// field's name under parent with the field's component and those listed for its name.
        /// </summary>
        private static void fill(MonoBehaviour script, GameObject parent, Func<string, Type[]> components) {
            // Only public instance fields are filled. Any field already set, including those
            // assigned before the call, is left as it is.
            foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                if (field.GetValue(script) != null) continue;
                if (field.FieldType == typeof(Sprite)) {
                    field.SetValue(script, new Sprite { name = field.Name });
                    continue;
                }
                List<Type> types = new List<Type>(components(field.Name));
                // The field's own type is added unless it is GameObject or the name rule already
                // lists it, so no component is added twice.
                if (field.FieldType != typeof(GameObject) && !types.Contains(field.FieldType)) types.Add(field.FieldType);
                GameObject gameObject = Make(field.Name, parent, types.ToArray());
                // A GameObject field gets the object itself, and a component field gets that
                // component of it.
                field.SetValue(script, field.FieldType == typeof(GameObject) ? gameObject : gameObject.GetComponent(field.FieldType));
            }
        }

        public static gameScript BuildGame() {
            GameObject root = new GameObject("GameScene");
            gameScript game = root.AddComponent<gameScript>();
            GameObject prefabs = Make("Prefabs", root);
            // The holder is deactivated, so everything under it is inactive in the hierarchy.
            prefabs.SetActive(false);
            game.zeichen = Make("zeichen", prefabs, typeof(Text), typeof(puzzlecharScript)).GetComponent<Text>();
            game.zeichen.color = Color.black;
            game.gridImage = Make("gridImage", prefabs, typeof(Image)).GetComponent<Image>();
            game.imgLine = Make("imgLine", prefabs, typeof(Image));

            GameObject canvas = Make("Canvas", root, typeof(Canvas));
            game.gameCanvas = Make("gameCanvas", canvas);
            GameObject grid = Make("gridCanvas", game.gameCanvas, typeof(Canvas));
            // The grid canvas is a square as wide as the screen.
            size(grid, Screen.width, Screen.width);
            game.gridCanvas = grid.GetComponent<Canvas>();
            game.gridMatrix = Make("gridMatrix", grid);
            game.charMatrix = Make("charMatrix", grid);
            Make("lines", grid);
            game.settingsCanvas = Make("settingsCanvas", canvas);
            // The name rules give switches a Toggle and Text, sounds an AudioSource, and text
            // fields the text kind Host.Screen reads.
            fill(game, canvas, name => {
                if (name.EndsWith("Switch")) return new[] { typeof(Toggle), typeof(MaterialSwitch), typeof(Text) };
                if (name.EndsWith("Sound")) return new[] { typeof(AudioSource) };
                if (name == "alertPanel") return new[] { typeof(Image), typeof(alertPanel) };
                if (name == "foundText" || name == "title") return new[] { typeof(Text) };
                if (name == "wordList" || name.StartsWith("dialogT")) return new[] { typeof(TextMeshProUGUI) };
                return new Type[0];
            });
            // Alpha zero keeps the panel clear. Host.Screen shows HURRY once the alpha rises.
            game.alertPanel.GetComponent<Image>().color = new Color(1, 0, 0, 0);
            // Each settings switch's Toggle calls its handler, as the scene binds it.
            foreach (FieldInfo field in typeof(gameScript).GetFields()) {
                if (!field.Name.EndsWith("Switch")) continue;
                // The handler's name is the field's name plus Click. It is called without
                // arguments, so it does not receive the new value.
                MethodInfo handler = typeof(gameScript).GetMethod(field.Name + "Click");
                ((GameObject)field.GetValue(game)).GetComponent<Toggle>().onValueChanged.AddListener(value => handler.Invoke(game, null));
            }
            return game;
        }

        public static LeaderBoardScript BuildLeaderboard() {
            GameObject root = new GameObject("LeaderboardScene");
            LeaderBoardScript board = root.AddComponent<LeaderBoardScript>();
            GameObject prefabs = Make("Prefabs", root);
            prefabs.SetActive(false);
            board.ListItemPrefab = Make("ListItem", prefabs);
            // The child names match those that Host.texts looks up for each leaderboard page.
            children(board.ListItemPrefab, typeof(Text), "heading", "games1", "best1", "total1", "games2", "best2", "total2");
            board.RankItemPrefab = Make("RankItem", prefabs);
            children(board.RankItemPrefab, typeof(Text), "heading", "myScore");
            children(board.RankItemPrefab, typeof(Image), "Image1", "Image2", "Image3");
            children(board.RankItemPrefab, typeof(TextMeshProUGUI), "name1", "score1", "name2", "score2", "name3", "score3");
            board.AchievementItemPrefab = Make("AchievementItem", prefabs, typeof(LinearProgressIndicator));
            children(board.AchievementItemPrefab, typeof(Text), "title", "description", "progressText");
            children(board.AchievementItemPrefab, typeof(Image), "Image1", "Image2", "Image3");
            // Each template is a row as wide as the screen and 200 units high.
            foreach (GameObject item in new[] { board.ListItemPrefab, board.RankItemPrefab, board.AchievementItemPrefab }) size(item, Screen.width, 200);

            // The fields are filled under a fresh Canvas beneath the root. Buttons get a
            // MaterialRipple, which Host reads to find the selected size.
            fill(board, Make("Canvas", root, typeof(Canvas)), name => {
                if (name.EndsWith("Button")) return new[] { typeof(MaterialRipple) };
                if (name.EndsWith("ContentPanel")) return new[] { typeof(VerticalLayoutGroup) };
                if (name == "achievementHeading") return new[] { typeof(Text) };
                if (name == "clickSound") return new[] { typeof(AudioSource) };
                return new Type[0];
            });
            return board;
        }
    }
}
