/// <summary>
/// How a WonderSingleton lives: only GameSingleton is kept across scene loads.
/// </summary>
public enum SingletonType
{
    SceneSingleton,
    GameSingleton
}
