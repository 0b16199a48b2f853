using System;
using System.IO;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with a user:// folder of its own, and keeps what it prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string PagePath = "Page1/MagicBookPage/";

    protected static readonly string[] Triangle = { "down 100 100", "move 300 100", "move 200 260", "move 100 100" };

    protected static readonly string[] Square =
        { "down 100 100", "move 300 100", "move 300 300", "move 100 300", "move 100 100" };

    protected readonly string UserDir = Directory.CreateTempSubdirectory().FullName;

    protected readonly StringWriter Output = new StringWriter();

    private readonly TextWriter _console = Console.Out;

    protected SceneTree Tree;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable(ConfigFile.UserDirVariable, UserDir);
        Console.SetOut(Output);
    }

    protected GlobalConfigs Config => Tree.Root.GetNode<GlobalConfigs>("GCFG");

    protected void Start(string scenePath = Scenes.MainMenuPath)
    {
        Tree = Game.Start(scenePath);
    }

    /// <summary>
    /// Runs the example's commands; true once the game has quit.
    /// </summary>
    protected bool Play(params string[] commands)
    {
        bool quit = false;
        foreach (string command in commands)
        {
            quit = Game.Run(Tree, command);
        }
        return quit;
    }

    protected T At<T>(string path) where T : class
    {
        return Tree.CurrentScene.GetNode<T>(path);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Directory.Delete(UserDir, true);
    }

    /// <summary>
    /// Counts the signals connected to it.
    /// </summary>
    public class Counter : Godot.Object
    {
        public int Calls;

        public void Count(string id)
        {
            Calls++;
        }
    }
}
