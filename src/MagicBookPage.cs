/*
 * Drives one page of the book. It hosts a MagicBoard, and when the board finishes it records the
 * level as complete and enables the next-level button. That button plays an optional sound and
 * emits LevelComplete. The hint button opens a confirmation dialog while hint uses remain;
 * confirming shows HintTexture in the hint dialog and counts one use. Settings and audio come from
 * the GCFG and au_util nodes under the root, which must exist before this page is ready.
 */
using Godot;

public class MagicBookPage : Node2D
{
    /// <summary>
    /// 当前关卡页码
    /// </summary>
    [Export]
    public int PageNum = 1;

    /// <summary>
    /// 进入下一关按钮的音频
    /// </summary>
    [Export(PropertyHint.ResourceType, "AudioStream")]
    public AudioStream NextClickAudio;

    /// <summary>
    /// 关卡通关
    /// </summary>
    [Signal]
    private delegate void LevelComplete();

    /// <summary>
    /// 游戏画板
    /// </summary>
    private MagicBoard _magicBoard;

    private Texture _nextNormalTexture;

    private Texture _nextDisabledTexture;

    /// <summary>
    /// Without a hint texture, the hint button is hidden.
    /// </summary>
    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture HintTexture;

    private TextureButton _nextLevelButton;

    private AudioUtil _audioUtil;

    private GlobalConfigs _gcfg;

    private BaseDialog _hintDialog;
    private BaseDialog _confirmDialog;

    public override void _Ready()
    {
        _gcfg = GetNode<GlobalConfigs>("/root/GCFG");
        _audioUtil = GetNode<AudioUtil>("/root/au_util");
        //从子场景中获取magic board
        int count = GetChildCount();
        // Takes the first MagicBoard child, and only that board's finish is listened to.
        for (int i = 0; i < count; i++)
        {
            Node child = GetChild(i);
            if (child is MagicBoard)
            {
                if (_magicBoard == null)
                {
                    _magicBoard = (MagicBoard)child;
                    _magicBoard.Connect("OnLevelFinished", this, "OnLevelFinished");
                }
            }
        }

        TextureButton hintButton = GetNode<TextureButton>("AlertButton");
        hintButton.Connect("pressed", this, "OnAlertClick");

        if (HintTexture == null)
        {
            hintButton.Visible = false;
        }

        _nextLevelButton = GetNode<TextureButton>("NextLevelButton");

        // The button starts enabled only if this level was completed before, so a replayed page
        // lets the player move on at once.
        if (_gcfg.IsCompleteLevel(PageNum))
        {
            _nextLevelButton.Disabled = false;
        }
        else
        {
            _nextLevelButton.Disabled = true;
        }

        _nextLevelButton.Connect("pressed", this, "OnNextClick");

        //显示页码
        Label pageNum = GetNode<Label>("PageNum");
        pageNum.Text = PageNum.ToString();

        _hintDialog = GetNodeOrNull<BaseDialog>("HintDialog");
        if (_hintDialog != null)
        {
            _hintDialog.DialogId = "Hint";
            _hintDialog.Connect("OkClick", this, "OnHintClick");
        }

        _confirmDialog = GetNodeOrNull<BaseDialog>("ConfirmDialog");
        if (_confirmDialog != null)
        {
            _confirmDialog.DialogId = "HintConfirm";
            _confirmDialog.Connect("OkClick", this, "OnHintConfirmClick");
        }
    }

    public void OnLevelFinished()
    {
        // Enables the button, then records completion; the stored record is written only the first
        // time.
        _nextLevelButton.Disabled = false;

        _gcfg.CompleteLevel(PageNum);
    }

    public void OnNextClick()
    {
        if (_gcfg.AudioEnabled)
        {
            if (NextClickAudio != null)
            {
                _audioUtil.PlayStreamAudio(NextClickAudio);
            }
        }

        EmitSignal("LevelComplete");
    }

    public void OnAlertClick()
    {
        // Once hints are used up, the click does nothing and no dialog appears.
        if (_gcfg.CanUseAlert())
        {
            if (_confirmDialog != null)
            {
                _confirmDialog.PopupCentered();
            }
        }
    }

    public void OnHintConfirmClick(string dialogId)
    {
        // A use is counted only when the hint dialog is actually shown, so a missing dialog or
        // texture costs nothing.
        if (_hintDialog != null && HintTexture != null)
        {
            _hintDialog.MessageTexture = HintTexture;
            _hintDialog.PopupCentered();
            _gcfg.UseAlert();
        }
    }

    public void OnHintClick(string dialogId)
    {
    }
}
