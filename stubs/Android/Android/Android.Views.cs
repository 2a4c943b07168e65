// Stand-in for Mono.Android's Android.Views: views and view groups (a plain tree with sizes,
// visibility and touch events, nothing drawn), windows, motion events and the layout inflater,
// which builds views from the app's layout files (Resources/layout/NAME.xml).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    [Flags]
    public enum GravityFlags
    {
        Right = 5,
        End = 8388613
    }

    public enum TextAlignment
    {
        Inherit = 0,
        ViewEnd = 6
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float _x;
        readonly float _y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        public int ActionIndex => 0;

        /// <summary>
        /// The pointer index is ignored because the event holds a single pointer; Android's
        /// MotionEvent can carry several.
        /// </summary>
        public float GetX(int pointerIndex) => _x;

        public float GetY(int pointerIndex) => _y;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        protected View(IntPtr javaReference, Runtime.JniHandleOwnership transfer)
        {
        }

        public Context Context { get; }

        /// <summary>
        /// Starts at 0 here, while Android views start with no id, which is -1.
        /// </summary>
        public int Id { get; set; }

        public string ContentDescription { get; set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public ViewGroup Parent { get; internal set; }

        public Drawable Background { get; set; }

        /// <summary>
        /// Starts true here; a plain Android view is not focusable by default.
        /// </summary>
        public bool Focusable { get; set; } = true;

        public bool Clickable { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public float ScaleX { get; set; } = 1;

        public float ScaleY { get; set; } = 1;

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler Click;

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// Places the view; a new size is reported through OnSizeChanged.
        /// </summary>
        public void Layout(int left, int top, int right, int bottom)
        {
            int oldWidth = Width, oldHeight = Height;
            Width = right - left;
            Height = bottom - top;
            if (Width != oldWidth || Height != oldHeight)
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
        }

        /// <summary>
        /// Touch listeners come first; an event they leave unhandled goes to OnTouchEvent.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            if (Touch != null)
            {
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Always false here, so a touch never clicks; on Android a clickable view consumes the
        /// touch and performs a click when the finger lifts inside it.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Takes the spec's size in every mode; Android's default measure gives the suggested
            // minimum size when the mode is Unspecified.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// A child that already has a parent is added anyway here; Android throws
        /// IllegalStateException.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }

        public override View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new Widget.FrameLayout(context);
            Content = new Widget.FrameLayout(context) { Id = Resource.Id.Content };
            DecorView.AddView(Content);
        }

        public ViewGroup DecorView { get; }

        internal ViewGroup Content { get; }

        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }
    }

    /// <summary>
    /// Builds the views of a layout file: each element becomes the widget of that name
    /// (elements naming no stand-in widget become plain view groups), android:id gives the view
    /// the id of that name from the app's Resource class.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context _context;

        internal LayoutInflater(Context context)
        {
            _context = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = StandIn.Resources.GetName("Layout", resource);
            var document = XDocument.Load(StandIn.Resources.GetFile("layout", name + ".xml"));
            var view = Create(document.Root);
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement element)
        {
            var localName = element.Name.LocalName.Substring(element.Name.LocalName.LastIndexOf('.') + 1);
            var type = typeof(View).Assembly.GetType("Android.Widget." + localName) ?? typeof(View).Assembly.GetType("Android.Views." + localName);
            // An unknown element name falls back to a frame layout here, where Android's inflater
            // throws InflateException.
            if (type == null || !typeof(View).IsAssignableFrom(type))
                type = typeof(Widget.FrameLayout);
            var view = (View)Activator.CreateInstance(type, _context);
            // Only android:id is read; Android also applies the layout size and every other
            // attribute of the element.
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
                view.Id = StandIn.Resources.GetId("Id", id.Substring(id.IndexOf('/') + 1));
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}
