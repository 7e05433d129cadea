/*
 * Runs a loaded scene from typed commands. Start resets the engine, registers the scene table,
 * loads the named scene and steps once before handing back a Shell. Execute splits each line into
 * a command word and its rest, then sends it to the tap, drag, type, wait, focus or screen
 * handlers. Those handlers reach objects through Find's slash paths, and Screen prints the active
 * hierarchy with the same names and [n] suffixes, so a printed name can be pasted back as a path.
 * Every input is followed by an engine step, so its effect is visible before the next command
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The typed commands: wait, tap, drag, type, focus, screen, quit. Paths name active objects from a root,
    /// e.g. Canvas/Grid/cell(Clone)[3], where [n] picks the n-th active child of that name.</summary>
    public class Shell
    {
        /// <summary>
        /// Number of engine steps used for each leg of a drag.
        /// </summary>
        const int MoveFrames = 6;

        public static Shell Start(string scene)
        {
            Engine.Reset();
            SceneTable.Register();
            // An unknown scene name prints the registered scene names and returns null instead of
            // a Shell.
            if (!Engine.Scenes.ContainsKey(scene))
            {
                Console.Error.WriteLine("no scene '" + scene + "' in the scene table; scenes: " + string.Join(", ", Engine.Scenes.Keys));
                return null;
            }
            SceneManager.LoadSceneNow(scene);
            Engine.Step(1);
            return new Shell();
        }

        /// <summary>Runs one command line; returns what it prints, or null for quit.</summary>
        public string Execute(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # give empty output, so a command script can
            // hold comments.
            if (line.Length == 0 || line.StartsWith("#")) return "";
            // A null separator array splits on whitespace, and the count of 2 keeps everything
            // after the command word together, so a path or typed text with spaces reaches its
            // handler whole.
            string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "quit": return null;
                case "wait":
                    float s;
                    // The invariant culture makes "0.5" parse as half a second under any system
                    // locale.
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) return "wait: give seconds";
                    Engine.Run(s);
                    return "";
                case "screen": return Screen();
                case "tap": return Tap(rest);
                case "drag": return Drag(rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                case "type": return Type(rest);
                case "focus":
                    if (rest != "on" && rest != "off") return "focus: give on or off";
                    Engine.SetFocus(rest == "on");
                    Engine.Step(1);
                    return "";
                default: return "unknown command: " + words[0] + " (wait, tap, drag, type, focus, screen, quit)";
            }
        }

        string Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null) return "tap: no active object at " + path;
            Vector2 p = Pointer.ScreenOf(go);
            // Press and release fall in separate steps, so the view sees a full press before the
            // release, as a real tap would.
            Pointer.Press(p, go);
            Engine.Step(1);
            Pointer.Release(go);
            Engine.Step(1);
            return "";
        }

        string Drag(string[] points)
        {
            if (points.Length < 2) return "drag: give FROM and at least one TO";
            var targets = new List<GameObject>();
            var screens = new List<Vector2>();
            foreach (string pt in points)
            {
                // A point written as x,y is a raw screen position with no target object. Anything
                // else is resolved as a path.
                Match m = Regex.Match(pt, @"^(-?[\d.]+),(-?[\d.]+)$");
                if (m.Success)
                {
                    targets.Add(null);
                    screens.Add(new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)));
                    continue;
                }
                GameObject go = Find(pt);
                if (go == null) return "drag: no active object at " + pt;
                targets.Add(go);
                screens.Add(Pointer.ScreenOf(go));
            }
            Pointer.Press(screens[0], targets[0]);
            Engine.Step(1);
            // Each leg is split into MoveFrames steps. With a leg from 0,0 to 60,0, the moves land
            // at 10, 20, …, 60, and only the last one names the leg's target object.
            for (int i = 1; i < screens.Count; i++)
                for (int k = 1; k <= MoveFrames; k++)
                {
                    Pointer.Move(Vector2.Lerp(screens[i - 1], screens[i], (float)k / MoveFrames), k == MoveFrames ? targets[i] : null);
                    Engine.Step(1);
                }
            // The release goes to the last point's object, or null when the last point was given
            // as coordinates.
            Pointer.Release(targets[targets.Count - 1]);
            Engine.Step(1);
            return "";
        }

        string Type(string rest)
        {
            string[] parts = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "type: give PATH and TEXT";
            GameObject go = Find(parts[0]);
            if (go == null) return "type: no active object at " + parts[0];
            // With no TEXT the field or label is set to the empty string, which clears it.
            string text = parts.Length > 1 ? parts[1] : "";
            InputField input = go.GetComponents<InputField>().FirstOrDefault();
            Text label = go.GetComponents<Text>().FirstOrDefault();
            // An InputField is tried before a Text, so an object holding both is typed into as an
            // input.
            if (input != null) input.Type(text);
            else if (label != null) label.text = text;
            else return "type: no Text or InputField at " + parts[0];
            Engine.Step(1);
            return "";
        }

        static IEnumerable<Transform> ActiveChildren(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) yield return t.GetChild(i);
        }

        /// <summary>The active object at a path, or null.</summary>
        public static GameObject Find(string path)
        {
            // The search starts from the active root objects. Each path part then picks among the
            // active children of the previous match.
            IEnumerable<Transform> level = Engine.Roots().Where(r => r.activeSelf).Select(r => r.transform);
            Transform found = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                Match m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
                string name = m.Success ? m.Groups[1].Value : part;
                int index = m.Success ? int.Parse(m.Groups[2].Value) : 0;
                // The [n] index skips n earlier active siblings of the same name, and a part with
                // no index takes the first. Example: with siblings a, b, a, the part a[1] finds
                // the second a.
                found = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
                if (found == null) return null;
                level = ActiveChildren(found);
            }
            // Returns null when no part could be matched.
            return found == null ? null : found.gameObject;
        }

        /// <summary>The active hierarchy with texts, inputs, toggles and buttons: the stand-in for looking at the screen.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            Print(Engine.Roots().Where(r => r.activeSelf).Select(r => r.transform).ToList(), 0, sb);
            // The trailing newline of the last printed object is trimmed off.
            return sb.ToString().TrimEnd('\n');
        }

        static void Print(List<Transform> level, int depth, StringBuilder sb)
        {
            foreach (Transform t in level)
            {
                int same = level.Count(o => o.name == t.name);
                // The suffix counts only among active siblings of the same name, exactly as Find
                // counts. With siblings a, b, a, the output is a[0], b, a[1], while a name that
                // appears once gets no suffix.
                string name = same > 1 ? t.name + "[" + level.Where(o => o.name == t.name).ToList().IndexOf(t) + "]" : t.name;
                sb.Append(' ', depth * 2).Append(name).Append(Describe(t.gameObject)).Append('\n');
                Print(ActiveChildren(t).ToList(), depth + 1, sb);
            }
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (Component c in go.GetComponents<Component>())
            {
                // Disabled behaviours are left out, so a hidden label or disabled button prints
                // nothing.
                if (c is Behaviour && !((Behaviour)c).enabled) continue;
                // The else-if order matters. An InputField is reported before a Text, and an Image
                // reports its override sprite's name before falling back to its colour, which is
                // shown only when it is not white and not transparent.
                if (c is InputField) sb.Append(" [input \"" + Escape(((InputField)c).text) + "\"]");
                else if (c is Text) sb.Append(" \"" + Escape(((Text)c).text) + "\"");
                else if (c is Toggle) sb.Append(((Toggle)c).isOn ? " [on]" : " [off]");
                else if (c is Button) sb.Append(((Button)c).interactable ? " [button]" : " [button, disabled]");
                else if (c is Slider) sb.Append(string.Format(CultureInfo.InvariantCulture, " [slider {0:0.##}/{1:0.##}]", ((Slider)c).value, ((Slider)c).maxValue));
                else if (c is Image && ((Image)c).overrideSprite != null) sb.Append(" [image " + ((Image)c).overrideSprite.name + "]");
                else if (c is SpriteRenderer && ((SpriteRenderer)c).enabled && ((SpriteRenderer)c).sprite != null && ((SpriteRenderer)c).color.a > 0)
                {
                    var sprite = (SpriteRenderer)c;
                    sb.Append(" [sprite " + sprite.sprite.name + (sprite.color == Color.white ? "" : " #" + ColorUtility.ToHtmlStringRGB(sprite.color)) + "]");
                }
                else if (c is Image && ((Image)c).color != Color.white && ((Image)c).color.a > 0) sb.Append(" [#" + ColorUtility.ToHtmlStringRGB(((Image)c).color) + "]");
                // A script from outside the assembly that defines MonoBehaviour is named in angle
                // brackets, unless it is a memberless marker class.
                if (c is MonoBehaviour && c.GetType().Assembly != typeof(MonoBehaviour).Assembly && !IsMarker(c.GetType())) sb.Append(" <" + c.GetType().Name + ">");
            }
            // Only objects that list such a script and sit on the board get an @x,y screen
            // position, rounded to whole pixels, which can be given to drag.
            if (sb.ToString().Contains(" <") && OnBoard(go))
            {
                Vector2 p = Pointer.ScreenOf(go);
                sb.Append(string.Format(CultureInfo.InvariantCulture, " @{0:0},{1:0}", p.x, p.y));
            }
            return sb.ToString();
        }

        // a game board's object, drawn by the main camera (on its canvas, or a sprite or collider in the world): where
        // it is on the screen counts, as the pieces and cells that the player drags
        static bool OnBoard(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (canvas != null) return canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.worldCamera != null && canvas.worldCamera == Camera.main;
            return go.GetComponent<Renderer>() != null || go.GetComponent<Collider2D>() != null;
        }

        // a component class with no members of its own only marks its object
        static bool IsMarker(System.Type t)
        {
            // Any declared field, property or method, even a private one, makes the class count as
            // more than a marker.
            return t.GetMembers(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                .All(m => m is System.Reflection.ConstructorInfo);
        }

        /// <summary>
        /// Newlines are written as \n so that each object stays on one printed line.
        /// </summary>
        static string Escape(string s) { return s.Replace("\n", "\\n"); }
    }
}
