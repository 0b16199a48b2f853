/*
 * Plays the optional AnimationPlayer child's "default" animation once ready.
 */
using Godot;

public class MagicPage : Node2D
{
    public override void _Ready()
    {
        var anim = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
        if (anim != null)
        {
            anim.Play("default");
        }
    }
}
