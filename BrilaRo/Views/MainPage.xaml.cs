/*
 * Switches between six screen views by the view model's Screen value: the constructor maps each
 * AppState to its view, subscribes to Screen changes, and calls ShowScreen once so the starting
 * state shows before any change.
 */
using System.Collections.Generic;
using BrilaRo.Models;
using BrilaRo.ViewModels;
using Xamarin.Forms;

namespace BrilaRo.Views
{
    /// <summary>
    /// Shows the screen of the current app state, with the two bars in every state but pairing.
    /// </summary>
    public partial class MainPage : ContentPage
    {
        private readonly Dictionary<AppState, View> _screens;

        public MainPage()
        {
            InitializeComponent();

            _screens = new Dictionary<AppState, View>
            {
                { AppState.Pairing, Pairing },
                { AppState.Info, Info },
                { AppState.Load, Load },
                { AppState.Tools, Tools },
                { AppState.Setup, Setup },
                { AppState.Production, Production },
            };

            // Requires the XAML to set a MainPageViewModel as BindingContext, else this cast
            // fails.
            var viewModel = (MainPageViewModel)BindingContext;
            viewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(MainPageViewModel.Screen))
                {
                    ShowScreen(viewModel.Screen);
                }
            };
            ShowScreen(viewModel.Screen);
        }

        private void ShowScreen(AppState state)
        {
            foreach (var screen in _screens)
            {
                // Only the matching view stays visible; a state absent from the map hides all of
                // them.
                screen.Value.IsVisible = screen.Key == state;
            }

            TopBar.IsVisible = BottomBar.IsVisible = state != AppState.Pairing;
        }
    }
}
