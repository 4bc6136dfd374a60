using System.Collections;

/// <summary>
/// Remote in-app purchase settings, started beside ChildProtectionSettings by WK_AppSetup. The game
/// reads no remote purchase setting, so there is nothing to fetch.
/// </summary>
public static class IAPRemoteSettings
{
    public static IEnumerator Init()
    {
        yield break;
    }
}
