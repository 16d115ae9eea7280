// The scenes that the engine would load from the game's assets: the host builds their objects. MenuPrincipal is
// built by MenuScene, a race ("Track400", "Steeple1000", ... : type + distance) by RaceScene.
using System;
using ANT_Managed_Library;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>A fresh start: hooks the devices to the loop and loads MenuPrincipal.</summary>
    public static void Start()
    {
        Engine.SceneBuilder = Build;
        Engine.FrameHooks.Add(t => AntSimulation.Advance(t));
        SceneManager.LoadScene("MenuPrincipal");
        Engine.Step();
    }

    static void Build(string name)
    {
        if (name == "MenuPrincipal") Engine.BuildScene(MenuScene.Build);
        else Engine.BuildScene(() => RaceScene.Build(name));
        Fill.All();
    }
}
