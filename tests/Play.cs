using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LorsaTor.WordSearch;
using LorsaTor.WordSearch.Example;
using Xunit;

// The game and the stand-ins keep static state, as Unity's scripts do: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>Plays through the host as a player would; reads what gameScript keeps to itself.</summary>
    public static class Play {
        public const string Server = "http://localhost:5199/";

        public static Host NewHost(string dataPath = null) {
            AWSUtils.serverAddress = Server;
            gameScript.showLeaderboardOnly = false;
            return new Host(dataPath ?? Directory.CreateTempSubdirectory("wordsearch").FullName);
        }

        public static T Field<T>(object target, string name) {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static List<word> Placed(Host host) {
            return Field<List<word>>(host.Game, "entries").Where(entry => entry.Used).ToList();
        }

        /// <summary>The letters from the word's recorded start to its end.</summary>
        public static string Read(Host host, word entry) {
            string[,] grid = host.Grid(out _);
            int steps = System.Math.Max(System.Math.Abs(entry.EndPositionX - entry.StartPositionX), System.Math.Abs(entry.EndPositionY - entry.StartPositionY));
            string letters = "";
            for (int i = 0; i <= steps; i++) {
                letters += grid[entry.StartPositionY + System.Math.Sign(entry.EndPositionY - entry.StartPositionY) * i,
                                entry.StartPositionX + System.Math.Sign(entry.EndPositionX - entry.StartPositionX) * i];
            }
            return letters;
        }

        public static void Find(Host host, word entry) {
            host.Drag(entry.StartPositionY, entry.StartPositionX, entry.EndPositionY, entry.EndPositionX);
        }

        /// <summary>Frames of just over a second each, so each is one tick of the game's timer.</summary>
        public static void Seconds(Host host, int seconds) {
            for (int i = 0; i < seconds; i++) host.Frame(1.01f);
        }

        public static string Text(UnityEngine.GameObject gameObject) {
            return gameObject.GetComponent<TMPro.TextMeshProUGUI>().text;
        }
    }
}
