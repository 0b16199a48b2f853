/*
 * Checks rules under play directly: how GlobalConfigs saves and reads progress and settings, how a
 * dialog without an id behaves, and how the book selector treats an id that no longer matches.
 * Private state is reached by reflection where no public member shows it.
 */
using System.IO;
using System.Reflection;
using Godot;
using Xunit;

/// <summary>
/// The rules that play rests on, where a fault would hide.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void ProgressIsSavedOnceAndOnlyForPageNumbers()
    {
        Start();
        string record = Path.Combine(UserDir, "record.cfg");
        Config.CompleteLevel(1);
        // Repeating CompleteLevel(1) must leave the saved bytes unchanged.
        byte[] saved = File.ReadAllBytes(record);
        Config.CompleteLevel(1);
        Assert.Equal(saved, File.ReadAllBytes(record));
        Config.CompleteLevel(-1);
        Assert.False(Config.IsCompleteLevel(-1));
        // Keys set straight into the private record, bypassing CompleteLevel, test how
        // GetCompleteLevels reads names that are not "C" followed by a number.
        var recordFile = (ConfigFile)typeof(GlobalConfigs)
            .GetField("_recordFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Config);
        recordFile.SetValue("LevelState", "Cx", "True");
        recordFile.SetValue("LevelState", "X2", "True");
        Assert.Equal(new[] { 1, -1 }, Config.GetCompleteLevels());
    }

    [Fact]
    public void FilesTheKeyDoesNotOpenKeepTheDefaults()
    {
        // Both files hold non-default values but are saved under another key, so the game must
        // fall back to sound on and level 1 not complete.
        var other = new ConfigFile();
        other.SetValue("global", "audioEnabled", "False");
        other.SetValue("LevelState", "C1", "True");
        other.SaveEncrypted("user://game.cfg", new byte[32]);
        other.SaveEncrypted("user://record.cfg", new byte[32]);
        Start();
        Assert.True(Config.AudioEnabled);
        Assert.False(Config.IsCompleteLevel(1));
    }

    [Fact]
    public void DialogWithoutIdOnlyHides()
    {
        Start();
        // With a null id, OK hides the dialog without raising OkClick.
        var dialog = Scenes.Dialog("Plain", null);
        Tree.CurrentScene.AddChild(dialog);
        var ok = new Counter();
        dialog.Connect("OkClick", ok, "Count");
        dialog.PopupCentered();
        Play("click Plain/BGs/BtnOK");
        Assert.Equal(0, ok.Calls);
        Assert.False(dialog.Visible);
    }

    [Fact]
    public void StaleBookIdOpensNothing()
    {
        Start(Scenes.BookLevelSelectorPath);
        Play("click RightButton");
        ((BookLevelSelector)Tree.CurrentScene).OnBookSelected("1");
        // One idle frame runs any deferred scene change before the check.
        Tree.Idle();
        Assert.IsType<BookLevelSelector>(Tree.CurrentScene);
    }
}
