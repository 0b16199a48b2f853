// Stand-in for the Godot engine: Godot.Object with signals by name, the script attributes, Error,
// Engine singletons and the string extensions that the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot
{
    /// <summary>
    /// Base of every engine object; signals reach connected targets by method name.
    /// </summary>
    public class Object
    {
        private readonly List<(string Signal, Object Target, string Method)> _connections =
            new List<(string Signal, Object Target, string Method)>();

        /// <summary>
        /// Set when the object is freed; signals no longer reach it.
        /// </summary>
        internal bool IsFreed { get; set; }

        public Error Connect(string signal, Object target, string method)
        {
            _connections.Add((signal, target, method));
            return Error.Ok;
        }

        /// <summary>
        /// Calls each connected target's public method of that name whose parameter count matches
        /// the arguments.
        /// </summary>
        public void EmitSignal(string signal, params object[] args)
        {
            foreach (var connection in _connections.ToArray())
            {
                if (connection.Signal == signal && !connection.Target.IsFreed)
                {
                    MethodInfo method = connection.Target.GetType().GetMethods()
                        .First(m => m.Name == connection.Method && m.GetParameters().Length == args.Length);
                    method.Invoke(connection.Target, BindingFlags.DoNotWrapExceptions, null, args, null);
                }
            }
        }

        public virtual void _Notification(int what)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Delegate)]
    public class SignalAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "")
        {
        }
    }

    public enum PropertyHint
    {
        None,
        Enum,
        ResourceType
    }

    public enum Error
    {
        Ok,
        FileNotFound,
        FileCorrupt,
        InvalidParameter
    }

    /// <summary>
    /// Singletons that the host program registers, as the engine does for its plugins.
    /// </summary>
    public static class Engine
    {
        private static readonly Dictionary<string, Object> _singletons = new Dictionary<string, Object>();

        public static void RegisterSingleton(string name, Object instance)
        {
            _singletons[name] = instance;
        }

        public static bool HasSingleton(string name)
        {
            return _singletons.ContainsKey(name);
        }

        public static Object GetSingleton(string name)
        {
            return _singletons.GetValueOrDefault(name);
        }
    }

    public static class StringExtensions
    {
        public static bool Empty(this string instance)
        {
            return string.IsNullOrEmpty(instance);
        }

        /// <summary>
        /// Parses like int.Parse: text that is not a number throws FormatException.
        /// </summary>
        public static int ToInt(this string instance)
        {
            return int.Parse(instance, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
