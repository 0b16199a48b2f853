/*
 * Main menu. The start button loads the level selector. Both the cancel action and a go-back
 * request open an exit dialog, whose OK quits the game. When a TestLoop engine singleton is
 * registered, its on_test_loop signal can jump straight to a scene by number.
 */
using Godot;

public class MainMenu : Control
{
    /// <summary>
    /// 退出提示窗口
    /// </summary>
    BaseDialog _popDialog;

    public override void _Ready()
    {
        _popDialog = GetNode<BaseDialog>("BaseDialog");
        _popDialog.DialogId = "exit";
        _popDialog.Connect("OkClick", this, "OnExitOk");

        TextureButton startBtn = GetNode<TextureButton>("StartButton");
        startBtn.Connect("pressed", this, "OnPlayClick");

        GetNode<AnimationPlayer>("AnimationPlayer").Play("start_button_rotate");

        //测试闭环功能
        if (Engine.HasSingleton("TestLoop"))
        {
            var tl = Engine.GetSingleton("TestLoop");
            if (tl != null)
            {
                tl.Connect("on_test_loop", this, "OnTestLoopInvoke");
            }
        }
    }

    public void OnPlayClick()
    {
        GetTree().ChangeScene("res://Scenes/LevelSelector.tscn");
    }

    public override void _UnhandledKeyInput(InputEventKey ev)
    {
        // Passing false ignores echo events from a held key, so holding cancel does not reopen the
        // dialog repeatedly.
        if (ev.IsActionPressed("ui_cancel", false))
        {
            _popDialog.PopupCentered();
        }
    }

    public override void _Notification(int what)
    {
        if (what == MainLoop.NotificationWmGoBackRequest)
        {
            _popDialog.PopupCentered();
        }
    }

    public void OnExitOk(string dialogId)
    {
        GetTree().Quit();
    }

    public void OnTestLoopInvoke(int sec)
    {
        // 0 opens the level selector and 1 opens the MagicBook1 scene; any other value does
        // nothing.
        switch (sec)
        {
            case 0:
                OnPlayClick();
                break;
            case 1:
                GetTree().ChangeScene("res://Scenes/MagicBook1.tscn");
                break;
        }
    }
}
