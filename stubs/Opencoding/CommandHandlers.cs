// Stand-in for the Opencoding developer console's command system: methods marked [CommandHandler]
// on a registered object become console commands named after the method. Execute (stand-in only)
// runs a typed line "Name arg..." as the console would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandHandlerAttribute : Attribute
    {
    }

    public static class CommandHandlers
    {
        class Handler
        {
            public object Target;
            public MethodInfo Method;
        }

        static readonly Dictionary<string, Handler> handlers = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterCommandHandlers(object obj)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var method in obj.GetType().GetMethods(flags))
            {
                if (method.GetCustomAttribute<CommandHandlerAttribute>() != null)
                    handlers[method.Name] = new Handler { Target = obj, Method = method };
            }
        }

        public static void UnregisterCommandHandlers(object obj)
        {
            var names = new List<string>();
            foreach (var pair in handlers)
            {
                if (pair.Value.Target == obj)
                    names.Add(pair.Key);
            }
            foreach (var name in names)
                handlers.Remove(name);
        }

        /// <summary>
        /// Stand-in only: runs "Name arg..." (arguments separated by spaces; ints, floats, bools,
        /// strings and enum names; missing trailing arguments take their default; a returned IEnumerator
        /// runs as a coroutine). Returns false
        /// when no live object has registered a command of that name.
        /// </summary>
        public static bool Execute(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !handlers.TryGetValue(words[0], out var handler))
                return false;
            if (handler.Target is UnityEngine.Object unityObject && unityObject == null)
            {
                handlers.Remove(words[0]);
                return false;
            }

            ParameterInfo[] parameters = handler.Method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i + 1 < words.Length)
                    args[i] = Convert(words[i + 1], parameters[i].ParameterType);
                else if (parameters[i].HasDefaultValue)
                    args[i] = parameters[i].DefaultValue;
                else
                    throw new ArgumentException("Command " + handler.Method.Name + " needs " + parameters.Length + " argument(s)");
            }
            object result = handler.Method.Invoke(handler.Method.IsStatic ? null : handler.Target, BindingFlags.DoNotWrapExceptions, null, args, null);
            // A command that returns an IEnumerator runs as a coroutine of its object.
            if (result is System.Collections.IEnumerator routine && handler.Target is UnityEngine.MonoBehaviour behaviour)
                behaviour.StartCoroutine(routine);
            return true;
        }

        static object Convert(string word, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, word, true);
            if (type == typeof(bool))
                return bool.Parse(word);
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }
    }
}

// Imported by a game script that uses nothing from it; the marker makes the namespace visible.
namespace Opencoding.CommandHandlers
{
    internal static class NamespaceMarker { }
}
