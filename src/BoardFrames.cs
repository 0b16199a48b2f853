/*
 * When ready, starts the child AnimationPlayer's "default" animation, and does nothing if that
 * child is absent.
 */
using Godot;

public class BoardFrames : Node
{
    public override void _Ready()
    {
        var animPlayer = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
        if (animPlayer != null)
        {
            animPlayer.Play("default");
        }
    }
}
