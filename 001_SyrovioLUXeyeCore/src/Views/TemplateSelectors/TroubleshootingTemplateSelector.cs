using System;
using System.Collections.Generic;
using Syrovio.LUXeye.Core.Controls;

using Xamarin.Forms;
using Syrovio.LUXeye.Core.ViewModels;
using Syrovio.LUXeye.Core.Views;

namespace Syrovio.LUXeye.Core.Views.TemplateSelectors
{
    /// <summary>
    /// Troubleshooting template selector for troubleshooting template views.
    /// </summary>
    public class TroubleshootingTemplateSelector : ITemplateSelector
    {
        /// <summary>
        /// Gets the template.
        /// </summary>
        /// <returns>The template.</returns>
        /// <param name="getType">Get type.</param>
        public DataTemplate GetTemplate(Type getType)
        {
            // Lookup matches the exact runtime type only, so a subclass of a mapped view model
            // gets null, and a null type makes ContainsKey throw.
            if (!Templates.ContainsKey(getType))
            {
                return null;
            }
            else
            {
                // A new DataTemplate is built on every call; it creates the mapped view type for
                // each item.
                return new DataTemplate(Templates[getType]);   
            }
        }

        /// <summary>
        /// The templates.
        /// </summary>
        private static readonly Dictionary<Type, Type> Templates = new Dictionary<Type, Type> { 
            { typeof(PalceHolderViewModel), typeof(DebugView) }, 

        };
    }
}
