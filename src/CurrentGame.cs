/// <summary>
/// Holds the current level's data in one static field reachable from anywhere.
/// </summary>
public class CurrentGame 
{
    public static LevelMap currentLevelData;
}
