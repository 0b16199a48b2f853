using Godot;

/// <summary>
/// A touch target that reports presses and drags within ClickRadius of its sprite by node name.
/// </summary>
public class MagicPoint : Node2D
{
    /// <summary>
    /// 正常状态的纹理
    /// </summary>
    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture NormalTexture;

    /// <summary>
    /// 被点击，高亮状态的纹理
    /// </summary>
    [Export(PropertyHint.ResourceType, "Texture")]
    public Texture ConnectedTexture;

    /// <summary>
    /// 被连接上的音效
    /// </summary>
    [Export(PropertyHint.ResourceType, "AudioStream")]
    public AudioStream ConnectEffectAudio;

    /// <summary>
    /// 点击热区半径
    /// </summary>
    [Export]
    public float ClickRadius = 32;

    /// <summary>
    /// 点被点击释放的信号
    /// </summary>
    [Signal]
    private delegate void OnPointClick(string pointName);

    /// <summary>
    /// 拖拽点事件
    /// </summary>
    [Signal]
    private delegate void OnPointMotion(string pointName);

    private Sprite _pointSprite;

    /// <summary>
    /// 当前点被连接的次数
    /// </summary>
    private int _connectedTimes = 0;

    public override void _Ready()
    {
        _pointSprite = GetNode<Sprite>("PointSprite");
        if (NormalTexture != null)
        {
            _pointSprite.Texture = NormalTexture;
        }

        // The detector area takes the same radius as the distance check below, so both hit areas
        // match.
        CircleShape2D clickCircle = new CircleShape2D();
        clickCircle.Radius = ClickRadius;
        CollisionShape2D shape = GetNode<CollisionShape2D>("EventDetector/CollisionShape2D");
        shape.Shape = clickCircle;

        GetNode<Area2D>("EventDetector");
    }

    public override void _UnhandledInput(InputEvent inputEvent)
    {
        processSelfInput(inputEvent);
    }

    /// <summary>
    /// 接收Area event
    /// </summary>
    /// <param name="viewport"></param>
    /// <param name="inputEvent"></param>
    /// <param name="shape_idx"></param>
    public void OnAreaEvent(Godot.Node viewport, InputEvent inputEvent, int shape_idx)
    {
        processSelfInput(inputEvent);
    }

    private void processSelfInput(InputEvent inputEvent)
    {
        if (inputEvent is InputEventMouseButton mouseBtnEvent)
        {
            // Only left-button presses start a click; releases and other buttons are ignored.
            if (mouseBtnEvent.ButtonIndex == (int)ButtonList.Left)
            {
                if (mouseBtnEvent.Pressed)
                {
                    // Distance is measured from the sprite, not from the node's origin.
                    var distance = GetLocalMousePosition() - _pointSprite.Position;
                    if (distance.Length() <= ClickRadius)
                    {
                        //Touch press input is being used, sending to first input only.
                        GetTree().SetInputAsHandled();

                        EmitSignal("OnPointClick", Name);
                    }
                }
            }
        }
        else if (inputEvent is InputEventMouseMotion mouseMotionEvent)
        {
            var distance = GetLocalMousePosition() - _pointSprite.Position;
            if (distance.Length() <= ClickRadius)
            {
                GetTree().SetInputAsHandled();
                //Touch motion input is being used, sending to first input only.
                EmitSignal("OnPointMotion", Name);
            }
        }
        else if (inputEvent is InputEventScreenTouch screenTouchEvent)
        {
            // Touch positions are compared directly with the local sprite position, so this
            // assumes the point has no offset.
            var distance = screenTouchEvent.Position - _pointSprite.Position;
            if (distance.Length() <= ClickRadius)
            {
                //Touch press input is being used, sending to first input only.
                GetTree().SetInputAsHandled();

                EmitSignal("OnPointClick", Name);
            }
        }
        else if (inputEvent is InputEventScreenDrag screenDragEvent)
        {
            var distance = screenDragEvent.Position - _pointSprite.Position;
            if (distance.Length() <= ClickRadius)
            {
                //Touch motion input is being used, sending to first input only.
                GetTree().SetInputAsHandled();

                EmitSignal("OnPointMotion", Name);
            }
        }
    }

    public void ResetState()
    {
        // Puts the point back to its unconnected look and count.
        _connectedTimes = 0;
        if (NormalTexture != null)
        {
            _pointSprite.Texture = NormalTexture;
        }
    }

    /// <summary>
    /// 正在进入被链接
    /// </summary>
    public void IncConnectedTimes()
    {
        // The count is kept but only the texture change is used here.
        _connectedTimes++;
        if (ConnectedTexture != null)
        {
            _pointSprite.Texture = ConnectedTexture;
        }
    }
}
