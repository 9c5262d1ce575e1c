namespace LorsaTor.WordSearch {
    /// <summary>
    /// The grid sizes (9, 12 and 14 cells across). The value is the units digit of a game ID and is
    /// kept in the "Level" preference.
    /// </summary>
    public enum GridSize {
        Small = 1,
        Medium = 2,
        Large = 3
    }
}
