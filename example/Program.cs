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
        static Vector2 mPointer;

        public static void Main(string[] pArgs)
        {
            Application.persistentDataPath = pArgs.Length > 0 ? pArgs[0] : "save";
            if (pArgs.Contains("android"))
            {
                Application.platform = RuntimePlatform.Android;
            }
            Scenes.Register();
            Engine.LoadScene("Splash");

            string line;
            while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
            {
                Console.Write(Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)));
            }
            if (!Engine.quitRequested)
            {
                Application.Quit();
            }
        }

        public static string Run(string[] pWords)
        {
            switch (pWords.Length > 0 ? pWords[0] : "")
            {
                case "wait":
                    Wait(float.Parse(pWords[1], CultureInfo.InvariantCulture));
                    return "";
                case "click":
                    return Click(pWords[1], pWords.Length > 2 ? int.Parse(pWords[2]) : 1);
                case "press":
                case "drag":
                    mPointer = new Vector2(float.Parse(pWords[1], CultureInfo.InvariantCulture), float.Parse(pWords[2], CultureInfo.InvariantCulture));
                    Pointer(true);
                    return "";
                case "release":
                    Pointer(false);
                    return "";
                case "focus":
                    Engine.Focus(pWords[1] == "on");
                    Engine.Step();
                    return "";
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(pWords[1]));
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

        static void Wait(float pSeconds)
        {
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
            var buttons = Engine.sceneObjects.Where(go => go.name == pName && go.activeInHierarchy && go.GetComponent<Button>() != null).ToList();
            if (buttons.Count < pNumber)
            {
                return "no button " + pName + "\n";
            }
            var button = buttons[pNumber - 1].GetComponent<Button>();
            if (!Clickable(button))
            {
                return pName + " can't be clicked now\n";
            }
            button.OnPointerClick();
            Engine.Step();
            return "";
        }

        static bool Clickable(Button pButton)
        {
            return pButton.isActiveAndEnabled && pButton.IsInteractable();
        }

        // What is on screen: the state, the panels shown, their texts, fills and buttons, and the world's sprites.
        static string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine("state: " + typeof(GameState).GetFields().First(f => (int)f.GetValue(null) == GameManager.Instance.state).Name);
            var shown = Engine.sceneObjects.Where(go => go.activeInHierarchy).ToList();
            text.AppendLine("panels: " + string.Join(", ", shown.Select(go => go.GetComponent<PanelController>()).Where(p => p != null && !(p is MainPanel)).Select(p => p.name)));
            foreach (var go in shown)
            {
                var label = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
                if (!string.IsNullOrEmpty(label))
                {
                    text.AppendLine("  text " + go.name + ": " + label.Replace("\n", " / "));
                }
                var image = go.GetComponent<Image>();
                if (image != null && image.fillAmount < 1)
                {
                    text.AppendLine("  fill " + go.name + ": " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                }
            }
            text.AppendLine("buttons: " + string.Join(" ", shown.Select(go => go.GetComponent<Button>()).Where(b => b != null && Clickable(b)).Select(b => b.name)));
            foreach (var sprite in shown.Select(go => go.GetComponent<SpriteRenderer>()).Where(s => s != null && s.color.a > 0))
            {
                var p = sprite.transform.position;
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  sprite {0} ({1:0.00}, {2:0.00}) {3}", Path(sprite.transform), p.x, p.y, Hex(sprite.color)));
            }
            foreach (var fx in shown.Select(go => go.GetComponent<CFX_Particle>()).Where(f => f != null && f.isPlaying))
            {
                text.AppendLine("  fx " + Path(fx.transform) + " " + string.Join(" ", fx.colors.Select(Hex)));
            }
            return text.ToString();
        }

        static string Path(Transform pTransform)
        {
            return pTransform.parent == null ? pTransform.name : Path(pTransform.parent) + "/" + pTransform.name;
        }

        static string Hex(Color pColor)
        {
            return "#" + string.Concat(new[] { pColor.r, pColor.g, pColor.b, pColor.a }.Select(c => Mathf.RoundToInt(c * 255).ToString("X2")));
        }
    }
}
