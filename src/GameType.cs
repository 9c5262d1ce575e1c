namespace LorsaTor.WordSearch {
    /// <summary>
    /// The game modes. The value is the tens digit of a game ID and is kept in the "Mode" preference.
    /// </summary>
    public enum GameType {
        Standard = 1,
        CountDown = 2,
        Numbers = 3,
        RandomLetters = 4,
        OneWord = 5
    }
}
