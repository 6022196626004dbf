// Stand-in for the FairyGUI screen library: the UI objects (GObject, GComponent, GButton, GList, ...), Window, GRoot and their events, built from plain XML packages.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);
    public delegate void PlayCompleteCallback();
    public delegate void ListItemRenderer(int index, GObject item);

    public class EventDispatcher { }

    public class InputEvent
    {
        public float x, y;
        public int touchId;
    }

    public class EventContext
    {
        public object sender;
        public string type;
        public object data;

        /// <summary>The start sends a held touch's moves and end to where it began, so nothing more is needed here.</summary>
        public void CaptureTouch() { }
    }

    public class EventListener
    {
        readonly EventDispatcher owner;
        readonly string type;
        EventCallback0 callback0;
        EventCallback1 callback1;

        public EventListener(EventDispatcher owner, string type)
        {
            this.owner = owner;
            this.type = type;
        }

        public void Add(EventCallback0 callback) => callback0 += callback;
        public void Add(EventCallback1 callback) => callback1 += callback;
        public void Set(EventCallback0 callback)
        {
            callback0 = callback;
            callback1 = null;
        }

        public void Call() => Call(null);
        public void Call(object data)
        {
            callback1?.Invoke(new EventContext { sender = owner, type = type, data = data });
            callback0?.Invoke();
        }
    }

    public class GObject : EventDispatcher
    {
        public string name = "";
        public float x, y, z, width, height, rotation, alpha = 1;
        public float scaleX = 1, scaleY = 1;
        public bool visible = true, enabled = true;
        public int sortingOrder;
        public GComponent parent { get; internal set; }
        public bool isDisposed { get; private set; }
        public EventListener onClick, onTouchBegin, onTouchMove, onTouchEnd;
        string _text = "";

        public GObject()
        {
            onClick = new EventListener(this, "onClick");
            onTouchBegin = new EventListener(this, "onTouchBegin");
            onTouchMove = new EventListener(this, "onTouchMove");
            onTouchEnd = new EventListener(this, "onTouchEnd");
        }

        public virtual string text { get => _text; set => _text = value ?? ""; }
        public virtual string icon { get; set; }
        public Vector3 position
        {
            get => new Vector3(x, y, z);
            set { x = value.x; y = value.y; z = value.z; }
        }
        public float actualWidth => width * scaleX;
        public bool onStage => parent is GRoot || parent != null && parent.onStage;

        public void SetXY(float xv, float yv) { x = xv; y = yv; }
        public void SetSize(float w, float h) { width = w; height = h; }
        public void SetScale(float sx, float sy) { scaleX = sx; scaleY = sy; }
        public void MakeFullScreen() => SetSize(GRoot.inst.width, GRoot.inst.height);

        public GButton asButton => this as GButton;
        public GComponent asCom => this as GComponent;
        public GTextField asTextField => this as GTextField;
        public GProgressBar asProgress => this as GProgressBar;
        public GImage asImage => this as GImage;
        public GLoader asLoader => this as GLoader;
        public GList asList => this as GList;

        /// <summary>Leaves the stage; calls on it afterwards stay harmless.</summary>
        public virtual void Dispose()
        {
            parent?.RemoveChild(this);
            isDisposed = true;
        }

        public GTweener TweenMove(Vector2 endValue, float duration)
        {
            GTweener t = GTween.To(new Vector2(x, y), endValue, duration);
            t.apply = tw => SetXY(tw.value.x, tw.value.y);
            return t;
        }

        /// <summary>Reads the attributes present on the object's XML element.</summary>
        internal virtual void Setup(XML xml)
        {
            name = xml.GetAttribute("name", name);
            x = xml.GetFloat("x", x);
            y = xml.GetFloat("y", y);
            width = xml.GetFloat("width", width);
            height = xml.GetFloat("height", height);
            visible = xml.GetAttribute("visible", visible ? "true" : "false") == "true";
            text = xml.GetAttribute("text", text);
            icon = xml.GetAttribute("icon", icon);
        }
    }

    public class GTextField : GObject
    {
        public Color color = Color.black;
    }

    public class GImage : GObject
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class GLoader : GObject
    {
        public string url;
        public override string icon { get => url; set => url = value; }
    }

    public class GProgressBar : GComponent
    {
        public double value, max = 100;

        internal override void Setup(XML xml)
        {
            base.Setup(xml);
            value = xml.GetFloat("value", (float)value);
        }
    }

    public class Transition
    {
        public string name;
        internal float duration;

        /// <summary>
        /// Play only waits out the duration, and nothing on the component changes; FairyGUI
        /// animates the transition's keyframes.
        /// </summary>
        public void Play() => Play(null);

        /// <summary>The callback runs when the duration has passed.</summary>
        public void Play(PlayCompleteCallback onComplete) => GTween.DelayedCall(duration).OnComplete(() => onComplete?.Invoke());
    }

    public class GComponent : GObject
    {
        readonly List<GObject> children = new List<GObject>();
        readonly List<Transition> transitions = new List<Transition>();
        /// <summary>An opaque component takes every touch over its area.</summary>
        public bool opaque;

        public int numChildren => children.Count;
        public GObject GetChildAt(int index) => children[index];
        public GObject GetChild(string childName) => children.FirstOrDefault(c => c.name == childName);
        public Transition GetTransition(string transName) => transitions.FirstOrDefault(t => t.name == transName);

        /// <summary>Children stay in sortingOrder; among equals, the newest is on top.</summary>
        public GObject AddChild(GObject child)
        {
            if (child.isDisposed)
            {
                return child;
            }
            child.parent?.RemoveChild(child);
            int i = children.FindIndex(c => c.sortingOrder > child.sortingOrder);
            children.Insert(i < 0 ? children.Count : i, child);
            child.parent = this;
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            if (children.Remove(child))
            {
                child.parent = null;
            }
            return child;
        }

        public virtual void ConstructFromXML(XML cxml) => Setup(cxml);

        internal override void Setup(XML xml)
        {
            base.Setup(xml);
            opaque = xml.GetAttribute("opaque", opaque ? "true" : "false") == "true";
            foreach (XML e in xml.Elements())
            {
                if (e.name == "transition")
                {
                    transitions.Add(new Transition { name = e.GetAttribute("name"), duration = e.GetFloat("duration", 0) });
                }
                else
                {
                    AddChild(xml.package.Build(e));
                }
            }
        }

        /// <summary>Called each frame while on stage.</summary>
        protected virtual void OnUpdate() { }
        internal void Update() => OnUpdate();
    }

    public enum ButtonMode { Common, Check, Radio }

    public class GButton : GComponent
    {
        public string title = "";
        public bool selected;
        public ButtonMode mode;
        public bool changeStateOnClick = true;
        public float soundVolumeScale = 1;
        public EventListener onChanged;
        string _icon;

        public GButton() { onChanged = new EventListener(this, "onChanged"); }

        public override string text { get => title; set => title = value; }
        public override string icon { get => _icon; set => _icon = value; }

        /// <summary>A tap: a check button toggles and reports onChanged, the click sound plays, then onClick.</summary>
        public void FireClick(bool downEffect, bool clickCall = false)
        {
            if (mode == ButtonMode.Check && changeStateOnClick)
            {
                selected = !selected;
                onChanged.Call();
            }
            if (UIConfig.buttonSound != null)
            {
                Stage.inst.PlayOneShotSound(UIConfig.buttonSound, soundVolumeScale);
            }
            if (clickCall)
            {
                onClick.Call();
            }
        }

        internal override void Setup(XML xml)
        {
            base.Setup(xml);
            title = xml.GetAttribute("title", title);
            mode = xml.GetAttribute("mode") == "check" ? ButtonMode.Check : mode;
        }
    }

    /// <summary>Every row is built from the list's item component and drawn through itemRenderer.</summary>
    public class GList : GComponent
    {
        public string defaultItem;
        public ListItemRenderer itemRenderer;

        /// <summary>
        /// Does nothing here, so each row stays its own child. In FairyGUI it makes the list reuse
        /// a few item objects for the rows in view.
        /// </summary>
        public void SetVirtual() { }

        public int numItems
        {
            get => numChildren;
            set
            {
                while (numChildren > value)
                {
                    RemoveChild(GetChildAt(numChildren - 1));
                }
                while (numChildren < value)
                {
                    AddChild(UIPackage.CreateObjectFromURL(defaultItem));
                }
                RefreshVirtualList();
            }
        }

        public void RefreshVirtualList()
        {
            for (int i = 0; i < numChildren; i++)
            {
                itemRenderer?.Invoke(i, GetChildAt(i));
            }
        }

        internal override void Setup(XML xml)
        {
            base.Setup(xml);
            defaultItem = xml.GetAttribute("item", defaultItem);
        }
    }

    public class Window : GComponent
    {
        GComponent _contentPane;
        bool inited;

        public Window() { MakeFullScreen(); }

        public GComponent contentPane
        {
            get => _contentPane;
            set
            {
                if (_contentPane != null)
                {
                    RemoveChild(_contentPane);
                }
                _contentPane = value;
                AddChild(value);
            }
        }

        public bool isShowing => parent != null;

        /// <summary>OnInit the first time; OnShown each time it comes on stage. Showing a shown window changes nothing.</summary>
        public void Show()
        {
            if (isDisposed || isShowing)
            {
                return;
            }
            if (!inited)
            {
                inited = true;
                OnInit();
            }
            GRoot.inst.AddChild(this);
            OnShown();
        }

        public void Hide()
        {
            if (isShowing)
            {
                parent.RemoveChild(this);
                OnHide();
            }
        }

        public override void Dispose()
        {
            Hide();
            base.Dispose();
        }

        protected virtual void OnInit() { }
        protected virtual void OnShown() { }
        protected virtual void OnHide() { }
    }

    public class GRoot : GComponent
    {
        public static GRoot inst => Stage.inst.root;

        /// <summary>
        /// The stage is fixed at 1080 by 1920 here, whereas FairyGUI takes the screen's size.
        /// </summary>
        public GRoot() { SetSize(1080, 1920); }

        /// <summary>
        /// Returns the point unchanged, whereas FairyGUI converts a screen point into the root's
        /// coordinates.
        /// </summary>
        public Vector2 GlobalToLocal(Vector2 pt) => pt;
        /// <summary>
        /// Does nothing here; in FairyGUI it scales the root so the design resolution fits the
        /// screen.
        /// </summary>
        public void SetContentScaleFactor(int designResolutionX, int designResolutionY, UIContentScaler.ScreenMatchMode screenMatchMode) { }
    }

    public class UIContentScaler
    {
        public enum ScreenMatchMode { MatchWidthOrHeight, MatchWidth, MatchHeight }
    }
}

namespace FairyGUI.Utils
{
    public class XML
    {
        readonly System.Xml.Linq.XElement element;
        internal readonly UIPackage package;

        internal XML(System.Xml.Linq.XElement element, UIPackage package)
        {
            this.element = element;
            this.package = package;
        }

        public string name => element.Name.LocalName;
        public string GetAttribute(string attrName, string defValue = null) => (string)element.Attribute(attrName) ?? defValue;
        public float GetFloat(string attrName, float defValue) =>
            element.Attribute(attrName) is var a && a != null ? float.Parse(a.Value, CultureInfo.InvariantCulture) : defValue;
        public IEnumerable<XML> Elements() => element.Elements().Select(e => new XML(e, package)).ToList();
    }
}
