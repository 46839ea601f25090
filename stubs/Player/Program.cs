// Stand-in for the Unity player: runs the frame loop of the Kỳ Vương client and takes touches as typed lines
// (screen, click NAME, type NAME TEXT, wait SECONDS, pause SECONDS, quit); see README.md.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace KyVuong.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KyVuong");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data") data = args[i + 1];
            }

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            Host.Start(data);
            reader.Start();

            var touch = new Touch(Console.Out);
            var waitUntil = DateTime.MinValue;
            while (!Engine.QuitRequested)
            {
                var started = DateTime.UtcNow;
                if (started >= waitUntil)
                {
                    if (lines.TryTake(out var line))
                    {
                        var seconds = touch.Run(line);
                        if (seconds < 0) break;
                        waitUntil = DateTime.UtcNow.AddSeconds(seconds);
                    }
                    else if (lines.IsCompleted)
                    {
                        break;
                    }
                }

                Engine.Frame();

                // Frames are paced to about 33 ms each, so about 30 a second; a frame that takes
                // 33 ms or longer is followed by no sleep.
                var left = 33 - (int)(DateTime.UtcNow - started).TotalMilliseconds;
                if (left > 0) Thread.Sleep(left);
            }

            Engine.Quit();
            return 0;
        }
    }

    /// <summary>
    /// The typed touches: what a finger and an eye would do on the phone's screen.
    /// </summary>
    public class Touch
    {
        readonly TextWriter output;

        public Touch(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// Runs one line; returns the seconds to let the frames run, or -1 to quit.
        /// </summary>
        public double Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return 0;
            switch (parts[0])
            {
                case "screen":
                    foreach (var l in Screen()) output.WriteLine(l);
                    return 0;
                case "click" when parts.Length > 1:
                    Click(string.Join(" ", parts.Skip(1)));
                    return 0;
                case "type" when parts.Length > 1:
                    Type(parts[1], parts.Length > 2 ? parts[2] : "");
                    return 0;
                case "wait":
                    return parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
                case "pause":
                    Engine.Pause(true);
                    Engine.RunFor(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1);
                    Engine.Pause(false);
                    return 0;
                case "quit":
                    return -1;
                default:
                    output.WriteLine("? " + line + "   (screen | click NAME | type NAME TEXT | wait SECONDS | pause SECONDS | quit)");
                    return 0;
            }
        }

        /// <summary>
        /// The active objects that show text, one a line with their path of names.
        /// </summary>
        public List<string> Screen()
        {
            var result = new List<string>();
            foreach (var go in Active())
            {
                var path = Path(go);
                var input = Get<InputField>(go);
                if (input != null) { result.Add(path + " [input] " + input.text); continue; }
                var toggle = Get<Toggle>(go);
                if (toggle != null) { result.Add(path + " [toggle " + (toggle.isOn ? "on" : "off") + "]" + Label(go)); continue; }
                if (Get<Button>(go) != null) { result.Add(path + " [button]" + Label(go)); continue; }
                var slider = Get<Slider>(go);
                if (slider != null) { result.Add(path + " [slider] " + slider.value.ToString(CultureInfo.InvariantCulture)); continue; }
                var text = Get<Text>(go);
                if (text != null && !string.IsNullOrEmpty(text.text) && !InControl(go)) { result.Add(path + " " + text.text); continue; }
                var tmp = Get<TMPro.TextMeshProUGUI>(go);
                if (tmp != null && !string.IsNullOrEmpty(tmp.text) && !InControl(go)) result.Add(path + " " + tmp.text);
            }
            return result;
        }

        public void Click(string name)
        {
            var go = Find(name, g => Get<Button>(g) != null || Get<Toggle>(g) != null);
            if (go == null) return;
            var button = Get<Button>(go);
            if (button != null)
            {
                if (button.interactable) button.onClick.Invoke();
                else output.WriteLine("(" + name + " is disabled)");
                return;
            }
            var toggle = Get<Toggle>(go);
            toggle.isOn = toggle.group != null || !toggle.isOn;
        }

        public void Type(string name, string text)
        {
            var go = Find(name, g => Get<InputField>(g) != null || Get<Slider>(g) != null);
            if (go == null) return;
            var slider = Get<Slider>(go);
            if (slider != null)
            {
                slider.value = float.Parse(text, CultureInfo.InvariantCulture);
                return;
            }
            var input = Get<InputField>(go);
            input.text = text;
            input.onEndEdit.Invoke(text);
        }

        GameObject Find(string name, Func<GameObject, bool> kind)
        {
            var index = 1;
            var hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
            else index = 1;

            var found = Active().Where(g => kind(g) && (g.name == name || ("/" + Path(g)).EndsWith("/" + name) || Label(g) == " " + name)).ToList();
            if (found.Count < index)
            {
                output.WriteLine("(no " + name + (index > 1 ? " #" + index : "") + " on screen)");
                return null;
            }
            return found[index - 1];
        }

        // The component the object has; GetComponent would give a blank object one it lacks
        static T Get<T>(GameObject go)
        {
            return go.GetComponents<T>().FirstOrDefault();
        }

        static IEnumerable<GameObject> Active()
        {
            var stack = new Stack<Transform>(Engine.RootObjects.Where(g => g != null && g.activeSelf).Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    var c = t.GetChild(i);
                    if (c != null && c.gameObject.activeSelf && !OffScreen(c)) stack.Push(c);
                }
            }
        }

        // A list's spare tiles are parked far outside the screen (OptimizedLayout moves them 9999 up)
        static bool OffScreen(Transform t)
        {
            var rect = t as RectTransform;
            return rect != null && (Math.Abs(rect.anchoredPosition.x) > 5000 || Math.Abs(rect.anchoredPosition.y) > 5000);
        }

        static string Path(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Add(t.gameObject.name);
            names.Reverse();
            return string.Join("/", names);
        }

        // A button's or toggle's caption is the text of its children; one without text shows its picture, and where it is one
        // made from a prefab (a piece on the board, a move marker), where it stands
        static string Label(GameObject go)
        {
            var text = go.GetComponentsInChildren<Text>().FirstOrDefault(m => !string.IsNullOrEmpty(m.text));
            if (text != null) return " " + text.text;
            var image = go.GetComponentsInChildren<Image>().FirstOrDefault(m => m.sprite != null && !string.IsNullOrEmpty(m.sprite.name));
            var label = image != null ? " " + image.sprite.name : "";
            var rect = go.transform as RectTransform;
            if (rect != null && go.name.EndsWith("(Clone)"))
                label += string.Format(CultureInfo.InvariantCulture, " ({0:0}, {1:0})", rect.anchoredPosition.x + 0f, rect.anchoredPosition.y + 0f);
            return label;
        }

        // Text inside a button, toggle or input field is printed with that control
        static bool InControl(GameObject go)
        {
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                var g = t.gameObject;
                if (Get<Button>(g) != null || Get<Toggle>(g) != null || Get<InputField>(g) != null) return true;
            }
            return false;
        }
    }
}
