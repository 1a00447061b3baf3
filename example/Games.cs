using UnityEngine;

public static partial class Scene
{
    static void BuildGames(GameObject root)
    {
    }

    static void BuildHelpers(GameObject root, Camera camera)
    {
    }
}
