/*
 * Sets the tapped setup as the view model's CurrentSetup.
 */
using System;
using BrilaRo.Models;
using BrilaRo.ViewModels;
using Xamarin.Forms;

namespace BrilaRo.Views
{
    public partial class ToolsPage : ContentView
    {
        public ToolsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tapped view's BindingContext must be a SelectableToolSetup, such as a bound list
        /// item, or the cast throws.
        /// </summary>
        private void OnSetupTapped(object sender, EventArgs e)
        {
            ((ToolsPageViewModel)BindingContext).CurrentSetup = (SelectableToolSetup)((View)sender).BindingContext;
        }
    }
}
