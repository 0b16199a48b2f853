/*
 * Resource describing one level entry: a scene path, a display title that defaults to "1", and a
 * lock flag that starts true unless set otherwise.
 */
using Godot;

public class LevelInfo : Resource
{
    [Export]
    public string ScenePath { get; set; }

    [Export]
    public string LevelTitle { get; set; } = "1";

    [Export]
    public bool Locked { get; set; } = true;

    public LevelInfo()
    {
    }

    public LevelInfo(string title, bool locked, string scenePath)
    {
        LevelTitle = title;
        Locked = locked;
        ScenePath = scenePath;
    }
}
