/*
 * Queues an action on the UI thread through Xamarin.Forms' Device.BeginInvokeOnMainThread, without
 * waiting for it to run.
 */
using System;
using Syrovio.LUXeye.Core.Contracts;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Services
{
    public class PlatformSpecificCalls : IPlatformSpecificCalls
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
