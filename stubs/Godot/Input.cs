// Stand-in for the Godot engine: Vector2, the input events that the host pushes into the tree, and
// the Godot.Collections types, as plain data.
using System;
using System.Collections.Generic;

namespace Godot
{
    public struct Vector2
    {
        public float x;

        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 Zero => new Vector2(0, 0);

        public static Vector2 operator -(Vector2 left, Vector2 right)
        {
            return new Vector2(left.x - right.x, left.y - right.y);
        }

        public float Length()
        {
            return MathF.Sqrt(x * x + y * y);
        }

        public override string ToString()
        {
            return $"({x}, {y})";
        }
    }

    public enum ButtonList
    {
        Left = 1
    }

    public enum KeyList
    {
        Escape = 16777217
    }

    public class InputEvent : Resource
    {
        /// <summary>
        /// This stub reports every non-key event as no action. Godot instead checks any event type,
        /// mouse buttons included, against the project's input map.
        /// </summary>
        public virtual bool IsActionPressed(string action, bool allowEcho = false)
        {
            return false;
        }
    }

    public class InputEventKey : InputEvent
    {
        /// <summary>
        /// The project's input map: the actions that the scripts ask for, by key.
        /// </summary>
        private static readonly Dictionary<string, KeyList> _actions = new Dictionary<string, KeyList>
        {
            { "ui_cancel", KeyList.Escape }
        };

        public uint Scancode { get; set; }

        public bool Pressed { get; set; }

        public bool Echo { get; set; }

        public override bool IsActionPressed(string action, bool allowEcho = false)
        {
            return Pressed && (allowEcho || !Echo) &&
                _actions.TryGetValue(action, out var key) && (uint)key == Scancode;
        }
    }

    public class InputEventMouse : InputEvent
    {
        public Vector2 Position { get; set; }
    }

    public class InputEventMouseButton : InputEventMouse
    {
        public int ButtonIndex { get; set; }

        public bool Pressed { get; set; }
    }

    public class InputEventMouseMotion : InputEventMouse
    {
    }

    public class InputEventScreenTouch : InputEvent
    {
        public Vector2 Position { get; set; }
    }

    public class InputEventScreenDrag : InputEvent
    {
        public Vector2 Position { get; set; }
    }
}

namespace Godot.Collections
{
    public class Array<T> : List<T>
    {
    }

    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
    }
}
