// Stand-in for Xamarin.Forms.Platform.Android's renderer bases: a renderer holds its Forms
// element and its native control, hears the element's property changes, and the text renderers
// keep their control's text in step with the element. Nothing is drawn.
using System;
using System.ComponentModel;
using global::Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    using EditText = global::Android.Widget.EditText;
    using ListView = global::Android.Widget.ListView;

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
        {
            // Each channel is clamped to 0..1 and rounded, so 0.5 gives 128; Xamarin.Forms
            // truncates 255 times the channel to a byte, giving 127, and does not clamp.
            return global::Android.Graphics.Color.Argb32(Channel(color.A), Channel(color.R), Channel(color.G), Channel(color.B));
        }

        static int Channel(double value) => (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup
        where TView : View where TNativeView : global::Android.Views.View
    {
        [Obsolete("Use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : base(Forms.Context)
        {
        }

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// Gives the renderer its element: the renderer then hears the element's property
        /// changes and OnElementChanged runs.
        /// </summary>
        public void SetElement(TView element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, element));
            if (element != null)
                Forms.SendViewInitialized(element, this);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            RemoveAllViews();
            AddView(control);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    /// <summary>Shows the text of an entry or an editor in an EditText.</summary>
    public abstract class InputViewRenderer<TView> : ViewRenderer<TView, EditText> where TView : InputView
    {
        protected InputViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use the constructor with a Context instead.")]
        protected InputViewRenderer()
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(CreateNativeControl());
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Text goes only from element to control here; the Forms entry and editor renderers
            // also write the user's edits back to the element.
            if (e.PropertyName == InputView.TextProperty.PropertyName && Control.Text != Element.Text)
                Control.Text = Element.Text;
        }
    }

    public class EntryRenderer : InputViewRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use EntryRenderer(Context) instead.")]
        public EntryRenderer()
        {
        }
    }

    public class EditorRenderer : InputViewRenderer<Editor>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use EditorRenderer(Context) instead.")]
        public EditorRenderer()
        {
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use PickerRenderer(Context) instead.")]
        public PickerRenderer()
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // The control is left empty here; the Forms picker renderer shows the selected item in
            // it and opens a choice dialog on tap.
            if (Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    public class TableViewModelRenderer : Java.Lang.Object
    {
        public TableViewModelRenderer(Context context, ListView listView, TableView view)
        {
            Context = context;
            ListView = listView;
            View = view;
        }

        public Context Context { get; }

        public ListView ListView { get; }

        public TableView View { get; }
    }

    public class TableViewRenderer : ViewRenderer<TableView, ListView>
    {
        public TableViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use TableViewRenderer(Context) instead.")]
        public TableViewRenderer()
        {
        }

        public TableViewModelRenderer ModelRenderer { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
                SetNativeControl(new ListView(Context));
            // This model renderer only holds its arguments; in Forms it becomes the list view's
            // adapter and fills it with the table's cells.
            if (e.NewElement != null)
                ModelRenderer = GetModelRenderer(Control, e.NewElement);
        }

        protected virtual TableViewModelRenderer GetModelRenderer(ListView listView, TableView view)
        {
            return new TableViewModelRenderer(Context, listView, view);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public abstract class ViewRenderer<TView, TNativeView> : Android.ViewRenderer<TView, TNativeView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use ViewRenderer(Context) instead.")]
        protected ViewRenderer()
        {
        }
    }
}
