/*
 * Draws one level tile and opens the book scene when an unlocked tile is clicked or touched. The
 * exported fields are read once in _Ready to set the title and the lock and completed overlays, so
 * they must be set before the node enters the tree. A click saves LevelIndex to the global config
 * before swapping scenes, so the next scene can read which level was chosen.
 */
using Godot;

public class LevelNum : Control
{
    /// <summary>
    /// These values follow the order of the Enum export hint below, which stores the chosen item's
    /// index.
    /// </summary>
    public const int LEVEL_STATE_LOCKED = 0;
    public const int LEVEL_STATE_COMPLETED = 1;
    public const int LEVEL_STATE_PROCESSING = 2;

    [Export(PropertyHint.Enum, "Locked,Completed,Processing")]
    public int LevelState = LEVEL_STATE_LOCKED;

    [Export()]
    public string LevelNumTitle = "1";

    [Export()]
    public int LevelIndex = 0;

    [Export(PropertyHint.ResourceType, "PackedScene")]
    public PackedScene BookScene = null;

    private GlobalConfigs _gcfg = null;

    public override void _Ready()
    {
        _gcfg = GetNode<GlobalConfigs>("/root/GCFG");
        var levelTitle = GetNode<Label>("LevelTitle");
        levelTitle.Text = LevelNumTitle;
        // Only Locked keeps the padlock; Completed and Processing both hide it.
        if (LevelState != LEVEL_STATE_LOCKED)
        {
            var lockTextureRect = GetNode<TextureRect>("Lock");
            lockTextureRect.Visible = false;
        }
        var bgTextureRect = GetNode<TextureRect>("BG");
        bgTextureRect.Connect("gui_input", this, "OnClick");
        var completedTextureRect = GetNode<TextureRect>("Complete");
        // The completed badge shows for Completed only, not for Processing.
        completedTextureRect.Visible = (LevelState == LEVEL_STATE_COMPLETED);
    }

    public void OnClick(InputEvent inputEvent)
    {
        // Mouse needs a left press; a touch event of any kind, press or release, opens the book. A
        // locked level opens nothing.
        if (inputEvent is InputEventMouseButton e)
        {
            if (e.ButtonIndex == (int)ButtonList.Left && e.Pressed == true)
            {
                if (BookScene != null && LevelState != LEVEL_STATE_LOCKED)
                {
                    // Written before the scene change so that the book scene can pick it up in its
                    // _Ready.
                    _gcfg.SelectLevelIndex = LevelIndex;
                    GetTree().ChangeSceneTo(BookScene);
                }
            }
        }
        else if (inputEvent is InputEventScreenTouch touchEvent)
        {
            if (BookScene != null && LevelState != LEVEL_STATE_LOCKED)
            {
                _gcfg.SelectLevelIndex = LevelIndex;
                GetTree().ChangeSceneTo(BookScene);
            }
        }
    }
}
