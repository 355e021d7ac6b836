// The start: the Unity player's part. Loads a scene, runs the frame loop in real
// time and carries out the user's commands from standard input, one a line:
//   frames N | click PATH | type PATH TEXT | select PATH INDEX | key KEYCODE | down KEY | up KEY | pointer X Y
//   | scroll DELTA | file PATH [PATH ...] | dump [PATH] | quit
// PATH is a GameObject path from a scene root, as Transform.Find takes it (first segment: the root's name),
// NAME[N] the N-th active child of that name, in quotes if it holds a space; KEY is a KeyCode (Mouse0 the left button).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

            // The player's main thread resumes an await on the frame loop, as Unity's does.
            SynchronizationContext.SetSynchronizationContext(FrameLoop.Context);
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
                        Click(Find(First(arg, out _)));
                        break;
                    case "type":
                        Type(Find(First(arg, out var text)), text);
                        break;
                    case "select":
                        Select(Find(First(arg, out var index)), int.Parse(index));
                        break;
                    case "key":
                        UnityEngine.Input.TapKey(Key(arg));
                        break;
                    case "down":
                        UnityEngine.Input.PressKey(Key(arg));
                        break;
                    case "up":
                        UnityEngine.Input.ReleaseKey(Key(arg));
                        break;
                    case "pointer":
                        // The pointer leaves the UI for the screen point (the map, as nothing of the UI is laid out).
                        Hover(null, new PointerEventData(EventSystem.current));
                        UnityEngine.Input.mousePosition = new Vector3(float.Parse(First(arg, out var y)), float.Parse(y), 0f);
                        break;
                    case "scroll":
                        UnityEngine.Input.Scroll(float.Parse(arg));
                        break;
                    case "file":
                        var paths = new List<string>();
                        while (arg != "")
                            paths.Add(First(arg, out arg));
                        FileBrowser.SetNextAnswer(paths.ToArray());
                        break;
                    case "dump":
                        Console.Write(Dump(arg == "" ? null : Find(First(arg, out _))));
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("Commands: frames N | click PATH | type PATH TEXT | select PATH INDEX | key KEYCODE | down KEY | up KEY"
                            + " | pointer X Y | scroll DELTA | file PATH [PATH ...] | dump [PATH] | quit");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.WriteLine("> " + line + ": " + e.Message);
            }
            return true;
        }

        /// <summary>The first word of the argument, or the first "quoted" words, and the rest after it.</summary>
        private static string First(string arg, out string rest)
        {
            var quoted = arg.StartsWith("\"");
            var end = quoted ? arg.IndexOf('"', 1) + 1 : arg.IndexOf(' ');
            if (end <= 0)
                end = arg.Length;
            rest = end < arg.Length ? arg.Substring(end + 1) : "";
            return quoted ? arg.Substring(1, end - 2) : arg.Substring(0, end);
        }

        private static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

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
            if (t.name != Name(names[i], out _) || !t.gameObject.activeInHierarchy)
                return null;
            if (i == names.Length - 1)
                return t;
            var name = Name(names[i + 1], out var nth);
            var children = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.name == name && c.gameObject.activeInHierarchy);
            foreach (var child in nth < 0 ? children : children.Skip(nth).Take(1))
                if (Find(child, names, i + 1) is Transform found)
                    return found;
            return null;
        }

        /// <summary>A path segment's name; "NAME[N]" takes the N-th (from 0) active object of that name.</summary>
        private static string Name(string segment, out int nth)
        {
            var open = segment.LastIndexOf('[');
            if (open > 0 && segment.EndsWith("]") && int.TryParse(segment.Substring(open + 1, segment.Length - open - 2), out nth))
                return segment.Substring(0, open);
            nth = -1;
            return segment;
        }

        /// <summary>Pointer enter, down, up and click on the object, as a mouse click on it gives.</summary>
        public static void Click(GameObject go)
        {
            var es = EventSystem.current;
            var d = new PointerEventData(es) { button = PointerEventData.InputButton.Left, clickCount = 1, pointerEnter = go };
            Hover(go, d);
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

        /// <summary>The pointer over the object (or over none): pointer exit on the one it leaves.</summary>
        private static void Hover(GameObject go, PointerEventData d)
        {
            if (_hovered != null && _hovered != go)
                for (var t = _hovered.transform; t != null; t = t.parent)
                    ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
            _hovered = go;
            EventSystem.current.hoveredGameObject = go;
        }

        /// <summary>Picks the dropdown's option as a user's pick does: the value set, onValueChanged fired.</summary>
        public static void Select(GameObject go, int index)
        {
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown tmp)
                tmp.value = index;
            else if (go.GetComponent<Dropdown>() is Dropdown dropdown)
                dropdown.value = index;
            else
                throw new ArgumentException(go.name + " has no dropdown");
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
            // The layer it is drawn on where it differs from its parent's (the map hides a visualizer by its layer).
            text.Append(t.parent != null && t.gameObject.layer != t.parent.gameObject.layer ? $"] layer {t.gameObject.layer}\n" : "]\n");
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
                // What hides or disables an active object.
                case CanvasGroup group: return $"{name} a={group.alpha}" + (group.interactable ? "" : " !interactable");
                case Toggle toggle: return name + (toggle.isOn ? " on" : " off") + (toggle.interactable ? "" : " !interactable");
                case Selectable selectable: return name + (selectable.interactable ? "" : " !interactable");
                // The UI's size, as the taskbar's size toggles set it.
                case CanvasScaler scaler: return $"{name} scale={scaler.scaleFactor}";
                // A map object's colour, as its visualizer sets it.
                case Renderer r when r.sharedMaterial != null && r.sharedMaterial.HasProperty("_mainColor"): return $"{name} {r.sharedMaterial.GetColor("_mainColor")}";
                default: return name;
            }
        }

        private static Transform[] Roots() =>
            UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
    }
}
