/*
 * Fills a grid with one LevelNum tile per exported LevelInfo and gives every tile the same book
 * scene. Each tile's state comes from the saved completed levels and the entry's Locked flag. The
 * back key or the platform's go-back request returns to the main menu.
 */
using Godot;
using System;

public class LevelSelector : Control
{
    [Export()]
    public Godot.Collections.Array<LevelInfo> Levels = null;

    private PackedScene _levelNumScene = null;
    private GridContainer _container = null;

    private GlobalConfigs _gcfg = null;

    public override void _Ready()
    {
        if (Levels == null)
        {
            Levels = new Godot.Collections.Array<LevelInfo>();
        }
        _gcfg = GetNode<GlobalConfigs>("/root/GCFG");
        _levelNumScene = GD.Load<PackedScene>("res://Scenes/LevelNum.tscn");
        _container = GetNode<GridContainer>("ScrollContainer/GridContainer");
        var bookScene = GD.Load<PackedScene>("res://Scenes/MagicBook1.tscn");
        var completeLevels = _gcfg.GetCompleteLevels();
        var levelIndex = 0;
        // State precedence: a title number found in the completed list wins, an unlocked entry
        // gets Processing, and anything else keeps the default Locked. For example, title "3" with
        // 3 completed is Completed even if Locked is true.
        foreach (var item in Levels)
        {
            var levelNum = _levelNumScene.Instance<LevelNum>();
            levelNum.LevelNumTitle = item.LevelTitle;
            var title = item.LevelTitle.ToInt();
            if (completeLevels.Contains(title))
            {
                levelNum.LevelState = LevelNum.LEVEL_STATE_COMPLETED;
            }
            else if (!item.Locked)
            {
                levelNum.LevelState = LevelNum.LEVEL_STATE_PROCESSING;
            }
            // LevelIndex is the entry's position in Levels, not its title, and the book uses it as
            // a page index.
            levelNum.LevelIndex = levelIndex;
            levelIndex++;
            levelNum.BookScene = bookScene;
            // All fields are set before AddChild, because LevelNum reads them in its _Ready.
            _container.AddChild(levelNum);
        }
    }

    public override void _UnhandledKeyInput(InputEventKey eventKey)
    {
        if (eventKey.IsActionPressed("ui_cancel"))
        {
            GetTree().ChangeScene("res://MainMenu.tscn");
        }
    }

    public override void _Notification(int what)
    {
        if (what == MainLoop.NotificationWmGoBackRequest)
        {
            GetTree().ChangeScene("res://MainMenu.tscn");
        }
    }
}
