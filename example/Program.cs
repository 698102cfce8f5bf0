/*
 * Drives the game from text: Main sets the save folder and platform, registers the scenes, loads
 * the first one, then hands each standard-input line to Run until input ends or the engine asks to
 * quit. Run dispatches on the first word. The commands that feed input (wait, click, press, drag,
 * release, focus, key) advance the engine with Engine.Step, so their effect is in place before the
 * next line is read. mPointer is shared by press, drag and release. Click and Screen both read
 * Engine.sceneObjects, one to act on the active buttons and one to report what is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DALVILIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Pattern.UI;

namespace Example
{
    // The start: does Unity's part for the game's scripts. It starts the Splash scene, runs frames (60 a second)
    // and reads typed commands from standard input, one a line. Its save folder is its first argument.
    public static class Program
    {
        /// <summary>
        /// Last position given by press or drag; release sends it again with the pointer up, so a
        /// release lands where the pointer last was.
        /// </summary>
        static Vector2 mPointer;

        public static void Main(string[] pArgs)
        {
            // Without arguments the save folder is the relative name save.
            Application.persistentDataPath = pArgs.Length > 0 ? pArgs[0] : "save";
            // Contains checks every argument, including the first, so android anywhere on the
            // command line switches the platform.
            if (pArgs.Contains("android"))
            {
                Application.platform = RuntimePlatform.Android;
            }
            Scenes.Register();
            Engine.LoadScene("Splash");

            string line;
            // Stops when standard input ends (ReadLine returns null) or a command has requested
            // quit; the quit check comes first, so no line is read after quit.
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries turns runs of spaces into one separator; a blank line gives
                // an empty array, which Run answers with the help text.
                Console.Write(Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)));
            }
            // Reaching the end of input without a quit command still quits once; the check keeps
            // Quit from being called twice.
            if (!Engine.quitRequested)
            {
                Application.Quit();
            }
        }

        public static string Run(string[] pWords)
        {
            // An empty command becomes the empty word, which no case matches. Cases are tried in
            // order, and a when guard that fails (wrong word count, unparsable number) also falls
            // through to the help text.
            switch (pWords.Length > 0 ? pWords[0] : "")
            {
                case "wait" when pWords.Length > 1 && Number(pWords[1], out float seconds):
                    Wait(seconds);
                    return "";
                // click NAME takes the first matching button; click NAME N takes the Nth, counted
                // from 1. A zero or negative N fails the guard and prints the help text.
                case "click" when pWords.Length == 2:
                    return Click(pWords[1], 1);
                case "click" when pWords.Length > 2 && int.TryParse(pWords[2], out int number) && number > 0:
                    return Click(pWords[1], number);
                // press and drag do the same thing: set the position and hold the pointer down.
                // Example: press 0 0, drag 2 0, release gives down at (0,0), down at (2,0), then
                // up at (2,0).
                case "press" or "drag" when pWords.Length > 2 && Number(pWords[1], out float x) && Number(pWords[2], out float y):
                    mPointer = new Vector2(x, y);
                    Pointer(true);
                    return "";
                case "release":
                    Pointer(false);
                    return "";
                // Only on or off pass; the focus change is followed by one frame.
                case "focus" when pWords.Length > 1 && pWords[1] is "on" or "off":
                    Engine.Focus(pWords[1] == "on");
                    Engine.Step();
                    return "";
                // Names are case-sensitive. TryParse also accepts plain numbers, and IsDefined
                // then drops any value that has no KeyCode name.
                case "key" when pWords.Length > 1 && Enum.TryParse(pWords[1], out KeyCode key) && Enum.IsDefined(key):
                    Input.PressKey(key);
                    Engine.Step();
                    return "";
                case "screen":
                    return Screen();
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return "commands: wait SECONDS | click NAME [N] | press X Y | drag X Y | release | focus on|off | key NAME | screen | quit\n";
            }
        }

        static bool Number(string pWord, out float pValue)
        {
            // Invariant culture keeps the dot as the decimal sign on any system locale;
            // AllowThousands also lets 1,000 parse as one thousand.
            return float.TryParse(pWord, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pValue);
        }

        static void Wait(float pSeconds)
        {
            // Seconds become whole frames at 60 a second, rounded: wait 0.5 steps 30 frames, wait
            // 0.01 rounds 0.6 up to 1, and wait 0.008 rounds 0.48 down to 0 and steps none. A quit
            // during the wait ends it early.
            for (int i = 0; i < Mathf.RoundToInt(pSeconds * 60) && !Engine.quitRequested; i++)
            {
                Engine.Step();
            }
        }

        // The pointer is the mouse and the first touch at once (the game reads touches on Android only).
        static void Pointer(bool pDown)
        {
            Input.SetMouse(pDown, mPointer);
            Input.SetTouch(pDown, mPointer);
            Engine.Step();
        }

        // A click is taken in the frame after the command, once newly shown buttons have started.
        static string Click(string pName, int pNumber)
        {
            Engine.Step();
            // Only active objects with exactly this name and a Button count, in sceneObjects
            // order, so hidden objects with the same name don't shift N.
            var buttons = Engine.sceneObjects.Where(go => go.name == pName && go.activeInHierarchy && go.GetComponent<Button>() != null).ToList();
            // Too few matches, e.g. click Play 3 when two Play buttons are shown, reports no
            // button.
            if (buttons.Count < pNumber)
            {
                return "no button " + pName + "\n";
            }
            var button = buttons[pNumber - 1].GetComponent<Button>();
            // A button that is found but disabled or not interactable is reported, not clicked.
            if (!Clickable(button))
            {
                return pName + " can't be clicked now\n";
            }
            button.OnPointerClick();
            // A second step puts the click's effects in place before the next command or screen
            // report.
            Engine.Step();
            return "";
        }

        static bool Clickable(Button pButton)
        {
            // The button must be active and enabled, and must also report itself interactable.
            return pButton.isActiveAndEnabled && pButton.IsInteractable();
        }

        // What is on screen: the state, the panels shown, their texts, fills and buttons, and the world's sprites.
        static string Screen()
        {
            var text = new StringBuilder();
            // Null before the Main scene builds the GameManager, e.g. while Splash is shown.
            if (GameManager.Instance != null)
            {
                // The state is an int; its name comes from the GameState field whose value equals
                // it. First throws if no field matches, and the cast expects int fields.
                text.AppendLine("state: " + typeof(GameState).GetFields().First(f => (int)f.GetValue(null) == GameManager.Instance.state).Name);
            }
            var shown = Engine.sceneObjects.Where(go => go.activeInHierarchy).ToList();
            // MainPanel holds the other panels and is left out, so only the panels shown inside it
            // are listed.
            text.AppendLine("panels: " + string.Join(", ", shown.Select(go => go.GetComponent<PanelController>()).Where(p => p != null && !(p is MainPanel)).Select(p => p.name)));
            foreach (var go in shown)
            {
                // A legacy Text is read before a TextMeshPro text; line breaks become slashes so
                // each text stays on one output line.
                var label = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
                if (!string.IsNullOrEmpty(label))
                {
                    text.AppendLine("  text " + go.name + ": " + label.Replace("\n", " / "));
                }
                var image = go.GetComponent<Image>();
                // Only partly filled images are listed; for example, a progress bar at 0.35 prints
                // fill mImgProcess: 0.35.
                if (image != null && image.fillAmount < 1)
                {
                    text.AppendLine("  fill " + go.name + ": " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                }
            }
            text.AppendLine("buttons: " + string.Join(" ", shown.Select(go => go.GetComponent<Button>()).Where(b => b != null && Clickable(b)).Select(b => b.name)));
            // Fully transparent sprites are skipped; each other sprite is shown by its hierarchy
            // path, world position and RGBA colour.
            foreach (var sprite in shown.Select(go => go.GetComponent<SpriteRenderer>()).Where(s => s != null && s.color.a > 0))
            {
                var p = sprite.transform.position;
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  sprite {0} ({1:0.00}, {2:0.00}) {3}", Path(sprite.transform), p.x, p.y, Hex(sprite.color)));
            }
            // Effects appear only while isPlaying, with every colour they would emit.
            foreach (var fx in shown.Select(go => go.GetComponent<CFX_Particle>()).Where(f => f != null && f.isPlaying))
            {
                text.AppendLine("  fx " + Path(fx.transform) + " " + string.Join(" ", fx.colors.Select(Hex)));
            }
            return text.ToString();
        }

        static string Path(Transform pTransform)
        {
            // Walks up to the root: mBall1 under mPlayerController prints
            // mPlayerController/mBall1.
            return pTransform.parent == null ? pTransform.name : Path(pTransform.parent) + "/" + pTransform.name;
        }

        static string Hex(Color pColor)
        {
            // Each channel from 0 to 1 is scaled to 0 to 255 and rounded. White at alpha 0.6 (the
            // ray colour) gives 0.6 × 255 = 153, which prints #FFFFFF99.
            return "#" + string.Concat(new[] { pColor.r, pColor.g, pColor.b, pColor.a }.Select(c => Mathf.RoundToInt(c * 255).ToString("X2")));
        }
    }
}
