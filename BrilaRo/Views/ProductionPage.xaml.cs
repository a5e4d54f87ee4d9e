/*
 * Forwards taps on the step-back and step-forward controls to the view model's GoToPreviousStep
 * and GoToNextStep.
 */
using System;
using BrilaRo.ViewModels;
using Xamarin.Forms;

namespace BrilaRo.Views
{
    public partial class ProductionPage : ContentView
    {
        public ProductionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must be a ProductionPageViewModel, or the cast throws on tap.
        /// </summary>
        private void OnStepBackwardTapped(object sender, EventArgs e)
        {
            ((ProductionPageViewModel)BindingContext).GoToPreviousStep();
        }

        private void OnStepForwardTapped(object sender, EventArgs e)
        {
            ((ProductionPageViewModel)BindingContext).GoToNextStep();
        }
    }
}
