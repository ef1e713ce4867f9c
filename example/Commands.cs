// The host's session: the scenes loaded in the engine stand-in, frames in real time, and the
// user's commands (gaze, taps, swipes, keys, head pose, show).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class HostSession
    {
        public const int FramesPerSecond = 30;

        readonly Stopwatch clock = Stopwatch.StartNew();
        double nextFrame;

        /// <summary>True once `quit` has run.</summary>
        public bool Quitted { get; private set; }

        /// <summary>
        /// Resets the engine, sets persistentDataPath (null: the engine's default), registers the
        /// scenes and loads firstScene ("Splash", which goes on to "Main"; or "Main" at once).
        /// phone, if given, sets the phone's state after the reset and before the first scene loads.
        /// </summary>
        public HostSession(string serverUrl = Scenes.DefaultServer, string dataDir = null, string firstScene = "Splash", Action phone = null)
        {
            EngineHost.Reset();
            if (phone != null) phone();
            if (dataDir != null)
            {
                Directory.CreateDirectory(dataDir);
                Application.persistentDataPath = dataDir;
            }
            EngineHost.FrameTime = 1f / FramesPerSecond;
            Scenes.Register(serverUrl);
            EngineHost.LoadScene(firstScene);
        }

        /// <summary>Runs one frame, then sleeps to keep 30 frames a second in real time.</summary>
        public void Frame()
        {
            EngineHost.Step();
            nextFrame += 1.0 / FramesPerSecond;
            double now = clock.Elapsed.TotalSeconds;
            if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
            else if (now - nextFrame > 0.5) nextFrame = now;
        }

        /// <summary>Runs one command line; returns what it printed (lines ending in "\n"), or "".</summary>
        public string Run(string line)
        {
            string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            try
            {
                switch (a[0])
                {
                    case "wait":
                        for (int n = (int)Math.Round(Number(a[1]) * FramesPerSecond); n > 0; n--) Frame();
                        return "";
                    case "look":
                        return Look(a);
                    case "tap":
                        EngineHost.Press();
                        Frame();
                        EngineHost.Release();
                        Frame();
                        return "";
                    case "swipe":
                        return Swipe(Number(a[1]));
                    case "key":
                        KeyCode key;
                        if (!Enum.TryParse(a[1], true, out key) || !Enum.IsDefined(typeof(KeyCode), key)) return "unknown key: " + a[1] + "\n";
                        EngineHost.KeyUp(key);
                        Frame();
                        return "";
                    case "head":
                        EngineHost.HeadPose = Quaternion.Euler(Number(a[1]), Number(a[2]), 0);
                        return "";
                    case "show":
                        return Show(a.Length > 1 ? a[1] : null);
                    case "quit":
                        EngineHost.Quit();
                        Quitted = true;
                        return "";
                }
                return "unknown command: " + a[0] + "\n";
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                return "bad arguments: " + line + "\n";
            }
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>look PATH [X Y]: the gaze is on PATH, hit at local X,Y from its centre; bare look: on nothing.</summary>
        static string Look(string[] a)
        {
            if (a.Length == 1)
            {
                EngineHost.GazeTarget = null;
                return "";
            }
            GameObject target = EngineHost.Find(a[1]);
            if (target == null) return "unknown path: " + a[1] + "\n";
            EngineHost.GazeTarget = target;
            EngineHost.GazeLocalPoint = a.Length > 3 ? new Vector2(Number(a[2]), Number(a[3])) : Vector2.zero;
            return "";
        }

        /// <summary>Presses at the mouse position, moves it dx pixels over five frames, releases.</summary>
        string Swipe(float dx)
        {
            Vector3 start = EngineHost.MousePosition;
            EngineHost.Press();
            Frame();
            for (int i = 1; i <= 5; i++)
            {
                EngineHost.MousePosition = start + new Vector3(dx * i / 5, 0, 0);
                Frame();
            }
            EngineHost.Release();
            Frame();
            return "";
        }

        /// <summary>
        /// The active objects under path (or every root), one a line, indented two spaces a level:
        /// name, then text="…" (Text, TextMesh), alpha= (Graphic colour alpha times its renderer's),
        /// sprite= and fill= (Image, fill below 1 only), texture=WxH or none (RawImage),
        /// group= and noraycast (CanvasGroup), interactable= (Selectable). An inactive path prints
        /// its own line marked (inactive).
        /// </summary>
        public static string Show(string path)
        {
            StringBuilder sb = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in EngineHost.Roots)
                    if (root.activeSelf) Print(root, 0, sb);
                return sb.ToString();
            }
            GameObject go = EngineHost.Find(path);
            if (go == null) return "unknown path: " + path + "\n";
            Print(go, 0, sb);
            return sb.ToString();
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            if (!go.activeInHierarchy) sb.Append(" (inactive)");
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Text text) sb.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
                if (c is TextMesh mesh) sb.Append(" text=\"").Append(mesh.text).Append('"');
                if (c is Graphic graphic)
                {
                    CanvasRenderer renderer = go.GetComponent<CanvasRenderer>();
                    sb.Append(" alpha=").Append(F(graphic.color.a * (renderer != null ? renderer.GetAlpha() : 1f)));
                }
                if (c is Image image)
                {
                    if (image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
                    if (image.fillAmount < 1) sb.Append(" fill=").Append(F(image.fillAmount));
                }
                if (c is RawImage raw) sb.Append(" texture=").Append(raw.texture != null ? raw.texture.width + "x" + raw.texture.height : "none");
                if (c is CanvasGroup group)
                {
                    sb.Append(" group=").Append(F(group.alpha));
                    if (!group.blocksRaycasts) sb.Append(" noraycast");
                }
                if (c is Selectable selectable) sb.Append(" interactable=").Append(selectable.interactable);
            }
            sb.Append('\n');
            if (!go.activeInHierarchy) return;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                if (child.activeSelf) Print(child, depth + 1, sb);
            }
        }

        static string F(float v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
