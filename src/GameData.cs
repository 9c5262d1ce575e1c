using System;
using System.Collections.Generic;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// The saved game. timeElapsed holds the seconds taken, or the seconds left in a countdown.
    /// </summary>
    [Serializable]
    public class GameData {
        public GridSize size;
        public GameType type;
        public float timeElapsed;
        public string[,] matrix;
        public List<word> entries;

        public bool isValid() {
            return matrix != null && entries != null && entries.Exists(entry => entry.Used);
        }
    }
}
