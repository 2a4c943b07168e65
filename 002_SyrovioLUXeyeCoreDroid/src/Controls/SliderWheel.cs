/*
 * Circular dial control: the user drags a ball around a ring to pick a clamped integer value, and
 * an optional center button can be tapped. It is built on a square layout. The constructor creates
 * the child views, then sets ControlType, which chooses which views are visible and loads the skin
 * images that sizing and button handling read later. OnTouchEvent sorts each touch into the
 * button, the ring or neither. Ring drags turn the touch angle into a value, InternalSetValue
 * clamps it and moves the ball and texts, and OnValueChanged is raised. Size changes rescale the
 * ball and button against the ring image's native width.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Controls.SliderWheel;
using Syrovio.LUXeye.Core.Droid.Services;
using Syrovio.LUXeye.Core.Utils;
using Splat;
using Color = Android.Graphics.Color;
using PointF = Android.Graphics.PointF;
using Object = Java.Lang.Object;

namespace Syrovio.LUXeye.Core.Droid.Controls
{
    public class SliderWheel : SquareLayout
    {
        private int _ballWidth;
        private SliderWheelType _controlType;
        private int _controlWidth;
        /// <summary>
        /// Angle of the latest touch around the control center; it is recomputed on every touch
        /// event and set to -1 on release.
        /// </summary>
        private int _currentAngle;
        private PointF _currentPosition;
        /// <summary>
        /// True from touch-down to touch-up on the control. While it is set, outside writes to
        /// Value are ignored and the center button stays hidden.
        /// </summary>
        private bool _dragging;
        private bool _isButtonVisible;
        private bool _isChecked;
        /// <summary>
        /// Area the current gesture latched onto; moves change the value only once this is
        /// SliderArea.
        /// </summary>
        private Area _previousArea = Area.NoKnownArea;
        /// <summary>
        /// Scaled pixel width of the center button, also used as the inner edge of the ring's touch
        /// band and in placing the ball.
        /// </summary>
        private int _onoffButtonWidth;
        private SliderWheelSkin _skin;
        /// <summary>
        /// Starts at -1 so the first InternalSetValue from Initialize never takes the equal-value
        /// early return.
        /// </summary>
        private int _value = -1;

        public SliderWheel(Context context, SliderWheelType controlType = SliderWheelType.OnOffSlider)
            : base(context)
        {
            // Initialize must run first: the ControlType setter changes the visibility of views
            // Initialize creates and loads _skin, which IsChecked, the button handlers and
            // ChangeSize all read.
            Initialize();
            ControlType = controlType;
        }

        private ImageView SliderImageView { get; set; }
        public RelativeLayout CenterButtonLayout { get; set; }
        private RelativeLayout StatusBallLayout { get; set; }
        public ImageView StatusBallImage { get; set; }
        private ImageView OnOffButtonImageView { get; set; }
        private TextView BallStatusText { get; set; }
        private TextView CenterButtonText { get; set; }
        private TextView CenterStatusText { get; set; }

        public bool NeedSave { get; set; }

        public int Value
        {
            get { return _value; }
            set
            {
                // Writes arriving mid-drag are dropped, so a value pushed from outside cannot pull
                // the ball away from the finger; a dropped write is not applied after release.
                if (!_dragging) InternalSetValue(value);
            }
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Reads _skin, so this only works once ControlType has been assigned, which the
                // constructor does.
                OnOffButtonImageView.SetImageDrawable(
                    value ? _skin.MiddleButtonCheckedImage.ToNative() : _skin.MiddleButtonUncheckedImage.ToNative());
            }
        }

        public string Text
        {
            get { return CenterButtonText.Text; }
            set { CenterButtonText.Text = value; }
        }

        public bool IsButtonVisible
        {
            get { return _isButtonVisible; }
            set
            {
                _isButtonVisible = value;
                UpdateControlType();
            }
        }

        public SliderWheelType ControlType
        {
            get { return _controlType; }
            set
            {
                _controlType = value;
                UpdateControlType();
                // Every ControlType change reloads all skin images and puts the center button back
                // on its unchecked image, whatever IsChecked holds.
                UpdateSkin();
            }
        }

        public event EventHandler OnValueChanged;
        public event EventHandler OnButtonClicked;

        public void InternalSetValue(int value)
        {
            // The equality test uses the raw argument before clamping. With MinValue 0 and
            // MaxValue 100, setting 150 twice stores 100 and redraws both times. If MaxValue is
            // below MinValue, the outer Math.Max makes MinValue win.
            if (_value == value)
                return;
            _value = Math.Max(Math.Min(value, MaxValue), MinValue);

            // Only the wheel types draw a ring and text; OnOff keeps the value without
            // updating any view.
            if (ControlType == SliderWheelType.OnOffSlider ||
                ControlType == SliderWheelType.Slider ||
                ControlType == SliderWheelType.SaveSlider)
            {
                UpdateSlider();
                UpdateText();
            }
        }

        private void UpdateControlType()
        {
            switch (ControlType)
            {
                case SliderWheelType.SaveSlider:
                    // The button shows only when IsButtonVisible is set and no drag is running,
                    // and the status text is then its exact opposite, so only one center label is
                    // visible at a time.
                    CenterButtonLayout.Visibility = IsButtonVisible && !_dragging
                        ? ViewStates.Visible
                        : ViewStates.Invisible;
                    OnOffButtonImageView.Visibility = ViewStates.Visible;
                    CenterButtonText.Visibility = ViewStates.Visible;
                    StatusBallLayout.Visibility = ViewStates.Visible;
                    BallStatusText.Visibility = ViewStates.Visible;
                    SliderImageView.Visibility = ViewStates.Visible;
                    CenterStatusText.Visibility = CenterButtonLayout.Visibility == ViewStates.Visible
                        ? ViewStates.Invisible
                        : ViewStates.Visible;
                    break;
                case SliderWheelType.OnOffSlider:
                    CenterButtonLayout.Visibility = IsButtonVisible && !_dragging
                        ? ViewStates.Visible
                        : ViewStates.Invisible;
                    OnOffButtonImageView.Visibility = ViewStates.Visible;
                    CenterButtonText.Visibility = ViewStates.Visible;
                    SliderImageView.Visibility = ViewStates.Visible;
                    StatusBallLayout.Visibility = ViewStates.Visible;
                    BallStatusText.Visibility = ViewStates.Visible;
                    CenterStatusText.Visibility = CenterButtonLayout.Visibility == ViewStates.Visible
                        ? ViewStates.Invisible
                        : ViewStates.Visible;
                    break;
                case SliderWheelType.Slider:
                    // Slider does not touch the on/off image or button text, since their
                    // parent layout is already hidden.
                    CenterButtonLayout.Visibility = ViewStates.Invisible;
                    SliderImageView.Visibility = ViewStates.Visible;
                    StatusBallLayout.Visibility = ViewStates.Visible;
                    BallStatusText.Visibility = ViewStates.Visible;
                    CenterStatusText.Visibility = ViewStates.Visible;
                    break;

                // CenterButtonLayout is always visible here, so the ternary below always hides
                // CenterStatusText.
                case SliderWheelType.OnOff:
                    CenterButtonLayout.Visibility = ViewStates.Visible;
                    OnOffButtonImageView.Visibility = ViewStates.Visible;
                    CenterButtonText.Visibility = ViewStates.Visible;
                    SliderImageView.Visibility = ViewStates.Invisible;
                    StatusBallLayout.Visibility = ViewStates.Invisible;
                    BallStatusText.Visibility = ViewStates.Invisible;
                    CenterStatusText.Visibility = CenterButtonLayout.Visibility == ViewStates.Visible
                        ? ViewStates.Invisible
                        : ViewStates.Visible;
                    break;
            }
        }

        private void Initialize()
        {
            // -1 and -2 are Android's MatchParent and WrapContent. Children are added bottom to
            // top, so the ring image is drawn first and the status ball last, above everything.
            SliderImageView = new ImageView(Context) { LayoutParameters = new LayoutParams(-1, -1) };
            SliderImageView.SetScaleType(ImageView.ScaleType.FitXy);
            this.AddView(SliderImageView);

            CenterStatusText = new TextView(Context);
            CenterStatusText.SetTextSize(ComplexUnitType.Sp, 35);
            CenterStatusText.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.SliderTextColor)));
            var centerStatusTextParams = new LayoutParams(-2, -2);
            centerStatusTextParams.AddRule(LayoutRules.CenterInParent);
            CenterStatusText.LayoutParameters = centerStatusTextParams;
            this.AddView(CenterStatusText);

            CenterButtonLayout = new RelativeLayout(Context);

            OnOffButtonImageView = new ImageView(Context) { ContentDescription = "OnOffButton" };
            OnOffButtonImageView.Clickable = true;
            OnOffButtonImageView.SetScaleType(ImageView.ScaleType.FitCenter);
            var onOffButtonImageViewParams = new LayoutParams(-2, -2);
            onOffButtonImageViewParams.AddRule(LayoutRules.CenterInParent);
            OnOffButtonImageView.LayoutParameters = onOffButtonImageViewParams;
            // Pressed, released and click behavior all come from this Touch handler rather than a
            // Click handler.
            OnOffButtonImageView.Touch += OnOffButtonImageViewOnTouch;
            CenterButtonLayout.AddView(OnOffButtonImageView);

            CenterButtonText = new TextView(Context);
            CenterButtonText.SetTextSize(ComplexUnitType.Sp, 25);
            CenterButtonText.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.SliderTextColor)));
            centerStatusTextParams = new LayoutParams(-2, -2);
            centerStatusTextParams.AddRule(LayoutRules.CenterInParent);
            CenterButtonText.LayoutParameters = centerStatusTextParams;
            CenterButtonLayout.AddView(CenterButtonText);

            onOffButtonImageViewParams = new LayoutParams(-2, -2);
            onOffButtonImageViewParams.AddRule(LayoutRules.CenterInParent);
            // The wrapper is centered in the wheel; ChangeSize later scales it as a whole through
            // ScaleX and ScaleY.
            CenterButtonLayout.LayoutParameters = onOffButtonImageViewParams;

            this.AddView(CenterButtonLayout);

            // The ball layout has no position rules, so it sits at the top-left corner.
            // UpdateSlider moves it with translations measured from that corner, and ChangeSize
            // sets its size.
            StatusBallLayout = new RelativeLayout(Context);

            StatusBallImage = new ImageView(Context) {LayoutParameters = new LayoutParams(-1, -1)};
            StatusBallImage.SetScaleType(ImageView.ScaleType.FitXy);
            StatusBallLayout.AddView(StatusBallImage);

            BallStatusText = new TextView(Context);
            BallStatusText.SetTextSize(ComplexUnitType.Sp, 11);
            BallStatusText.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.SliderTextColor)));
            centerStatusTextParams = new LayoutParams(-2, -2);
            centerStatusTextParams.AddRule(LayoutRules.CenterInParent);
            BallStatusText.LayoutParameters = centerStatusTextParams;
            StatusBallLayout.AddView(BallStatusText);

            this.AddView(StatusBallLayout);

            // Runs the value path once so the texts and ball start at MinValue; with MinValue and
            // MaxValue both still 0 this stores 0.
            InternalSetValue(MinValue);
        }

        private void UpdateSkin()
        {
            // Every later ToNative call in this class reads the skin chosen here.
            _skin = SliderWheelUtils.GetSliderWheelSkin(ControlType);
            SliderImageView.SetImageDrawable(_skin.SliderBkImage.ToNative());
            OnOffButtonImageView.SetImageDrawable(_skin.MiddleButtonUncheckedImage.ToNative());
            StatusBallImage.SetImageDrawable(_skin.StatusBallImage.ToNative());
        }

        private void OnOffButtonImageViewOnTouch(object sender, TouchEventArgs touchEventArgs)
        {
            // Down shows the pressed image. Up restores the checked or unchecked image and then
            // raises OnButtonClicked, so a click is reported on release. Other actions leave the
            // image as it is.
            if (touchEventArgs.Event.Action == MotionEventActions.Down)
            {
                OnMiddleButtonDown();
            }
            else if (touchEventArgs.Event.Action == MotionEventActions.Up)
            {
                OnMiddleButtonUp();
            }
        }

        private void OnMiddleButtonUp()
        {
            OnOffButtonImageView.SetImageDrawable(IsChecked ? _skin.MiddleButtonCheckedImage.ToNative() : _skin.MiddleButtonUncheckedImage.ToNative());
            if (OnButtonClicked != null) OnButtonClicked(this, new EventArgs());
        }

        private void OnMiddleButtonDown()
        {
            OnOffButtonImageView.SetImageDrawable(_skin.MiddleButtonPressedImage.ToNative());
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // Coordinates come from the pointer at ActionIndex, and the angle is measured around
            // Center, the midpoint of this square view.
            int intex = motionEvent.ActionIndex;
            float x = motionEvent.GetX(intex);
            float y = motionEvent.GetY(intex);

            _currentPosition = new PointF(x, y);
            _currentAngle = (int) SliderWheelUtils.GetTouchDegrees(x, y, Center.X, Center.Y, true);
            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    // Turns the tab swipe gesture off for the whole drag so movement on the wheel
                    // does not change tabs; the Up branch turns it back on.
                    TabGestureService tabGestureService = Mvx.Resolve<TabGestureService>();
                    tabGestureService.SetGestureEnabled(false);
                    _dragging = true;
                    Area curArea = GetCurrentArea();
                    // Hiding the button lets the status text take its place while dragging.
                    if (ControlType == SliderWheelType.OnOffSlider || ControlType == SliderWheelType.SaveSlider)
                    {
                        CenterButtonLayout.Visibility = ViewStates.Invisible;
                        CenterStatusText.Visibility = CenterButtonLayout.Visibility == ViewStates.Invisible
                            ? ViewStates.Visible
                            : ViewStates.Invisible;
                    }

                    // A press that lands on the ring jumps straight to that angle, without the
                    // 60-unit limit applied to moves.
                    if (curArea == Area.SliderArea)
                        UpdateValueFromSlider(_currentAngle);
                    _previousArea = curArea;
                    break;
                case MotionEventActions.Move:
                    Area currentArea = GetCurrentArea();
                    // A drag that starts outside the ring latches onto SliderArea on its first
                    // move into the ring but changes no value on that move. Once latched, moves
                    // keep updating even if the finger leaves the ring, because only _previousArea
                    // is checked. A drag that starts on the button never changes the value.
                    if (_previousArea == Area.NoKnownArea && currentArea == Area.SliderArea)
                    {
                        _previousArea = currentArea;
                    }
                    else if (_previousArea == Area.SliderArea)
                        UpdateValueFromSlider(_currentAngle, true);
                    break;
                case MotionEventActions.Up:
                    // Release clears the latch and the drag flag; the button comes back only if
                    // IsButtonVisible is set.
                    _previousArea = Area.NoKnownArea;
                    _currentAngle = -1;
                    _dragging = false;

                    if (ControlType == SliderWheelType.OnOffSlider || ControlType == SliderWheelType.SaveSlider)
                    {
                        CenterButtonLayout.Visibility = IsButtonVisible ? ViewStates.Visible : ViewStates.Invisible;
                        CenterStatusText.Visibility = CenterButtonLayout.Visibility == ViewStates.Invisible
                            ? ViewStates.Visible
                            : ViewStates.Invisible;
                    }

                    tabGestureService = Mvx.Resolve<TabGestureService>();
                    tabGestureService.SetGestureEnabled(true);
                    break;
            }
            // Returning true for every action keeps this view receiving the rest of the gesture.
            return true;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // ChangeSize is public, so callers can also rerun the sizing with explicit dimensions.
            ChangeSize(w, h, oldw, oldh);
            base.OnSizeChanged(w, h, oldw, oldh);
        }

        public void ChangeSize(int w, int h, int oldw, int oldh)
        {
            // Scale maps the ring image's native width onto the control width. For example, w 600
            // with a 300-pixel ring image gives 2.0, so a 40-pixel ball image becomes 80 pixels.
            double scale = w / (_skin.SliderBkImage.ToNative().IntrinsicWidth * 1.0);
            _controlWidth = w;
            _ballWidth = (int) (_skin.StatusBallImage.ToNative().IntrinsicWidth * scale);
            _onoffButtonWidth = (int)(_skin.MiddleButtonCheckedImage.ToNative().IntrinsicWidth * scale);
            CenterButtonLayout.ScaleX = (float)scale;
            CenterButtonLayout.ScaleY = (float)scale;

            StatusBallLayout.LayoutParameters.Width = _ballWidth;
            StatusBallLayout.LayoutParameters.Height = _ballWidth;

            // Puts the ball back on the ring at the new radius.
            UpdateSlider();
        }

        private Area GetCurrentArea()
        {
            double distance = SliderWheelUtils.GetDistanceBetweenPoints(_currentPosition.X,
                _currentPosition.Y, Center.X, Center.Y);

            if (ControlType == SliderWheelType.OnOff ||
                    ControlType == SliderWheelType.OnOffSlider ||
                    ControlType == SliderWheelType.SaveSlider)
            {
                // Half the scaled button width is the hit radius, applied whether or not the
                // button is visible. In OnOffSlider with the button hidden, a center press is
                // still ButtonArea and never moves the value.
                if (_onoffButtonWidth / 2 >= distance)
                    return Area.ButtonArea;
            }

            if (ControlType == SliderWheelType.OnOffSlider ||
                ControlType == SliderWheelType.Slider ||
                ControlType == SliderWheelType.SaveSlider)
            {
                // The ring band lies between the button radius and the outer radius. For example,
                // an angle 10 degrees before StartAngle maps to 350 and counts only if SliderAngle
                // is above 350.
                if (_controlWidth / 2 >= distance && _onoffButtonWidth / 2 <= distance)
                {
                    // The ring covers 329 degrees starting at 196; moving the angle to that start
                    // and wrapping with +360 and %360 leaves the 31 degree gap as NoKnownArea.
                    if (((_currentAngle - SliderWheelConsts.StartAngle + 360) % 360) < SliderWheelConsts.SliderAngle)
                        return Area.SliderArea;
                    else
                        return Area.NoKnownArea;
                }
            }
            // For OnOff, every point off the button ends here, as does any point outside the
            // control's circle.
            return Area.NoKnownArea;
        }

        private void UpdateValueFromSlider(int angle, bool limit = false)
        {
            // Conversion uses the SliderWheelConsts bounds, not the MinValue and MaxValue
            // properties; InternalSetValue then clamps the result to the properties.
            int value = SliderWheelUtils.SliderAngleToValue(angle, SliderWheelConsts.StartAngle, SliderWheelConsts.SliderAngle,
                SliderWheelConsts.MinValue, SliderWheelConsts.MaxValue, SliderWheelConsts.Clockwise);
            // With limit on, a move whose value is more than 60 units from the current Value is
            // dropped, so the value follows only gradual movement between successive moves.
            if (limit && Math.Abs(Value - value) > 60) return;
            InternalSetValue(value);

            // Raised for every ring touch that gets this far, even when InternalSetValue left the
            // value unchanged.
            if (OnValueChanged != null)
                OnValueChanged(this, EventArgs.Empty);
        }

        private void UpdateSlider()
        {
            int angle = SliderWheelUtils.ValueToSliderAngle(Value, SliderWheelConsts.StartAngle, SliderWheelConsts.SliderAngle,
                SliderWheelConsts.MinValue, SliderWheelConsts.MaxValue, SliderWheelConsts.Clockwise);

            int centerX = Width / 2;
            // Degrees to radians, plus a quarter turn so that slider angle 0 points up after the
            // mirroring below.
            double radiansAngle = angle * Math.PI / 180 + Math.PI / 2;

            // temp is a quarter of the gap between control and button widths, so the radius
            // Width/2 - temp equals (Width + buttonWidth)/4, midway between the button edge and
            // the outer edge. For example, Width 600 and button 200 give temp 100 and radius 200.
            int temp = (Width - _onoffButtonWidth)/4;
            double x = Math.Cos(radiansAngle) * (Width / 2 - temp);
            double y = Math.Sin(radiansAngle) * (Width / 2 - temp);

            
            // Subtracting from the center mirrors both axes, so angle 0 puts the ball straight
            // above the center. Half the ball width is removed to center the ball on that point,
            // and centerX serves both axes because the view is square.
            StatusBallLayout.TranslationX = centerX - (float)x - _ballWidth / 2;
            StatusBallLayout.TranslationY = centerX - (float)y - _ballWidth / 2;
        }

        private void UpdateText()
        {
            // The ball label is always the number with a percent sign, e.g. 37%. The center label
            // shows MIN or MAX at the property bounds.
            if (BallStatusText != null) BallStatusText.Text = Value + "%";
            if (CenterStatusText == null)
                return;
            if (Value == MinValue)
                CenterStatusText.Text = "MIN";
            else if (Value == MaxValue)
                CenterStatusText.Text = "MAX";
            else
                CenterStatusText.Text = Value + "%";
        }
    }
}
