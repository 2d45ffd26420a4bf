// The start: registers the game's scenes and project installers, then runs the engine stand-in's player
// on the first scene, reading commands from standard input.
using System;
using MelvoRio.CantWaitToLearn.App;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        SceneCatalogue.Register();
        var player = new EnginePlayer(Console.Out);
        player.Start(args.Length > 0 ? args[0] : SceneCatalogue.FirstScene);
        player.Run(Console.In);
        return 0;
    }
}
