/*
 * Holds the puzzle's answer lines as hidden Line2D children and reveals one when the player
 * connects its two end points. GoodLineMap maps "start->end" point names to a child line's node
 * name, and a drag in either direction matches. The puzzle counts as finished once every Line2D
 * child is visible, and RestartDraw hides them all again.
 */
using Godot;

public class MagicLines : Node2D
{
    [Export]
    public Godot.Collections.Dictionary<string, string> GoodLineMap;

    /// <summary>
    /// All direct Line2D children, whether or not GoodLineMap names them; each must be visible
    /// before the level can end.
    /// </summary>
    private Godot.Collections.Array<Line2D> _lines;


    public override void _Ready()
    {
        _lines = new Godot.Collections.Array<Line2D>();

        if (GoodLineMap == null)
        {
            GoodLineMap = new Godot.Collections.Dictionary<string, string>();
        }

        int childCount = GetChildCount();
        for (int i = 0; i < childCount; i++)
        {
            Node child = GetChild(i);
            if (child is Line2D line)
            {
                // Every answer line starts hidden.
                line.Visible = false;

                _lines.Add(line);
            }
        }
    }

    /// <summary>
    /// 检测是否可以显示线
    /// </summary>
    /// <param name="startPointName"></param>
    /// <param name="endPointName"></param>
    /// <returns>是否展示连线</returns>
    public bool ProcessConnectLine(string startPointName, string endPointName)
    {
        var ret = false;
        //拖拽方向可能是起点->终点 也有可能是终点->起点
        var key1 = startPointName + "->" + endPointName;
        var key2 = endPointName + "->" + startPointName;

        string lineName = null;
        if (GoodLineMap.ContainsKey(key1))
        {
            lineName = GoodLineMap[key1];
        }
        else if (GoodLineMap.ContainsKey(key2))
        {
            lineName = GoodLineMap[key2];
        }

        if (lineName != null)
        {
            var line = GetNodeOrNull<Line2D>(lineName);
            // Returns true only when a hidden line is newly shown; a line that is already visible
            // gives false, so the start point does not move.
            if (!line.Visible)
            {
                line.Visible = true;
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// 检测是否绘制了所有的线
    /// </summary>
    public bool IsFinishAllLines()
    {
        // An empty line set counts as finished.
        var ret = true;
        foreach (var item in _lines)
        {
            if (item.Visible == false)
            {
                ret = false;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// 隐藏所有的线
    /// </summary>
    public void RestartDraw()
    {
        foreach (var item in _lines)
        {
            item.Visible = false;
        }
    }
}
