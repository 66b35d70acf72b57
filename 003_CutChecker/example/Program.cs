/*
 * Console driver for the scene. Main builds it through SceneBuilder, lets it settle, then treats
 * each non-blank input line as a command, echoes it after "> " and prints what Execute returns.
 * Execute resolves the second word as an object path with SceneBuilder.Find and acts on a live
 * component of that object or on the simulated input. It then runs Player.RunUntilIdle so the
 * scripts react before the next line. Show prints one line per active object that has a
 * description, using the same slash paths Find accepts, so printed paths can be fed back as
 * targets.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CutCheckerHost
{
    /// <summary>
    /// Starts the app (optionally with its persistentDataPath) and reads commands from standard
    /// input, one a line, each followed by frames until nothing waits.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            if (args.Length > 0)
            {
                // Set before SceneBuilder.Build, so the path is in place before the scene's
                // scripts are added.
                Application.persistentDataPath = args[0];
            }
            SceneBuilder.Build();
            Player.RunUntilIdle();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine("> " + line);
                    Console.Write(Execute(line));
                }
            }
        }

        /// <summary>
        /// Runs one command; returns what it prints (the scene for show, or what was wrong).
        /// </summary>
        public static string Execute(string line)
        {
            // Words are split on single spaces. In "type AutorizationCanvas/Panel/Login abc def",
            // words[1] is the path and rest is "abc def", so typed text may hold spaces.
            var words = line.Trim().Split(' ');
            var rest = string.Join(" ", words.Skip(2));
            // target is null for a one-word command or for a path Find cannot resolve.
            var target = words.Length > 1 ? SceneBuilder.Find(words[1]) : null;
            try
            {
                switch (words[0])
                {
                    case "click":
                        var selectable = Live<Selectable>(target);
                        // A non-interactable control is treated like a missing one, so a disabled
                        // button cannot be clicked.
                        if (selectable == null || !selectable.interactable)
                        {
                            return "nothing to click at " + words[1] + "\n";
                        }
                        // A Toggle flips. Any other Selectable is cast to Button, so clicking a
                        // Slider or an InputField throws and ends in the catch below.
                        if (selectable is Toggle)
                        {
                            ((Toggle)selectable).isOn = !((Toggle)selectable).isOn;
                        }
                        else
                        {
                            ((Button)selectable).onClick.Invoke();
                        }
                        break;
                    case "type":
                    case "enter":
                    case "focus":
                        var field = Live<InputField>(target);
                        if (field == null)
                        {
                            return "no input field to use at " + words[1] + "\n";
                        }
                        EventSystem.current.SetSelectedGameObject(field.gameObject, null);
                        if (words[0] == "type")
                        {
                            // Setting text does not raise onEndEdit. A following enter command
                            // raises it with the current text after pressing Return, and focus
                            // only selects the field.
                            field.text = rest;
                        }
                        else if (words[0] == "enter")
                        {
                            Input.PressKey(KeyCode.Return);
                            field.onEndEdit.Invoke(field.text);
                        }
                        break;
                    case "key":
                        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                        break;
                    case "pointer":
                        var trigger = Live<EventTrigger>(target);
                        // Any third word other than enter means exit. Every entry of that type on
                        // the trigger is invoked, and none if the object has no EventTrigger.
                        var type = words[2] == "enter" ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit;
                        foreach (var entry in trigger == null ? new EventTrigger.Entry[0] : trigger.triggers.Where(e => e.eventID == type).ToArray())
                        {
                            entry.callback.Invoke(new BaseEventData(EventSystem.current));
                        }
                        break;
                    case "drag":
                        // The button stays down until a release command, so one drag can be
                        // followed by further moves or frames.
                        Input.SetMouseButton(0, true);
                        Input.SetAxis("Mouse X", Number(words[1]));
                        Input.SetAxis("Mouse Y", Number(words[2]));
                        break;
                    case "release":
                        Input.SetMouseButton(0, false);
                        break;
                    case "wheel":
                        Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                        break;
                    case "slider":
                        var slider = Live<Slider>(target);
                        if (slider == null || !slider.interactable)
                        {
                            return "no slider to move at " + words[1] + "\n";
                        }
                        slider.value = Number(words[2]);
                        break;
                    case "gui":
                        // One frame for the click, one more for the GUI it leaves.
                        GUI.Click(Number(words[1]), Number(words[2]));
                        Player.Frame();
                        break;
                    case "frames":
                        // For example, "frames 5" calls Player.Frame four times here, and
                        // RunUntilIdle after the switch then follows as for every command.
                        for (int i = 1; i < int.Parse(words[1]); i++)
                        {
                            Player.Frame();
                        }
                        break;
                    case "show":
                        return Show();
                    default:
                        return "unknown command " + words[0] + "\n";
                }
            }
            catch (Exception e)
            {
                // A failing command, such as a missing word or an unknown key name, is logged
                // instead of ending the loop, and the scene is still run to idle.
                Debug.LogException(e);
            }
            Player.RunUntilIdle();
            return string.Empty;
        }

        /// <summary>
        /// The active objects with their texts, states, sprites, the models' positions and animator
        /// state, then the GUI text areas.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            // Inactive roots are skipped, and so are inactive children in the recursive Show, each
            // together with everything under it.
            foreach (var root in SceneBuilder.Roots.Where(r => r.activeSelf))
            {
                Show(root.transform, root.name, text);
            }
            foreach (var area in GUI.TextAreas)
            {
                text.AppendLine("GUI text area:");
                text.Append(string.Concat(area.Split('\n').Where(l => l.Length > 0).Select(l => "| " + l + "\n")));
            }
            return text.ToString();
        }

        private static void Show(Transform transform, string path, StringBuilder text)
        {
            // An object whose components all describe to null prints no line, but its children are
            // still walked.
            var parts = transform.gameObject.GetComponents<Component>().Select(Describe).Where(d => d != null).ToList();
            if (parts.Count > 0)
            {
                text.AppendLine(path + ": " + string.Join("; ", parts));
            }
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Show(child, path + "/" + child.name, text);
                }
            }
        }

        private static string Describe(Component component)
        {
            var image = component as Image;
            if (image != null)
            {
                // An Image is left out when it has no sprite and is fully opaque. Otherwise, for
                // example, no sprite at alpha 0.5 prints "sprite=none alpha=0.50".
                return image.sprite == null && image.color.a == 1f ? null
                    : "sprite=" + (image.sprite == null ? "none" : image.sprite.name) + (image.color.a == 1f ? string.Empty : " alpha=" + image.color.a.ToString("F2", CultureInfo.InvariantCulture));
            }
            if (component is InstrumentView)
            {
                return component.transform.ToString();
            }
            return component is Text || component is Selectable || component is Animator ? component.ToString() : null;
        }

        private static float Number(string text)
        {
            // The invariant culture makes "0.5" parse the same under any system locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static T Live<T>(GameObject target) where T : Component
        {
            // activeInHierarchy is also false when an ancestor is inactive, so controls on a
            // hidden canvas cannot be driven.
            return target == null || !target.activeInHierarchy ? null : target.GetComponent<T>();
        }
    }
}
