using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Virtualis.Device.Platform;
using Virtualis.PatientManager;
using Xunit;

// The engine stand-in and the game's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene afresh and drives it with the example's commands.
/// </summary>
public static class Game
{
    public static GameObject Scene;

    public static readonly string[] Parameters =
    {
        "set speed 6", "set cart true", "set cart_height 100", "set obstacles true", "set obstacle_spacing 10",
        "set shelf_filling 100", "set tiles_scale 1", "set simplified_environment false", "set SESSION_DURATION 0", "set SCREEN_MODE false",
    };

    /// <summary>
    /// A new scene, as the example starts it; returns what it printed.
    /// </summary>
    public static string Start()
    {
        ((IList)typeof(Chunk).GetField("_chunks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Obstacle.ClearObstacles();
        foreach (UnityEvent linkEvent in new[] { Communication.OnInitialization, Communication.OnParametersUpdate, Communication.OnPlay, Communication.OnPause, Communication.OnStop, Communication.OnQuit })
        {
            linkEvent.RemoveAllListeners();
        }
        GPv3.ManagerValues.Clear();
        GPv3.Parameters.Clear();
        GPv3.Results.Clear();
        StaticVR.SetCoP(new Vector2(0f, 0f));
        UnityEngine.Random.InitState(7);
        return Capture(() => Scene = SessionScene.Build());
    }

    /// <summary>
    /// Runs the example's commands on the scene; returns what was printed.
    /// </summary>
    public static string Run(params string[] commands)
    {
        return Capture(() =>
        {
            foreach (string command in commands)
            {
                Program.Run(command, Scene);
            }
        });
    }

    /// <summary>
    /// A new scene with every parameter set, initialised and playing.
    /// </summary>
    public static string Play(params string[] commands)
    {
        Start();
        Run(Parameters);
        Run(commands);
        return Run("init", "play");
    }

    public static GameObject Find(string name, GameObject under = null)
    {
        foreach (Transform child in (under ?? Scene).transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = Find(name, child.gameObject);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Calls a private method as the engine or the inspector would.
    /// </summary>
    public static object Call(object target, string method, params object[] arguments)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, arguments);
    }

    private static string Capture(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
