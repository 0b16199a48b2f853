// Stand-in for the Godot engine: the node tree, the scene tree with its deferred scene changes,
// input and notifications, and a text renderer that prints the current scene.
using System;
using System.Collections.Generic;
using System.Text;

namespace Godot
{
    public class NodePath
    {
        private readonly string _path;

        public NodePath(string path)
        {
            _path = path;
        }

        public static implicit operator NodePath(string path)
        {
            return new NodePath(path);
        }

        public override string ToString()
        {
            return _path;
        }
    }

    public class Node : Object
    {
        private readonly List<Node> _children = new List<Node>();

        private Node _parent;

        private SceneTree _tree;

        private bool _ready;

        internal bool ProcessesUnhandledInput { get; private set; } = true;

        public string Name { get; set; } = "";

        public virtual void _Ready()
        {
        }

        public virtual void _UnhandledInput(InputEvent inputEvent)
        {
        }

        public virtual void _UnhandledKeyInput(InputEventKey inputEvent)
        {
        }

        /// <summary>
        /// A child with a sibling's name gets a number after it; a child entering the tree gets
        /// _Ready once, its own children first.
        /// </summary>
        public void AddChild(Node node)
        {
            if (node.Name.Empty())
            {
                node.Name = node.GetType().Name;
            }
            string name = node.Name;
            for (int i = 2; _children.Exists(child => child.Name == node.Name); i++)
            {
                node.Name = name + i;
            }
            node._parent = this;
            _children.Add(node);
            if (_tree != null)
            {
                node.EnterTree(_tree);
            }
        }

        public Node GetParent()
        {
            return _parent;
        }

        public Node GetChild(int idx)
        {
            return _children[idx];
        }

        public int GetChildCount()
        {
            return _children.Count;
        }

        /// <summary>
        /// Relative paths ("BGs/BtnOK") start at this node, absolute ones ("/root/GCFG") at the root.
        /// </summary>
        public Node GetNodeOrNull(NodePath path)
        {
            string[] names = path.ToString().Split('/');
            Node node = this;
            int first = 0;
            if (names[0].Empty())
            {
                node = names.Length > 1 && names[1] == _tree?.Root.Name ? _tree.Root : null;
                first = 2;
            }
            for (int i = first; i < names.Length && node != null; i++)
            {
                node = node._children.Find(child => child.Name == names[i]);
            }
            return node;
        }

        public Node GetNode(NodePath path)
        {
            Node node = GetNodeOrNull(path);
            if (node == null)
            {
                Console.Error.WriteLine($"Node not found: {path} (from {Name})");
            }
            return node;
        }

        public T GetNode<T>(NodePath path) where T : class
        {
            return (T)(object)GetNode(path);
        }

        public T GetNodeOrNull<T>(NodePath path) where T : class
        {
            return GetNodeOrNull(path) as T;
        }

        public SceneTree GetTree()
        {
            return _tree;
        }

        /// <summary>
        /// The node leaves at the end of the current event.
        /// </summary>
        public void QueueFree()
        {
            _tree.FreeLater(this);
        }

        public void SetProcessUnhandledInput(bool enable)
        {
            ProcessesUnhandledInput = enable;
        }

        public void PropagateNotification(int what)
        {
            _Notification(what);
            foreach (var child in _children.ToArray())
            {
                child.PropagateNotification(what);
            }
        }

        internal void EnterTree(SceneTree tree)
        {
            _tree = tree;
            foreach (var child in _children.ToArray())
            {
                child.EnterTree(tree);
            }
            if (!_ready)
            {
                _ready = true;
                _Ready();
            }
        }

        /// <summary>
        /// Leaves the parent; the node and its children are freed and signals stop reaching them.
        /// </summary>
        internal void Free()
        {
            _parent?._children.Remove(this);
            _parent = null;
            markFreed();
        }

        /// <summary>
        /// This node and all below it, in tree order.
        /// </summary>
        internal void Collect(List<Node> nodes)
        {
            nodes.Add(this);
            foreach (var child in _children)
            {
                child.Collect(nodes);
            }
        }

        /// <summary>
        /// What a player sees of this node, after its name.
        /// </summary>
        internal virtual string Shows()
        {
            return "";
        }

        internal void Render(StringBuilder text, int depth)
        {
            text.Append(' ', depth * 2).Append(Name);
            if (this is CanvasItem item && !item.Visible)
            {
                text.AppendLine(" (hidden)");
                return;
            }
            text.AppendLine(Shows());
            foreach (var child in _children)
            {
                child.Render(text, depth + 1);
            }
        }

        private void markFreed()
        {
            IsFreed = true;
            _tree = null;
            foreach (var child in _children)
            {
                child.markFreed();
            }
        }
    }

    public class Viewport : Node
    {
    }

    public class MainLoop : Object
    {
        /// <summary>
        /// The phone's back button.
        /// </summary>
        public const int NotificationWmGoBackRequest = 1007;
    }

    /// <summary>
    /// Holds the root, the current scene and the input state; what the scripts defer runs in Idle.
    /// </summary>
    public class SceneTree : MainLoop
    {
        private readonly List<Node> _toFree = new List<Node>();

        private PackedScene _nextScene;

        private bool _inputHandled;

        private bool _quit;

        public SceneTree()
        {
            Root = new Viewport { Name = "root" };
            Root.EnterTree(this);
        }

        public Viewport Root { get; }

        public Node CurrentScene { get; private set; }

        /// <summary>
        /// Where the last mouse event was.
        /// </summary>
        internal Vector2 MousePosition { get; private set; }

        /// <summary>
        /// Changes to the scene at a res:// path at the end of the current event.
        /// </summary>
        public Error ChangeScene(string path)
        {
            var scene = GD.Load<PackedScene>(path);
            return scene == null ? Error.FileNotFound : ChangeSceneTo(scene);
        }

        public Error ChangeSceneTo(PackedScene scene)
        {
            _nextScene = scene;
            return Error.Ok;
        }

        public void Quit()
        {
            _quit = true;
        }

        public bool IsInputHandled()
        {
            return _inputHandled;
        }

        public void SetInputAsHandled()
        {
            _inputHandled = true;
        }

        /// <summary>
        /// Gives the event to _UnhandledInput of each node that processes it, then for a key to
        /// _UnhandledKeyInput, last node in tree order first, until one marks it handled.
        /// </summary>
        public void PushInput(InputEvent inputEvent)
        {
            if (inputEvent is InputEventMouse mouse)
            {
                MousePosition = mouse.Position;
            }
            _inputHandled = false;
            var nodes = new List<Node>();
            Root.Collect(nodes);
            for (int i = nodes.Count - 1; i >= 0 && !_inputHandled; i--)
            {
                if (!nodes[i].IsFreed && nodes[i].ProcessesUnhandledInput)
                {
                    nodes[i]._UnhandledInput(inputEvent);
                }
            }
            if (inputEvent is InputEventKey key)
            {
                for (int i = nodes.Count - 1; i >= 0 && !_inputHandled; i--)
                {
                    if (!nodes[i].IsFreed)
                    {
                        nodes[i]._UnhandledKeyInput(key);
                    }
                }
            }
        }

        /// <summary>
        /// Runs what was deferred: frees queued nodes, then swaps in the next scene. Returns true
        /// once the game has called Quit, as the engine's main loop does.
        /// </summary>
        public bool Idle()
        {
            while (_toFree.Count > 0 || _nextScene != null)
            {
                var nodes = _toFree.ToArray();
                _toFree.Clear();
                foreach (var node in nodes)
                {
                    node.Free();
                }
                if (_nextScene != null)
                {
                    var scene = _nextScene;
                    _nextScene = null;
                    CurrentScene?.Free();
                    CurrentScene = scene.Instance();
                    Root.AddChild(CurrentScene);
                }
            }
            return _quit;
        }

        /// <summary>
        /// Prints the current scene as a player would see it: each node indented by depth, with its
        /// name and what it shows.
        /// </summary>
        public void PrintScreen()
        {
            var text = new StringBuilder();
            CurrentScene?.Render(text, 0);
            Console.Write(text);
        }

        internal void FreeLater(Node node)
        {
            _toFree.Add(node);
        }
    }
}
