using System;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// One word of the puzzle: where it was placed (column X, row Y) and whether it is found.
    /// </summary>
    [Serializable]
    public class word {
        public string Name { get; set; }
        public int Length { get { return Name.Length; } }
        public int StartPositionX { get; set; }
        public int StartPositionY { get; set; }
        public int EndPositionX { get; set; }
        public int EndPositionY { get; set; }
        public bool Found { get; set; }
        /// <summary>True once the word is placed in the grid.</summary>
        public bool Used { get; set; }

        public word(string name) {
            Name = name;
        }
    }
}
