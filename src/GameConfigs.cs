public static class GameConfigs
{
    /// <summary>0: the game of StreetsOfRageCheat, 1: the game of StreetsOfRage2Cheat.</summary>
    public static int indexGame = 1;
    public const int GameClientVersion = 1;
    /// <summary>The local multiplayer server's port.</summary>
    public static uint Port = 7000;
    public const uint HIGH_SCORE_ADDRESS = 0xFFFF00;

    public static string GameCode => "GAME" + indexGame;
}
