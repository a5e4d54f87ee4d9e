using System;
using BrilaRo.ViewModels;
using Xamarin.Forms;

namespace BrilaRo.Views
{
    public partial class InfoPage : ContentView
    {
        public InfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An edited comment goes to the machine when the operator is done with it.
        /// </summary>
        private void OnCommentCompleted(object sender, EventArgs e)
        {
            ((InfoPageViewModel)BindingContext).SetComment(((Entry)sender).Text);
        }
    }
}
