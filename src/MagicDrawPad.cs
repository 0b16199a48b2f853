/*
 * Handles the drawing gesture over the MagicPoint children. The first tapped point becomes the
 * start, a Line2D indicator follows the pointer from it, and moving over another point emits
 * CheckLineConnect for the parent to judge. Tapping a different point mid-drawing resets every
 * point and emits RestartDraw. The parent answers by calling UpdateStartPoint, which moves the
 * start, plays that point's sound and marks it connected. FinishDraw stops all input once the
 * puzzle is solved.
 */
using Godot;

public class MagicDrawPad : Node2D
{
    /// <summary>
    /// 绘制连接完成后的音效
    /// </summary>
    [Export(PropertyHint.ResourceType, "AudioStream")]
    public AudioStream EffectWinAudio;

    /// <summary>
    /// 用于指示绘制路径的直线
    /// </summary>
    private Line2D _drawIndicator;

    /// <summary>
    /// 当前的绘制点起点名称
    /// </summary>
    private string _currentStartName;

    /// <summary>
    /// 检测拖拽两点间是否应该有线
    /// </summary>
    [Signal]
    private delegate void CheckLineConnect(string startPointName, string endPointName);

    /// <summary>
    /// 绘制交互时绘制中断，需要回退到起始点
    /// </summary>
    [Signal]
    private delegate void RestartDraw(string startPointName);

    /// <summary>
    /// Points collected from direct children in _Ready; these are the ones reset and frozen later.
    /// </summary>
    private Godot.Collections.Array<MagicPoint> _magicPoints =
        new Godot.Collections.Array<MagicPoint>();

    private GlobalConfigs _gcfg;
    private AudioUtil _audioUtil;

    public override void _Ready()
    {
        _gcfg = GetNode<GlobalConfigs>("/root/GCFG");
        _audioUtil = GetNode<AudioUtil>("/root/au_util");
        _drawIndicator = GetNode<Line2D>("draw_indicator");
        //初始化话成员，监听绘制点的点击事件
        int count = GetChildCount();
        for (int i = 0; i < count; i++)
        {
            Node child = GetChild(i);
            var point = child as MagicPoint;
            if (point != null)
            {
                point.Connect("OnPointClick", this, "OnPointClick");
                point.Connect("OnPointMotion", this, "OnPointMotion");
                _magicPoints.Add(point);
            }
        }
    }

    public override void _UnhandledInput(InputEvent inputEvent)
    {
        // While no start point is set, pointer movement is not tracked.
        if (_currentStartName != null)
        {
            // Events already marked handled by another node are skipped.
            if (inputEvent is InputEventMouseMotion motion)
            {
                if (!GetTree().IsInputHandled())
                {
                    GetTree().SetInputAsHandled();
                    //拖拽指示线
                    var toPosition = GetLocalMousePosition() - _drawIndicator.Position;
                    _drawIndicator.ClearPoints();
                    _drawIndicator.AddPoint(Vector2.Zero);
                    _drawIndicator.AddPoint(toPosition);
                }
            }
            else if (inputEvent is InputEventScreenDrag screenDrag)
            {
                if (!GetTree().IsInputHandled())
                {
                    GetTree().SetInputAsHandled();
                    //拖拽指示线
                    var toPosition = screenDrag.Position - _drawIndicator.Position;
                    _drawIndicator.ClearPoints();
                    _drawIndicator.AddPoint(Vector2.Zero);
                    _drawIndicator.AddPoint(toPosition);
                }
            }
        }
    }

    /// <summary>
    /// 点被点击响应
    /// </summary>
    /// <param name="pointName"></param>
    public void OnPointClick(string pointName)
    {
        // The first tap, or a tap on the current start, keeps or begins the drawing there; a tap
        // on any other point restarts from it.
        if (_currentStartName == null || pointName == _currentStartName)
        {
            UpdateStartPoint(pointName);
        }
        else
        {
            ResetStartPoint(pointName);
        }
    }

    private void ResetStartPoint(string pointName)
    {
        // Until the parent answers RestartDraw, no drag is tracked, and UpdateStartPoint then
        // treats the tapped point as a fresh start.
        _currentStartName = null;
        foreach (var item in _magicPoints)
        {
            item.ResetState();
        }

        EmitSignal("RestartDraw", pointName);
    }

    public void OnPointMotion(string pointName)
    {
        if (_currentStartName != null)
        {
            // Moving over the start itself is ignored; reaching any other point asks the parent to
            // check that pair.
            if (pointName != _currentStartName)
            {
                EmitSignal("CheckLineConnect", _currentStartName, pointName);
            }
        }
    }

    /// <summary>
    /// 更新拖拽的起始位置点
    /// </summary>
    /// <param name="nextStartPoint"></param>
    public void UpdateStartPoint(string nextStartPoint)
    {
        // A null name or the current start does nothing, so the sound and the connection count are
        // not repeated.
        if (nextStartPoint != null && nextStartPoint != _currentStartName)
        {
            _currentStartName = nextStartPoint;
            //更新指示线
            var startPoint = GetNode<MagicPoint>(nextStartPoint);

            if (_gcfg.AudioEnabled)
            {
                AudioStream effect = startPoint.ConnectEffectAudio;
                if (effect != null)
                {
                    _audioUtil.PlayStreamAudio(effect);
                }
            }

            startPoint.IncConnectedTimes();
            _drawIndicator.ClearPoints();
            // The indicator is emptied and moved to the new start, and it shows nothing until the
            // next pointer motion.
            _drawIndicator.Position = startPoint.Position;
        }
    }

    public void FinishDraw()
    {
        //结束绘制就不再接受输入
        SetProcessUnhandledInput(false);
        //结束绘制时隐藏起点指示线
        _drawIndicator.Visible = false;
        // Points also get unhandled input turned off, so taps after the finish emit no further
        // signals.
        foreach (var item in _magicPoints)
        {
            item.SetProcessUnhandledInput(false);
        }

        if (_gcfg.AudioEnabled)
        {
            if (EffectWinAudio != null)
            {
                _audioUtil.PlayStreamAudio(EffectWinAudio);
            }
        }
    }
}
