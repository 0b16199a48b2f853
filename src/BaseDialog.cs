/*
 * Shows a popup with a swappable message texture and two texture buttons, and reports which dialog
 * was answered. The OK button, the Cancel button and the ui_cancel key each go through a click
 * handler that emits a signal carrying DialogId and then hides the dialog. _Ready must run before
 * the popup shows, because it caches the message TextureRect that OnAboutToShow writes to.
 */
using Godot;

public class BaseDialog : PopupDialog
{
    [Signal]
    private delegate void CancelClick(string dialogid);

    [Signal]
    private delegate void OkClick(string dialogid);

    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture MessageTexture = null;

    private TextureRect _messageTextureRect = null;
    private TextureButton _btnCancel = null;
    private TextureButton _btnOk = null;

    public string DialogId { get; set; } = null;

    public override void _Ready()
    {
        _messageTextureRect = GetNode<TextureRect>("BGs/Message");
        // A null export keeps whatever texture the scene already has on the Message node.
        if (MessageTexture != null)
        {
            _messageTextureRect.Texture = MessageTexture;
        }
        _btnCancel = GetNode<TextureButton>("BGs/BtnCancel");
        _btnCancel.Connect("pressed", this, "OnCancelClick");
        _btnOk = GetNode<TextureButton>("BGs/BtnOK");
        _btnOk.Connect("pressed", this, "OnOkClick");
        Connect("about_to_show", this, "OnAboutToShow");
    }

    /// <summary>
    /// Shows the MessageTexture given since _Ready, such as a page's hint, before the dialog pops up.
    /// </summary>
    public void OnAboutToShow()
    {
        if (MessageTexture != null)
        {
            _messageTextureRect.Texture = MessageTexture;
        }
    }

    public override void _UnhandledKeyInput(InputEventKey ev)
    {
        // A hidden dialog ignores the key, and marking it handled keeps other nodes' unhandled
        // ui_cancel handlers from also acting on it.
        if (Visible &&
            ev.IsActionPressed("ui_cancel") &&
            !GetTree().IsInputHandled())
        {
            GetTree().SetInputAsHandled();
            OnCancelClick();
        }
    }

    public void OnCancelClick()
    {
        // With a null or empty id nothing is emitted, but the dialog still hides.
        if (DialogId != null && !DialogId.Empty())
        {
            EmitSignal("CancelClick", DialogId);
        }
        Hide();
    }

    public void OnOkClick()
    {
        if (DialogId != null && !DialogId.Empty())
        {
            EmitSignal("OkClick", DialogId);
        }
        Hide();
    }
}
