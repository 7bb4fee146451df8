// Starts the game on the engine stand-in and reads typed commands that stand in for the patient
// manager, the balance board and the keyboard, one a line, until the input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Virtualis.Device.Platform;
using Virtualis.PatientManager;

public static class Program
{
    private static GameObject _scene;

    public static void Main()
    {
        _scene = SessionScene.Build();
        string line;
        // HasQuit is checked before reading, so once the game quits no further line is consumed.
        while (!FrameLoop.HasQuit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Runs one command on the scene that SessionScene.Build made.
    /// </summary>
    public static void Run(string line, GameObject scene = null)
    {
        // A blank or all-space line gives no words, so FirstOrDefault is null and the line is
        // ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1] : null;
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            // "set speed 6" stores the string "6" under "speed", overwriting any earlier value. A
            // set with other than two arguments falls through to Unknown command.
            case "set" when words.Length == 3:
                GPv3.ManagerValues[argument] = words[2];
                break;
            case "init":
                Communication.OnInitialization.Invoke();
                break;
            case "update":
                Communication.OnParametersUpdate.Invoke();
                break;
            case "play":
                Communication.OnPlay.Invoke();
                break;
            case "pause":
                Communication.OnPause.Invoke();
                break;
            case "stop":
                Communication.OnStop.Invoke();
                break;
            case "quit":
                Communication.OnQuit.Invoke();
                break;
            // Parsing uses the invariant culture, so "0.5" works in any locale. Only x is fed, and
            // y is always 0.
            case "cop" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float x):
                StaticVR.SetCoP(new Vector2(x, 0f));
                break;
            // Every key name is checked before any is parsed, so one bad name holds nothing and
            // prints Unknown command.
            case "keys" when words.Skip(1).All(key => Enum.TryParse(key, out KeyCode _)):
                Input.Hold(words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray());
                break;
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                FrameLoop.Run(seconds);
                break;
            case "dump":
                // The name runs to the end of the line, so "dump Main Camera" looks for "Main
                // Camera".
                Dump((scene ?? _scene).transform, argument == null ? null : line.Substring(line.IndexOf(argument)), 0);
                break;
            default:
                Console.WriteLine($"Unknown command: {line}");
                break;
        }
    }

    /// <summary>
    /// Prints the tree under the first object so named (all of it without a name).
    /// </summary>
    private static bool Dump(Transform node, string name, int depth)
    {
        if (name == null || node.name == name)
        {
            string text = node.GetComponent<Text>()?.text ?? node.GetComponent<TextMeshPro>()?.text;
            Console.WriteLine($"{new string(' ', 2 * depth)}{node.name} {(node.gameObject.activeSelf ? "on" : "off")} {node.position}{(text == null ? "" : $" \"{text}\"")}");
            foreach (Transform child in node)
            {
                // Inside the matched subtree the name is dropped, so every descendant prints,
                // indented two spaces a level.
                Dump(child, null, depth + 1);
            }
            return true;
        }
        foreach (Transform child in node)
        {
            // Stops at the first match in depth-first order. The search keeps depth unchanged, so
            // the match prints unindented.
            if (Dump(child, name, depth))
            {
                return true;
            }
        }
        return false;
    }
}
