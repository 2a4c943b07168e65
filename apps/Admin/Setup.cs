/*
 * Android setup of the Admin app: DroidSetup, given the app context and AppType.Admin.
 */
using Android.Content;
using Syrovio.LUXeye.Core.Contracts;
using Syrovio.LUXeye.Core.Droid;

namespace Syrovio.LUXeye.Admin
{
    public class Setup : DroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext, AppType.Admin)
        {
        }
    }
}
