// Stand-in for the Godot engine: the 2D, GUI, animation and audio nodes that the scripts use, as
// plain data that the text renderer prints. A click on a control is what a player's tap does.
using System;
using System.Collections.Generic;

namespace Godot
{
    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;

        public void Hide()
        {
            Visible = false;
        }

        public bool IsVisibleInTree()
        {
            for (Node node = this; node != null; node = node.GetParent())
            {
                if (node is CanvasItem item && !item.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The ResourcePath of a texture, for the renderer.
        /// </summary>
        internal static string ShowsTexture(Texture texture)
        {
            return texture == null ? "" : $" [{texture.ResourcePath}]";
        }
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }

        /// <summary>
        /// The mouse position less the Position of this node and of each Node2D above it.
        /// </summary>
        public Vector2 GetLocalMousePosition()
        {
            Vector2 position = GetTree().MousePosition;
            for (Node node = this; node != null; node = node.GetParent())
            {
                if (node is Node2D node2D)
                {
                    position -= node2D.Position;
                }
            }
            return position;
        }
    }

    public class Sprite : Node2D
    {
        public Texture Texture { get; set; }

        internal override string Shows()
        {
            return ShowsTexture(Texture);
        }
    }

    public class Line2D : Node2D
    {
        private readonly List<Vector2> _points = new List<Vector2>();

        public Vector2[] Points => _points.ToArray();

        public void AddPoint(Vector2 position)
        {
            _points.Add(position);
        }

        public void ClearPoints()
        {
            _points.Clear();
        }

        internal override string Shows()
        {
            return _points.Count == 0 ? "" : " " + string.Join(" ", _points);
        }
    }

    public class Area2D : Node2D
    {
    }

    public class CollisionShape2D : Node2D
    {
        public Shape2D Shape { get; set; }
    }

    public class Control : CanvasItem
    {
        /// <summary>
        /// A player's click on a visible control: "gui_input" with a left mouse press.
        /// </summary>
        public virtual void Click()
        {
            if (IsVisibleInTree())
            {
                EmitSignal("gui_input", new InputEventMouseButton { ButtonIndex = (int)ButtonList.Left, Pressed = true });
            }
        }
    }

    public class GridContainer : Control
    {
    }

    public class Label : Control
    {
        public string Text { get; set; } = "";

        internal override string Shows()
        {
            return $" \"{Text}\"";
        }
    }

    public class TextureRect : Control
    {
        public Texture Texture { get; set; }

        internal override string Shows()
        {
            return ShowsTexture(Texture);
        }
    }

    public class BaseButton : Control
    {
        public bool Disabled { get; set; }

        public bool Pressed { get; set; }

        public bool ToggleMode { get; set; }

        /// <summary>
        /// A press on a button that is not disabled flips Pressed in toggle mode, then emits
        /// "pressed".
        /// </summary>
        public override void Click()
        {
            if (IsVisibleInTree() && !Disabled)
            {
                if (ToggleMode)
                {
                    Pressed = !Pressed;
                }
                EmitSignal("pressed");
            }
        }

        internal override string Shows()
        {
            return (Disabled ? " disabled" : "") + (Pressed ? " pressed" : "");
        }
    }

    public class TextureButton : BaseButton
    {
        public Texture TextureNormal { get; set; }

        public Texture TextureDisabled { get; set; }

        internal override string Shows()
        {
            return ShowsTexture(TextureNormal) + base.Shows();
        }
    }

    /// <summary>
    /// Hidden until it pops up.
    /// </summary>
    public class Popup : Control
    {
        public Popup()
        {
            Visible = false;
        }

        public void PopupCentered()
        {
            EmitSignal("about_to_show");
            Visible = true;
        }
    }

    public class PopupDialog : Popup
    {
    }

    /// <summary>
    /// Keeps the animation that plays.
    /// </summary>
    public class AnimationPlayer : Node
    {
        public string CurrentAnimation { get; private set; } = "";

        public void Play(string name)
        {
            CurrentAnimation = name;
        }

        internal override string Shows()
        {
            return CurrentAnimation.Empty() ? "" : " playing " + CurrentAnimation;
        }
    }

    /// <summary>
    /// Prints a line naming what it plays.
    /// </summary>
    public class AudioStreamPlayer : Node
    {
        public AudioStream Stream { get; set; }

        public bool Playing { get; private set; }

        public void Play(float fromPosition = 0)
        {
            Playing = true;
            Console.WriteLine($"[sound] {Stream?.ResourcePath}");
        }

        public void Stop()
        {
            Playing = false;
        }
    }

    public class AudioStreamPlayer2D : Node2D
    {
    }
}
