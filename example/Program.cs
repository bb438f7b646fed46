using System;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start. It does the engine's part and no more: starts the backend stand-in on a free
/// loopback port, points the settings at it, registers the scene builders, loads the first scene
/// and runs frames, the engine printing the game's log, until the landing screen is up.
/// </summary>
static class Program
{
    private const int FrameLimit = 20000;

    static int Main()
    {
        using (Server.GameServer server = new Server.GameServer(0).Start())
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            Environment.SetEnvironmentVariable("GAME_CDN_URL", server.CdnUrl);
            // The stand-in keeps its accounts for the run only, so the saved account starts
            // afresh too.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-example-" + Guid.NewGuid().ToString("N")));

            Scenes.Register();
            Application.LoadLevel("0. gameloader");
            for (int frame = 1; frame <= FrameLimit; frame++)
            {
                EngineLoop.Frame();
                if (Application.loadedLevelName == "LandingScreen" && !TransitionManager.Instance.IsTransitioning)
                {
                    Console.WriteLine("The landing screen is up after " + frame + " frames.");
                    return 0;
                }
                // The web calls answer on other threads; this gives them time between frames.
                Thread.Sleep(1);
            }
        }
        Console.WriteLine("The landing screen did not come up in " + FrameLimit + " frames.");
        return 1;
    }
}
