/// <summary>
/// The kind of game a LevelMap plays. The default, infinite, is the endless game.
/// </summary>
public enum GameType
{
    infinite,
}
