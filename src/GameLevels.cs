/// <summary>
/// The game's scenes; each member's name is its scene name.
/// </summary>
public enum GameLevels
{
    SplashScreen,
    MainLevel,
}
