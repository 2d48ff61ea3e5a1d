// A plain stand-in for Unity's editor (UnityEditor, and GUILayout), written from the project's
// calls; not Unity's code. Inspector does the editor host's part: a pass draws each control as a
// line of text and applies the user's queued clicks and picks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditorAttribute : Attribute
    {
        internal readonly Type inspectedType;
        public CustomEditorAttribute(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    public class Editor : Object
    {
        public Object target;

        /// <summary>
        /// Draws nothing; Unity's base editor draws the default inspector of the target's
        /// serialized fields.
        /// </summary>
        public virtual void OnInspectorGUI() { }

        public static Editor CreateEditor(Object targetObject)
        {
            var type = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").SelectMany(TypesOf)
                .FirstOrDefault(t => t.GetCustomAttribute<CustomEditorAttribute>()?.inspectedType == targetObject.GetType());
            var editor = (Editor)Activator.CreateInstance(type ?? typeof(Editor));
            editor.target = targetObject;
            return editor;
        }

        static Type[] TypesOf(string file)
        {
            try { return Assembly.Load(Path.GetFileNameWithoutExtension(file)).GetTypes(); }
            catch (Exception) { return new Type[0]; }
        }
    }

    public static class EditorUtility
    {
        /// <summary>
        /// Only records the object; Unity also marks it to be saved with its scene or asset.
        /// </summary>
        public static void SetDirty(Object target) { Inspector.dirty.Add(target); }
    }

    public static class EditorGUILayout
    {
        public static bool Foldout(bool foldout, string content) { return Inspector.Foldout(foldout, content); }
        public static void BeginVertical(string style) { Inspector.depth++; }
        public static void EndVertical() { Inspector.depth--; }
        public static void LabelField(string label) { Inspector.Line(label); }
        public static Enum EnumPopup(string label, Enum selected) { return Inspector.Field(label, selected); }
        /// <summary>
        /// The type and scene flag are ignored, so a pick of any engine object is accepted; Unity's
        /// field takes only objects of that type.
        /// </summary>
        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects) { return Inspector.Field(label, obj); }
    }

    /// <summary>
    /// The editor host's part: queue a user's actions, then run one inspector pass.
    /// </summary>
    public static class Inspector
    {
        internal static readonly HashSet<Object> dirty = new HashSet<Object>();
        internal static int depth;
        static readonly List<(string label, int n, object value)> actions = new List<(string, int, object)>();
        static readonly Dictionary<string, int> seen = new Dictionary<string, int>();
        static readonly StringBuilder text = new StringBuilder();

        /// <summary>Clicks the n-th control with this label: a button is pressed, a foldout flips.</summary>
        public static void Click(string label, int n = 0) { actions.Add((label, n, null)); }

        /// <summary>Picks a value in the n-th field with this label.</summary>
        public static void Pick(string label, object value, int n = 0) { actions.Add((label, n, value)); }

        public static string Pass(Editor editor)
        {
            text.Clear();
            seen.Clear();
            depth = 0;
            editor.OnInspectorGUI();
            actions.Clear();
            return text.ToString();
        }

        static bool Acted(string label, out object value)
        {
            seen.TryGetValue(label, out var n);
            seen[label] = n + 1;
            var index = actions.FindIndex(a => a.label == label && a.n == n);
            value = index < 0 ? null : actions[index].value;
            return index >= 0;
        }

        internal static void Line(string line) { text.Append(' ', 2 * depth).AppendLine(line); }

        internal static bool Foldout(bool open, string label)
        {
            if (Acted(label, out _)) open = !open;
            Line((open ? "- " : "+ ") + label);
            return open;
        }

        internal static bool Button(string label)
        {
            var pressed = Acted(label, out _);
            Line("[" + label + "]");
            return pressed;
        }

        internal static T Field<T>(string label, T value)
        {
            if (Acted(label, out var picked)) value = (T)picked;
            Line(label + ": " + (value?.ToString() ?? "None"));
            return value;
        }
    }
}

namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text) { return UnityEditor.Inspector.Button(text); }
        public static void BeginVertical(string style) { UnityEditor.EditorGUILayout.BeginVertical(style); }
        public static void EndVertical() { UnityEditor.EditorGUILayout.EndVertical(); }
    }
}
