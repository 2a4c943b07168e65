using System;
using Syrovio.LUXeye.Core.Contracts;

namespace Syrovio.LUXeye.Core.ViewModels
{
    /// <summary>
    /// Names the app editions (AppType) a view model is meant for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PermissionAttribute : Attribute
    {
        public PermissionAttribute(params AppType[] appTypes)
        {
            AppTypes = appTypes;
        }

        public AppType[] AppTypes { get; }
    }
}
