using System;
using System.Globalization;
using Godot;

/// <summary>
/// Does the engine host's part: starts the game as project.godot would, feeds it the player's typed
/// commands and prints the screen after each.
/// </summary>
public static class Game
{
    /// <summary>
    /// Registers the resources, scenes and the TestLoop singleton, adds the autoloads under /root
    /// and opens the scene.
    /// </summary>
    public static SceneTree Start(string scenePath = Scenes.MainMenuPath)
    {
        Scenes.Register();
        // Stands in for the Android test-loop plugin, whose "on_test_loop" signal the loop command
        // emits.
        Engine.RegisterSingleton("TestLoop", new Godot.Object());
        var tree = new SceneTree();
        tree.Root.AddChild(new GlobalConfigs { Name = "GCFG" });
        tree.Root.AddChild(new AudioUtil { Name = "au_util" });
        tree.ChangeScene(scenePath);
        tree.Idle();
        return tree;
    }

    /// <summary>
    /// Runs one command on the current scene, then what the tree deferred. Returns true once the
    /// game has quit.
    /// </summary>
    public static bool Run(SceneTree tree, string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Vector2 at = Vector2.Zero;
        bool hasPoint = words.Length == 3 &&
            float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out at.x) &&
            float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out at.y);
        switch (words.Length > 0 ? words[0] : "")
        {
            case "click" when words.Length == 2:
                var control = tree.CurrentScene.GetNodeOrNull<Control>(words[1]);
                if (control == null)
                {
                    Console.WriteLine("no control at " + words[1]);
                }
                control?.Click();
                break;
            case "down" when hasPoint:
                tree.PushInput(new InputEventMouseButton { ButtonIndex = (int)ButtonList.Left, Pressed = true, Position = at });
                break;
            case "move" when hasPoint:
                tree.PushInput(new InputEventMouseMotion { Position = at });
                break;
            case "touch" when hasPoint:
                tree.PushInput(new InputEventScreenTouch { Position = at });
                break;
            case "drag" when hasPoint:
                tree.PushInput(new InputEventScreenDrag { Position = at });
                break;
            case "key" when words.Length == 2 && words[1] == "ui_cancel":
                tree.PushInput(new InputEventKey { Scancode = (uint)KeyList.Escape, Pressed = true });
                break;
            case "back" when words.Length == 1:
                tree.Root.PropagateNotification(MainLoop.NotificationWmGoBackRequest);
                break;
            case "loop" when words.Length == 2 && int.TryParse(words[1], out int sec):
                Engine.GetSingleton("TestLoop").EmitSignal("on_test_loop", sec);
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
        return tree.Idle();
    }

    /// <summary>
    /// Opens the main menu, or the scene path given first, and plays until the game quits or input
    /// ends.
    /// </summary>
    public static int Main(string[] args)
    {
        string scenePath = args.Length > 0 ? args[0] : Scenes.MainMenuPath;
        var tree = Start(scenePath);
        if (tree.CurrentScene == null)
        {
            Console.WriteLine("no scene at " + scenePath);
            return 1;
        }
        tree.PrintScreen();
        string command;
        while ((command = Console.ReadLine()) != null)
        {
            if (Run(tree, command))
            {
                Console.WriteLine("quit");
                break;
            }
            Console.WriteLine();
            tree.PrintScreen();
        }
        return 0;
    }
}
