// Stand-in for the FairyGUI screen library: the stage (a hidden engine object that runs tweens and OnUpdate each frame), packages read from Resources/UI, and GTween.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class Stage : MonoBehaviour
    {
        static Stage _inst;
        public float soundVolume = 1;
        internal readonly GRoot root = new GRoot();
        internal readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        internal readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();
        internal readonly List<GTweener> tweens = new List<GTweener>();

        /// <summary>Made on first use; the engine's shutdown takes it, and with it every package, window and tween.</summary>
        public static Stage inst
        {
            get
            {
                if (!_inst)
                {
                    var go = new GameObject("[FairyGUI]") { hideFlags = HideFlags.HideInHierarchy };
                    DontDestroyOnLoad(go);
                    _inst = go.AddComponent<Stage>();
                }
                return _inst;
            }
        }

        public void PlayOneShotSound(NAudioClip clip, float volumeScale)
        {
            if (volumeScale * soundVolume > 0)
            {
                Console.WriteLine($"Sound: {clip.nativeClip.name} at volume {volumeScale * soundVolume}");
            }
        }

        void Update()
        {
            foreach (GTweener t in tweens.ToList())
            {
                Run(() =>
                {
                    if (!t.Tick(Time.deltaTime))
                    {
                        tweens.Remove(t);
                    }
                });
            }
            foreach (GComponent c in Components(root).ToList())
            {
                Run(() =>
                {
                    if (c.onStage)
                    {
                        c.Update();
                    }
                });
            }
        }

        static IEnumerable<GComponent> Components(GComponent c) =>
            Enumerable.Range(0, c.numChildren).Select(c.GetChildAt).OfType<GComponent>().SelectMany(Components).Prepend(c);

        static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;
        public NAudioClip(AudioClip clip) { nativeClip = clip; }
    }

    public static class UIConfig
    {
        public static NAudioClip buttonSound;
    }

    public static class UIObjectFactory
    {
        public static void SetPackageItemExtension(string url, Type type) => Stage.inst.extensions[url] = type;
    }

    /// <summary>A package is Resources/UI/&lt;name&gt;.xml: its components, their children by kind, and its sounds.</summary>
    public class UIPackage
    {
        public string name;
        XElement xml;

        public static UIPackage AddPackage(string assetPath)
        {
            string n = Path.GetFileName(assetPath);
            if (!Stage.inst.packages.TryGetValue(n, out UIPackage p))
            {
                p = new UIPackage { name = n, xml = XElement.Parse(Resources.Load<TextAsset>(assetPath).text) };
                Stage.inst.packages[n] = p;
            }
            return p;
        }

        public static GObject CreateObject(string pkgName, string resName) => Stage.inst.packages[pkgName].Create(resName);

        public static GObject CreateObjectFromURL(string url)
        {
            string[] parts = url.Substring("ui://".Length).Split('/');
            return CreateObject(parts[0], parts[1]);
        }

        public static object GetItemAssetByURL(string url)
        {
            string[] parts = url.Substring("ui://".Length).Split('/');
            bool found = Stage.inst.packages[parts[0]].xml.Elements("sound").Any(e => (string)e.Attribute("name") == parts[1]);
            return found ? new NAudioClip(new AudioClip { name = parts[1] }) : null;
        }

        /// <summary>A component, as the extension type set for its url where there is one.</summary>
        internal GObject Create(string resName)
        {
            XElement e = xml.Elements("component").First(c => (string)c.Attribute("name") == resName);
            GObject obj = Stage.inst.extensions.TryGetValue("ui://" + name + "/" + resName, out Type ext)
                ? (GObject)Activator.CreateInstance(ext)
                : New((string)e.Attribute("extends") ?? "component");
            ((GComponent)obj).ConstructFromXML(new XML(e, this));
            return obj;
        }

        /// <summary>A child element: a kind with its own attributes and children, or src naming a component of the package.</summary>
        internal GObject Build(XML e)
        {
            string src = e.GetAttribute("src");
            GObject obj = src != null ? Create(src) : New(e.name);
            obj.Setup(e);
            return obj;
        }

        static GObject New(string kind) => kind switch
        {
            "button" => new GButton(),
            "text" => new GTextField(),
            "image" => new GImage(),
            "loader" => new GLoader(),
            "list" => new GList(),
            "progress" => new GProgressBar(),
            "component" => new GComponent(),
            _ => throw new InvalidDataException("Unknown UI kind: " + kind)
        };
    }

    public delegate void GTweenCallback();
    public delegate void GTweenCallback1(GTweener tweener);

    public class TweenValue
    {
        public float x, y, z;
        public Vector2 vec2 => new Vector2(x, y);
        public Vector3 vec3 => new Vector3(x, y, z);
    }

    /// <summary>Eases out (quadratic) from start to end over the duration in game time.</summary>
    public class GTweener
    {
        internal Vector3 start, end;
        internal float duration, elapsed;
        internal Action<GTweener> apply;
        bool killed;
        GTweenCallback1 onUpdate;
        GTweenCallback onComplete;
        public TweenValue value { get; } = new TweenValue();

        public GTweener OnUpdate(GTweenCallback1 callback)
        {
            onUpdate = callback;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            onComplete = callback;
            return this;
        }

        public void Kill() => killed = true;

        internal bool Tick(float dt)
        {
            if (killed)
            {
                return false;
            }
            elapsed += dt;
            float t = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
            Vector3 v = Vector3.Lerp(start, end, t * (2 - t));
            value.x = v.x;
            value.y = v.y;
            value.z = v.z;
            apply?.Invoke(this);
            onUpdate?.Invoke(this);
            if (t < 1)
            {
                return true;
            }
            killed = true;
            onComplete?.Invoke();
            return false;
        }
    }

    public static class GTween
    {
        public static GTweener To(float startValue, float endValue, float duration) => To(new Vector3(startValue, 0, 0), new Vector3(endValue, 0, 0), duration);
        public static GTweener To(Vector2 startValue, Vector2 endValue, float duration) => To((Vector3)startValue, (Vector3)endValue, duration);

        public static GTweener To(Vector3 startValue, Vector3 endValue, float duration)
        {
            var t = new GTweener { start = startValue, end = endValue, duration = duration };
            Stage.inst.tweens.Add(t);
            return t;
        }

        public static GTweener DelayedCall(float delay) => To(Vector3.zero, Vector3.zero, delay);
    }
}
