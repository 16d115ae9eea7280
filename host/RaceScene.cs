// A race scene (type + distance, e.g. "Track400"), as its objects stand in the game's assets: built by the host.
using UnityEngine;

public static class RaceScene
{
    public static void Build(string sceneName)
    {
    }
}
