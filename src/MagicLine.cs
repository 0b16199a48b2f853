/*
 * Line2D subclass that adds no behaviour of its own.
 */
using Godot;

public class MagicLine : Line2D
{
    public override void _Ready()
    {
    }
}
