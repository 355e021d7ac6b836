// The start: the Unity player's part (PLAN.md "The start"). Loads a scene, runs the frame loop in real
// time and carries out the user's commands from standard input, one a line:
//   frames N | click PATH | type PATH TEXT | key KEYCODE | file PATH | dump [PATH] | quit
// PATH is a GameObject path from a scene root, as Transform.Find takes it (first segment: the root's name).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string baseUrl = "http://127.0.0.1:5080/", scene = Scenes.Main;
            var data = Path.Combine(Directory.GetCurrentDirectory(), "player-data");
            for (var i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--base-url": baseUrl = args[++i]; break;
                    case "--scene": scene = args[++i]; break;
                    case "--data": data = args[++i]; break;
                }
            }

            Scenes.Load(scene, data, baseUrl);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            // Idle frames run at the frame time while no command waits; the end of the input quits.
            while (!FrameLoop.QuitRequested && !lines.IsCompleted)
            {
                if (lines.TryTake(out var line))
                {
                    if (!Commands.Execute(line))
                        break;
                }
                else
                    Commands.Frame();
            }

            FrameLoop.Quit();
            return 0;
        }
    }

    /// <summary>The user's commands, carried out on the frame loop's thread.</summary>
    public static class Commands
    {
        private static GameObject _hovered;

        /// <summary>Carries out one command line; false for quit.</summary>
        public static bool Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return true;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "frames":
                        for (var n = int.Parse(arg); n > 0 && !FrameLoop.QuitRequested; n--)
                            Frame();
                        break;
                    case "click":
                        Click(Find(arg));
                        break;
                    case "type":
                        var space = arg.IndexOf(' ');
                        Type(Find(space < 0 ? arg : arg.Substring(0, space)), space < 0 ? "" : arg.Substring(space + 1));
                        break;
                    case "key":
                        UnityEngine.Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                        break;
                    case "file":
                        FileBrowser.SetNextAnswer(arg);
                        break;
                    case "dump":
                        Console.Write(Dump(arg == "" ? null : Find(arg)));
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("Commands: frames N | click PATH | type PATH TEXT | key KEYCODE | file PATH | dump [PATH] | quit");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.WriteLine("> " + line + ": " + e.Message);
            }
            return true;
        }

        /// <summary>One frame, then the rest of the frame time waited, so network replies come in as in real time.</summary>
        public static void Frame()
        {
            var clock = Stopwatch.StartNew();
            FrameLoop.Step();
            var rest = (int)(FrameLoop.DeltaTime * 1000) - (int)clock.ElapsedMilliseconds;
            if (rest > 0)
                Thread.Sleep(rest);
        }

        /// <summary>An active object by path from a scene root.</summary>
        public static GameObject Find(string path)
        {
            // Among objects of one name, the path goes through the active one.
            var found = Roots().Select(r => Find(r, path.Split('/'), 0)).FirstOrDefault(t => t != null);
            return found != null ? found.gameObject : throw new ArgumentException("no active object at " + path);
        }

        private static Transform Find(Transform t, string[] names, int i)
        {
            if (t.name != names[i] || !t.gameObject.activeInHierarchy)
                return null;
            if (i == names.Length - 1)
                return t;
            for (var c = 0; c < t.childCount; c++)
                if (Find(t.GetChild(c), names, i + 1) is Transform found)
                    return found;
            return null;
        }

        /// <summary>Pointer enter, down, up and click on the object, as a mouse click on it gives.</summary>
        public static void Click(GameObject go)
        {
            var es = EventSystem.current;
            var d = new PointerEventData(es) { button = PointerEventData.InputButton.Left, clickCount = 1, pointerEnter = go };
            if (_hovered != null && _hovered != go)
                for (var t = _hovered.transform; t != null; t = t.parent)
                    ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
            _hovered = go;
            es.hoveredGameObject = go;
            for (var t = go.transform; t != null; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null, d);
            var press = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            d.pointerPress = press;
            ExecuteEvents.Execute(press, d, ExecuteEvents.pointerUpHandler);
            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
                ExecuteEvents.Execute(press, d, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>Selects the input field, gives it the text and ends the edit.</summary>
        public static void Type(GameObject go, string text)
        {
            var es = EventSystem.current;
            es.SetSelectedGameObject(go);
            if (go.GetComponent<TMP_InputField>() is TMP_InputField tmp)
                tmp.text = text;
            else if (go.GetComponent<InputField>() is InputField field)
                field.text = text;
            else
                throw new ArgumentException(go.name + " has no input field");
            es.SetSelectedGameObject(null);
        }

        /// <summary>The active hierarchy from the scene roots or one object: names, components and their texts.</summary>
        public static string Dump(GameObject from)
        {
            var text = new StringBuilder();
            foreach (var root in from == null ? Roots() : new[] { from.transform })
                Dump(root, 0, text);
            return text.ToString();
        }

        private static void Dump(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            text.Append(' ', depth * 2).Append(t.name).Append(" [");
            text.Append(string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(Describe)));
            text.Append("]\n");
            for (var i = 0; i < t.childCount; i++)
                Dump(t.GetChild(i), depth + 1, text);
        }

        private static string Describe(Component c)
        {
            var name = c.GetType().Name;
            switch (c)
            {
                case TMP_Text tmp: return $"{name} \"{tmp.text}\"";
                case Text label: return $"{name} \"{label.text}\"";
                case TMP_InputField tmpField:
                    return tmpField.contentType == TMP_InputField.ContentType.Password && tmpField.text != "" ? $"{name} \"***\"" : $"{name} \"{tmpField.text}\"";
                case InputField field: return $"{name} \"{field.text}\"";
                default: return name;
            }
        }

        private static Transform[] Roots() =>
            UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
    }
}
