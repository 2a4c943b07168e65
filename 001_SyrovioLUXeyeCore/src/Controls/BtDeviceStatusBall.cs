/*
 * Shows a small indicator for a Bluetooth device status: a connected image, a not-connected image,
 * a spinner or a blinking image. All four sit in one grid cell, so visibility alone decides what
 * is seen. Each change of the bindable BtDeviceStatus runs UpdateState on the main thread, which
 * switches visibility and starts or stops the blink loop. The blink loop is an async fade cycle
 * controlled by the CancellationTokenSource held in _tokenSource.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class BtDeviceStatusBall : ContentView
    {
        /// <summary>
        /// The propertyChanged callback does not run for the Disconnected default, only when a
        /// different value is set.
        /// </summary>
        public static readonly BindableProperty BtDeviceStatusProperty = BindableProperty.Create("BtDeviceStatus",
            typeof (BtDeviceStatus), typeof (BtDeviceStatusBall), defaultBindingMode: BindingMode.OneWay,
            defaultValue: BtDeviceStatus.Disconnected,
            propertyChanged: (bindable, value, newValue) =>
            {
                var ball = (BtDeviceStatusBall) bindable;
                ball.UpdateState();
            });

        private readonly ActivityIndicator _activityIndicator;
        private readonly Grid _grid;
        private readonly Image _imageBlinkingOn;
        private readonly Image _imageConnected;
        private readonly Image _imageNotConnected;

        /// <summary>
        /// Non-null only while a blink run is active. StopBlinking clears it, and the run itself
        /// disposes it.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public BtDeviceStatusBall()
        {
            _grid = new Grid
            {
                HeightRequest = 16f,
                WidthRequest = 16f
            };

            _imageConnected = new Image
            {
                Source = "connected.png",
                HeightRequest = 16f,
                BackgroundColor = Color.Transparent
            };

            _imageNotConnected = new Image
            {
                Source = "notconnected.png",
                HeightRequest = 16f,
                BackgroundColor = Color.Transparent
            };

            _imageBlinkingOn = new Image
            {
                Source = "blinkon.png",
                HeightRequest = 16f,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };

            _activityIndicator = new ActivityIndicator
            {
                HeightRequest = 16f,
                Color = Styles.ActivityIndicatorColor
            };

            // All four children use cell 0,0, so they overlap, and the last one added draws on
            // top.
            _grid.Children.Add(_imageConnected, 0, 0);
            _grid.Children.Add(_imageNotConnected, 0, 0);
            _grid.Children.Add(_imageBlinkingOn, 0, 0);
            _grid.Children.Add(_activityIndicator, 0, 0);

            Content = _grid;
        }

        public BtDeviceStatus Status { get; set; }

        public BtDeviceStatus BtDeviceStatus
        {
            get { return (BtDeviceStatus) GetValue(BtDeviceStatusProperty); }
            set { SetValue(BtDeviceStatusProperty, value); }
        }

        private void UpdateState()
        {
            // Visual changes are posted to the main thread, so the status may be set from any
            // thread. The update then happens after the setter has returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (BtDeviceStatus)
                {
                    case BtDeviceStatus.Connected:
                        _imageConnected.IsVisible = true;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StopBlinking();
                        break;
                    case BtDeviceStatus.Disconnected:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = true;
                        _activityIndicator.IsRunning = false;
                        StopBlinking();
                        break;
                    // All three transitional states show the same spinner.
                    case BtDeviceStatus.Connecting:
                    case BtDeviceStatus.Disconnecting:
                    case BtDeviceStatus.Busy:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = true;
                        StopBlinking();
                        break;
                    case BtDeviceStatus.Blinking:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StartBlinking();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        private void StartBlinking()
        {
            // Each blink run gets its own token source so a later StopBlinking can end it; a run
            // still going is ended first, so only one loop fades the image.
            StopBlinking();
            _tokenSource = new CancellationTokenSource();
            Blink(_tokenSource);
        }

        private void StopBlinking()
        {
            if (_tokenSource != null)
            {
                // The field is cleared before Cancel, so a StartBlinking right after gets a fresh
                // source. This one is left for the ending run to dispose.
                var actual = _tokenSource;

                _tokenSource = null;
                actual.Cancel();
            }
        }

        private async void Blink(CancellationTokenSource tokenSource)
        {
            _imageBlinkingOn.IsVisible = true;

            var on = true;
            // Cancellation is checked only between fades, so a stop takes effect after the current
            // 500 ms fade finishes. A fade to 0 and back to 1 makes one second of blinking.
            while (!tokenSource.IsCancellationRequested)
            {
                // ConfigureAwait(true) keeps the continuation on the UI context, so the visibility
                // change after the loop also runs on the main thread.
                await _imageBlinkingOn.FadeTo(on ? 0 : 1, 500).ConfigureAwait(true);
                on = !on;
            }

            _imageBlinkingOn.IsVisible = false;

            // The run owns its source once the loop ends, because StopBlinking has already dropped
            // its reference.
            tokenSource.Dispose();
        }
    }
}
