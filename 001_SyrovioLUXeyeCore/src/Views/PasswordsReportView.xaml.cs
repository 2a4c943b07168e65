/*
 * Code-behind for a Xamarin.Forms view derived from BaseView, whose layout comes from its paired
 * XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
namespace Syrovio.LUXeye.Core.Views {
	using global::Syrovio.LUXeye.Core.Resources;

	using system = System;

	using global::Syrovio.LUXeye.Core.Controls;
	using global::Syrovio.LUXeye.Core.Controls.Cells;
	using global::Syrovio.LUXeye.Core.Converters;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class PasswordsReportView : BaseView {
		public PasswordsReportView() {
			// Builds the XAML-declared elements, so it must run before any of them are used.
			InitializeComponent();
		}
	}
}
