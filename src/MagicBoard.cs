/*
 * Coordinates one drawing puzzle by linking its three children. The draw pad reports gestures, the
 * line set decides which connections are valid, and this class feeds the results back to the pad.
 * Each ordered pair of points is checked once until the drawing restarts. When every line is
 * shown, the pad is stopped and OnLevelFinished is emitted.
 */
using Godot;

public class MagicBoard : Node2D
{
    /// <summary>
    /// 画板边缘区域
    /// </summary>
    private BoardFrames _boardFrames;

    /// <summary>
    /// 绘制辅助线
    /// </summary>
    private MagicLines _magicLines;

    /// <summary>
    /// 管理绘制交互 
    /// </summary>
    private MagicDrawPad _magicDrawPad;

    /// <summary>
    /// Ordered pairs already checked, stored as the start name followed by the end name, so A to B
    /// and B to A are separate entries.
    /// </summary>
    private Godot.Collections.Array<string> _alreadyCheckPairs;

    /// <summary>
    /// 所有连线绘制完成
    /// </summary>
    [Signal]
    private delegate void OnLevelFinished();

    public override void _Ready()
    {
        _alreadyCheckPairs = new Godot.Collections.Array<string>();
        //查询3个主要的组件
        for (int i = 0, count = GetChildCount(); i < count; i++)
        {
            Godot.Node child = GetChild(i);
            if (child is BoardFrames)
            {
                if (_boardFrames == null)
                {
                    _boardFrames = child as BoardFrames;
                }
            }
            else if (child is MagicLines)
            {
                if (_magicLines == null)
                {
                    _magicLines = child as MagicLines;
                }
            }
            else if (child is MagicDrawPad)
            {
                if (_magicDrawPad == null)
                {
                    _magicDrawPad = child as MagicDrawPad;
                }
            }
        }

        if (_magicDrawPad != null)
        {
            _magicDrawPad.Connect("CheckLineConnect", this, "CheckLineConnect");
            _magicDrawPad.Connect("RestartDraw", this, "RestartDraw");
        }
    }

    /// <summary>
    /// 重新开始进行点和线的绘制
    /// </summary>
    /// <param name="pointName"></param>
    public void RestartDraw(string pointName)
    {
        // Clearing the pairs lets every connection be tried again once all lines are hidden; the
        // pad then starts over from the tapped point.
        _alreadyCheckPairs.Clear();
        if (_magicLines != null)
        {
            _magicLines.RestartDraw();
        }

        if (_magicDrawPad != null)
        {
            _magicDrawPad.UpdateStartPoint(pointName);
        }
    }

    public void CheckLineConnect(string startPointName, string endPointName)
    {
        if (_magicLines != null)
        {
            //每一对起点终点只需要检查一次即可，如果已经检查过，则不需要再检查
            string pointPair = startPointName + endPointName;
            // A pair is recorded whether or not it produced a line, so dragging back and forth
            // over a rejected pair does not query again.
            if (!_alreadyCheckPairs.Contains(pointPair))
            {
                if (_magicLines.ProcessConnectLine(startPointName, endPointName))
                {
                    if (_magicDrawPad != null)
                    {
                        //更新起始拖拽点
                        _magicDrawPad.UpdateStartPoint(endPointName);
                    }
                }

                _alreadyCheckPairs.Add(pointPair);

                // The finish check runs after every new pair, including pairs that showed no line.
                if (_magicLines.IsFinishAllLines())
                {
                    if (_magicDrawPad != null)
                    {
                        _magicDrawPad.FinishDraw();
                    }

                    EmitSignal("OnLevelFinished");
                }
            }
        }
    }
}
