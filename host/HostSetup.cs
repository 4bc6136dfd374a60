// Registers what the Unity project would hold: the scenes (with their builders), the prefabs the code loads and the
// project's layer names. Program and tests call RegisterAll, then Host.LoadScene("LevelSelection").
using UnityEngine;

public static class HostSetup
{
    public static void RegisterAll()
    {
        Host.SetLayerName(8, "RaycastPerspective");
        Host.SetLayerName(9, "RaycastOrthographic");
        Host.SetLayerName(10, "RopeAnchorTarget");

        Host.RegisterScene(MenuScene.Name, MenuScene.Build);
        MenuScene.RegisterAssets();
        // Chapter scenes (one per ChapterLoadManager entry, e.g. "Forms_1") are registered here.
        ChapterScenes.RegisterAll();

        Prefabs.RegisterAll();
        // Blank placeholder fonts for TextLabelLocalization.
        foreach (string font in new[] { "KGEmpireofDirt", "MarkerFelt-Thin" })
        {
            Host.RegisterAsset("Fonts/" + font, () => new Font(font));
        }
    }
}
