// The scene MenuPrincipal, as its objects stand in the game's assets: built by the host.
using UnityEngine;

public static class MenuScene
{
    public static void Build()
    {
    }
}
