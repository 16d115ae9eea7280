// The start: does the engine's part for a player. Loads MenuPrincipal, runs the player loop on the simulated
// clock at the wall clock's pace and reads commands from standard input, one a line (see Commands.cs and the README).
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Commands.Paced = true;
        Scenes.Start();
        Console.WriteLine("Ready. Type 'help' for the commands.");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit" || Application.QuitRequested) break;
            string answer = Commands.Run(line);
            if (!string.IsNullOrEmpty(answer)) Console.WriteLine(answer);
            if (Application.QuitRequested) break;
        }
        return 0;
    }
}
