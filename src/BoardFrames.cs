using Godot;

/// <summary>
/// Starts its child AnimationPlayer's "default" animation if such a child exists.
/// </summary>
public class BoardFrames : Node
{
    public override void _Ready()
    {
        NodePath path = new NodePath("AnimationPlayer");
        var animPlayer = GetNodeOrNull<AnimationPlayer>(path);
        if (animPlayer != null)
        {
            animPlayer.Play("default");
        }
    }
}
