// The Fungus commands' blocks, Copier, the scene helpers, the screenshoter and the clothes tester.
using UnityEngine;

public static partial class Scene
{
    static void BuildHelpers(GameObject root, Camera camera)
    {
    }
}
