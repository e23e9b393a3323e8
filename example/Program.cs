using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
// The host's part, as Unity's scene and player do it: the scene ("Main Camera" and Init), frames of 1/30 s
// and input from the lines of standard input; after each line, the GameObjects that changed.
public static class Program
{
    private const float frame = 1f / 30f;
    static readonly Dictionary<byte[], string> resNames = new Dictionary<byte[], string>();
    static readonly Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();

    public static void Main()
    {
        foreach (FieldInfo f in typeof(Res).GetFields())
        {
            resNames[(byte[])f.GetValue(null)] = f.Name;
        }
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Init").AddComponent<Init>();
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            if (w.Length == 0) { } // an empty line: one frame
            else if (w[0] == "wait") frames = (int)Math.Round(Number(w[1]) / frame);
            else if (w[0] == "click") Input.PressMouse(Number(w[1]), Number(w[2]));
            else if (w[0] == "touch") Input.BeginTouch(Number(w[1]), Number(w[2]));
            else Input.PressKey(Enum.Parse<KeyCode>(w[0]));
            for (int i = 0; i < frames && !Application.quit; i++)
            {
                GameObject.Frame(frame);
            }
            Show();
        }
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // name, image or colour, position x y, rotation z, scale, text; "hidden" where it is not shown
    static void Show()
    {
        foreach (GameObject go in GameObject.scene)
        {
            string s = go.name;
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                Texture2D t = sr.sprite.texture;
                if (t.png != null) s += " " + resNames[t.png];
                else
                {
                    Color c = t.GetPixel(0, 0);
                    s += FormattableString.Invariant($" rgba({c.r} {c.g} {c.b} {c.a})");
                }
            }
            Transform tr = go.transform;
            s += FormattableString.Invariant($" {tr.position.x} {tr.position.y} rot {tr.eulerAngles.z} scale {tr.localScale.x}");
            TextMesh tm = go.GetComponent<TextMesh>();
            if (tm != null) s += " \"" + tm.text + "\"";
            if (!go.activeSelf) s += " hidden";
            string old;
            if (!shown.TryGetValue(go, out old) || old != s)
            {
                shown[go] = s;
                Console.WriteLine(s);
            }
        }
    }
}
