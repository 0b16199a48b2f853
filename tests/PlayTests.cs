/*
 * Drives the game through scripted player input ("click" on a node path, "key" on an action,
 * "back", "loop", and pointer "down"/"move" at x y), then checks the current scene, node state,
 * saved settings and printed sound lines. Each test begins with Start, which builds a fresh scene
 * tree, so a second Start in the same test restarts the game while keeping the same user folder;
 * that is how kept settings and progress are checked. Sounds are checked by reading the console
 * output that GameTest captures.
 */
using System.Linq;
using Godot;
using Xunit;

/// <summary>
/// One test for each thing a player does, played as the example plays it.
/// </summary>
public class PlayTests : GameTest
{
    /// <summary>
    /// Relative to the level grid scene, where each level cell is a child named LevelNum, LevelNum2
    /// and so on.
    /// </summary>
    private const string Cells = "ScrollContainer/GridContainer/";

    private const string Board = PagePath + "MagicBoard/";

    [Fact]
    public void MainMenuPlayOpensTheLevelGrid()
    {
        Start();
        Assert.Equal("start_button_rotate", At<AnimationPlayer>("AnimationPlayer").CurrentAnimation);
        Play("click StartButton");
        Assert.IsType<LevelSelector>(Tree.CurrentScene);
    }

    [Fact]
    public void CancelOrBackAsksBeforeQuitting()
    {
        Start();
        var dialog = At<BaseDialog>("BaseDialog");
        Play("key ui_cancel");
        Assert.True(dialog.Visible);
        Play("click BaseDialog/BGs/BtnCancel");
        Assert.False(dialog.Visible);
        Play("back");
        Assert.True(dialog.Visible);
        // ui_cancel while the dialog is open closes it instead of quitting, so Play reports false.
        Assert.False(Play("key ui_cancel"));
        Assert.False(dialog.Visible);
        // Play returns only the last command's result, so true here comes from the OK click.
        Assert.True(Play("back", "click BaseDialog/BGs/BtnOK"));
    }

    [Fact]
    public void TestLoopOpensTheGridOrTheBook()
    {
        Start();
        // Each Start replaces the tree, so "loop 0" and "loop 1" are each tried from a fresh main
        // menu.
        Play("loop 0");
        Assert.IsType<LevelSelector>(Tree.CurrentScene);
        Start();
        Play("loop 1");
        Assert.IsType<MagicBook>(Tree.CurrentScene);
    }

    [Fact]
    public void LevelGridShowsProgressAndOpensThePage()
    {
        Start();
        // Level 2 is marked done before the grid is built, so the cells are drawn from the saved
        // record.
        Config.CompleteLevel(2);
        Play("click StartButton");
        Assert.Equal(2, At<GridContainer>("ScrollContainer/GridContainer").GetChildCount());
        // Level 1 is neither locked nor complete, while the completed level 2 is unlocked.
        Assert.False(At<TextureRect>(Cells + "LevelNum/Lock").Visible);
        Assert.False(At<TextureRect>(Cells + "LevelNum/Complete").Visible);
        Assert.False(At<TextureRect>(Cells + "LevelNum2/Lock").Visible);
        Assert.True(At<TextureRect>(Cells + "LevelNum2/Complete").Visible);
        Play("click " + Cells + "LevelNum2/BG");
        Assert.Equal(2, At<MagicBookPage>("Page2/MagicBookPage").PageNum);
        // Back leaves the book for the grid, and ui_cancel on the grid leads to the main menu.
        Play("back", "key ui_cancel");
        Assert.IsType<MainMenu>(Tree.CurrentScene);
        // Back on the grid also returns to the main menu.
        Play("click StartButton", "back");
        Assert.IsType<MainMenu>(Tree.CurrentScene);
    }

    [Fact]
    public void BookSelectorBrowsesAndOpensTheShownBookOnce()
    {
        Start(Scenes.BookLevelSelectorPath);
        var cover = At<TextureButton>("InfoArea/BookLeveInfo/Cover");
        // Left leaves the first cover shown.
        Play("click LeftButton");
        Assert.Equal("res://Assets/Choice/cover1.png", cover.TextureNormal.ResourcePath);
        // Two right clicks from cover1 end on cover2, so browsing stops there and does not wrap.
        Play("click RightButton", "click RightButton");
        Assert.Equal("res://Assets/Choice/cover2.png", cover.TextureNormal.ResourcePath);
        var selected = new Counter();
        // A direct Click and a scripted click follow, yet the selection signal must fire only
        // once.
        At<BookLeveInfo>("InfoArea/BookLeveInfo").Connect("OnBookSelected", selected, "Count");
        cover.Click();
        Play("click InfoArea/BookLeveInfo/Cover");
        Assert.Equal(1, selected.Calls);
        // The book that opens is the one shown when selected.
        Assert.Equal("Book 2", At<Label>("HUD/BookTitle").Text);
        Start(Scenes.BookLevelSelectorPath);
        Play("back");
        Assert.IsType<MainMenu>(Tree.CurrentScene);
    }

    [Fact]
    public void BookTurnsPagesThenReturnsToTheGrid()
    {
        Start(Scenes.MagicBook1Path);
        Assert.Equal("Book 1", At<Label>("HUD/BookTitle").Text);
        // The triangle finishes page 1 and enables its next button.
        Play(Triangle);
        Play("click " + PagePath + "NextLevelButton");
        Assert.Null(Tree.CurrentScene.GetNodeOrNull("Page1"));
        Play(Square);
        // Next on the last page leaves the book for the level grid.
        Play("click Page2/MagicBookPage/NextLevelButton");
        Assert.IsType<LevelSelector>(Tree.CurrentScene);
        Start(Scenes.MagicBook1Path);
        Play("back");
        Assert.IsType<LevelSelector>(Tree.CurrentScene);
    }

    [Fact]
    public void SoundSettingIsKept()
    {
        Start(Scenes.MagicBook1Path);
        // A fresh user folder starts with sound on, shown as a pressed button.
        Assert.True(At<TextureButton>("HUD/AudioConfigButton").Pressed);
        Play("click HUD/AudioConfigButton");
        Assert.False(Config.AudioEnabled);
        // The restarted game reads sound off from the saved settings.
        Start(Scenes.MagicBook1Path);
        Assert.False(At<TextureButton>("HUD/AudioConfigButton").Pressed);
        Play("click HUD/AudioConfigButton");
        // Turning sound back on is also kept across a restart to the main menu.
        Start();
        Assert.True(Config.AudioEnabled);
    }

    [Fact]
    public void DrawingShowsTheMappedLinesUntilTheBoardIsDone()
    {
        Start(Scenes.MagicBook1Path);
        bool shown(int line) => At<Line2D>(Board + "MagicLines/Line" + line).Visible;
        var indicator = At<Line2D>(Board + "MagicDrawPad/draw_indicator");
        // The last point ends off the pad, so the indicator runs from (300, 100) to the pointer at
        // (150, 300), stored as the offset (-150, 200).
        Play("down 100 100", "move 300 100", "move 150 300");
        Assert.True(shown(1));
        Assert.Equal(new Vector2(-150, 200), indicator.Points[1]);
        // A press on another point restarts from it, and the pairs count again.
        Play("down 200 260");
        Assert.False(shown(1));
        Play("down 100 100", "move 300 100", "move 200 260");
        Assert.True(shown(1) && shown(2) && !shown(3));
        Assert.True(At<TextureButton>(PagePath + "NextLevelButton").Disabled);
        // P3 to P1 is the line mapped as "P1->P3".
        Play("move 100 100");
        Assert.True(shown(3));
        // Closing the triangle finishes the board, which hides the indicator and enables next.
        Assert.False(indicator.Visible);
        Assert.False(At<TextureButton>(PagePath + "NextLevelButton").Disabled);
        // A press after the board is done leaves its lines shown.
        Play("down 300 100");
        Assert.True(shown(1));
    }

    [Fact]
    public void FinishedPageIsKept()
    {
        Start(Scenes.MagicBook1Path);
        Play(Triangle);
        // Restarting shows that finishing page 1 was saved.
        Start();
        Play("click StartButton");
        Assert.True(At<TextureRect>(Cells + "LevelNum/Complete").Visible);
        Assert.True(At<TextureRect>(Cells + "LevelNum2/Lock").Visible);
        // A locked cell does not open its page.
        Play("click " + Cells + "LevelNum2/BG");
        Assert.IsType<LevelSelector>(Tree.CurrentScene);
        Play("click " + Cells + "LevelNum/BG");
        // The kept page opens already finished.
        Assert.False(At<TextureButton>(PagePath + "NextLevelButton").Disabled);
    }

    [Fact]
    public void HintsNeedConfirmingAndRunOutAfterTen()
    {
        Start(Scenes.MagicBook1Path);
        for (int i = 0; i < 10; i++)
        {
            // The hint needs the confirm dialog's OK before it is shown.
            Play("click " + PagePath + "AlertButton", "click " + PagePath + "ConfirmDialog/BGs/BtnOK");
            Assert.True(At<BaseDialog>(PagePath + "HintDialog").Visible);
            Assert.Equal("res://Assets/Hints/page1.png",
                At<TextureRect>(PagePath + "HintDialog/BGs/Message").Texture.ResourcePath);
            Play("click " + PagePath + "HintDialog/BGs/BtnOK");
        }
        // After ten hints a restarted book no longer opens the confirm dialog, so the count is
        // saved.
        Start(Scenes.MagicBook1Path);
        Play("click " + PagePath + "AlertButton");
        Assert.False(At<BaseDialog>(PagePath + "ConfirmDialog").Visible);
        Start();
        Config.CompleteLevel(2);
        Play("click StartButton", "click " + Cells + "LevelNum2/BG");
        // Page 2, reached from the grid afterwards, shows no alert button.
        Assert.False(At<TextureButton>("Page2/MagicBookPage/AlertButton").Visible);
    }

    [Fact]
    public void SoundsPlayOnlyWhenSoundIsOn()
    {
        Start(Scenes.MagicBook1Path);
        Play(Triangle);
        Play("click " + PagePath + "NextLevelButton");
        // The triangle's four pointer commands each print a connect sound, then win and next
        // follow in that order.
        string[] connect = Enumerable.Repeat("[sound] res://Assets/Sounds/connect.wav", 4).ToArray();
        Assert.Equal(connect.Append("[sound] res://Assets/Sounds/win.wav").Append("[sound] res://Assets/Sounds/next.wav"),
            sounds());
        Play("click HUD/AudioConfigButton");
        // Clearing the captured output leaves only what is printed after sound is turned off.
        Output.GetStringBuilder().Clear();
        Play(Square);
        Play("click Page2/MagicBookPage/NextLevelButton");
        Assert.Empty(sounds());
    }

    [Fact]
    public void PageAndBoardAnimationsPlay()
    {
        Start(Scenes.MagicBook1Path);
        // Both the page and its board start their "default" animation on load.
        Assert.Equal("default", At<AnimationPlayer>("Page1/AnimationPlayer").CurrentAnimation);
        Assert.Equal("default", At<AnimationPlayer>(Board + "BoardFrames/AnimationPlayer").CurrentAnimation);
    }

    private string[] sounds()
    {
        return Output.ToString().Split('\n').Where(line => line.StartsWith("[sound]")).ToArray();
    }
}
