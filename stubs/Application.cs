/*
 * Stand-in for the Unity engine's player loop (UnityEngine): Awake, Start and Update, Invoke timers
 * and coroutines, about 60 frames a second. The console stands in for screen, mouse and keyboard:
 * one command a line on standard input (show, click NAME, type NAME TEXT, enter NAME TEXT, quit).
 * An exception in a callback is printed to stderr and the loop goes on, as in Unity.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.UI;
using TMPro;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public static class Application
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> updating = new List<MonoBehaviour>();
        internal static readonly List<Tuple<float, MonoBehaviour, string>> timers = new List<Tuple<float, MonoBehaviour, string>>();
        internal static readonly List<Tuple<MonoBehaviour, IEnumerator>> coroutines = new List<Tuple<MonoBehaviour, IEnumerator>>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static bool quit;

        /// <summary>Runs frames until `quit` or the end of standard input.</summary>
        public static void Run()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.Add("quit"); }) { IsBackground = true }.Start();
            while (!quit)
            {
                while (lines.TryTake(out string line)) Execute(line);
                Frame();
                Thread.Sleep(16);
            }
        }

        public static void Frame()
        {
            float now = (float) clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            foreach (var m in pending.ToList()) Awake(m);
            foreach (var m in pending.Where(Live).ToList())
            {
                pending.Remove(m);
                m.started = true;
                if (Method(m, "Update") != null) updating.Add(m);
                Call(m, "Start");
            }
            foreach (var m in updating.Where(Live).ToList()) Call(m, "Update");
            foreach (var t in timers.Where(t => t.Item1 <= now).ToList())
            {
                timers.Remove(t);
                if (!t.Item2.destroyed) Call(t.Item2, t.Item3);
            }
            // Whatever a coroutine yields, it resumes on the next frame, and only a destroyed
            // behaviour loses its coroutines. Unity honours yield instructions such as
            // WaitForSeconds, and it also stops the coroutines of a GameObject that is
            // deactivated.
            foreach (var c in coroutines.ToList())
                if (c.Item1.destroyed || !Call(c.Item2.MoveNext)) coroutines.Remove(c);
        }

        private static bool Live(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

        internal static void Awake(MonoBehaviour m)
        {
            // A disabled behaviour on an active object is not awoken here until it is enabled.
            // Unity calls Awake even for a disabled script of an active GameObject.
            if (m.awoken || !Live(m)) return;
            m.awoken = true;
            Call(m, "Awake");
        }

        private static MethodInfo Method(MonoBehaviour m, string method) =>
            m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

        private static void Call(MonoBehaviour m, string method)
        {
            MethodInfo info = Method(m, method);
            if (info != null) Call(() => info.Invoke(m, null) != null);
        }

        internal static bool Call(Func<bool> callback)
        {
            try { return callback(); }
            catch (Exception e)
            {
                Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e);
                return false;
            }
        }

        /// <summary>The visible UI: each active object that no disabled Canvas hides, with its depth.</summary>
        private static IEnumerable<Tuple<GameObject, int>> Visible(IEnumerable<GameObject> objects, int depth) =>
            objects.Where(o => o.activeSelf && o.GetComponent<Canvas>()?.enabled != false)
                .SelectMany(o => new[] { Tuple.Create(o, depth) }.Concat(Visible(o.transform.children.Select(c => c.gameObject), depth + 1)));

        private static T Visible<T>(string name) where T : Component =>
            Visible(roots.ToList(), 0).Select(v => v.Item1).Where(o => o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            string command = words[0], name = words.Length > 1 ? words[1] : "", text = words.Length > 2 ? words[2] : "";
            if (command == "quit") quit = true;
            else if (command == "show") Show();
            else if (command == "click" && Visible<Button>(name) is Button button && button.interactable)
                Call(() => { button.onClick.Invoke(); return true; });
            else if ((command == "type" || command == "enter") && Visible<Selectable>(name) is Selectable field && field.interactable && (field is InputField || field is TMP_InputField))
            {
                Input.submit = command == "enter";
                Call(() =>
                {
                    if (field is InputField input) { input.text = text; input.onEndEdit.Invoke(text); }
                    else { ((TMP_InputField) field).text = text; ((TMP_InputField) field).onEndEdit.Invoke(text); }
                    return true;
                });
                Input.submit = false;
            }
            else if (command.Length > 0) Console.WriteLine($"nothing to {command} named '{name}'");
        }

        private static void Show()
        {
            foreach (var v in Visible(roots.ToList(), 0))
            {
                var parts = new List<string> { new string(' ', 2 * v.Item2) + v.Item1.name };
                foreach (Component c in v.Item1.components)
                {
                    string text = (c as Text)?.text ?? (c as TextMeshProUGUI)?.text ?? (c as TMP_InputField)?.text;
                    if (!string.IsNullOrEmpty(text)) parts.Add("\"" + text.Replace("\n", " ") + "\"");
                    if ((c as Image)?.sprite != null) parts.Add("[" + ((Image) c).sprite.name + "]");
                    if ((c as Button)?.interactable == false) parts.Add("[off]");
                }
                Console.WriteLine(string.Join(" ", parts));
            }
        }
    }
}
