/*
 * Subclasses pass the app states they are shown in and override only the empty hooks they need.
 * The constructor resolves the shared services once and wires every subscription, so the services
 * must be registered before any view model is built. Each message is first marshalled to the UI
 * thread and only then checked against the mask. A language change takes two routes: every view
 * model announces Translator again so bindings re-read their texts, while OnLanguageChanged runs
 * only when the view model is visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BrilaRo.DataManager;
using BrilaRo.Localization;
using BrilaRo.MachineProxy;
using BrilaRo.Messaging;
using BrilaRo.Models;
using BrilaRo.UiServices;
using Xamarin.Forms;

namespace BrilaRo.ViewModels
{
    /// <summary>
    /// Base of the view models: gives the services and turns MachineProxy's messages into calls of
    /// the virtual hooks, on the UI thread, while the current app state lies in the mask the view
    /// model is shown in. Messages that arrive while hidden are missed, so OnBecameVisible is
    /// called whenever the app changes to a state in the mask.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region Private fields
        private readonly AppState _visibleStates;
        #endregion

        #region Constructor
        protected BaseViewModel(AppState visibleStates)
        {
            _visibleStates = visibleStates;

            MachineProxy = DependencyService.Get<IMachineProxy>();
            DataManager = DependencyService.Get<IDataManager>();
            // This is resolved as the concrete Translator, the type App registers, so view models
            // share the instance whose Culture MachineProxy sets.
            Translator = DependencyService.Get<Translator>();
            UserInterfaceServices = DependencyService.Get<IUIServices>();

            MessagingCenter.Subscribe<BrilaRo.MachineProxy.MachineProxy, AppState>(this, MessagingConstants.AppStateChanged, (sender, state) =>
            {
                RunOnUiThread(() =>
                {
                    // Uses the state carried by the message, not CurrentAppState, so each
                    // announced change is judged as it was sent.
                    if (IsVisibleIn(state))
                    {
                        OnBecameVisible();
                    }
                });
            });

            var hooks = new Dictionary<string, Action>
            {
                { MessagingConstants.ConnectionStateChanged, OnConnectionStateChanged },
                { MessagingConstants.BendPartChanged, OnBendPartChanged },
                { MessagingConstants.MachineFeatureStateChanged, OnMachineFeatureStateChanged },
                { MessagingConstants.AvailableBendPartsChanged, OnAvailableBendPartsChanged },
                { MessagingConstants.FavoritesChanged, OnFavoritesChanged },
                { MessagingConstants.BendProcessStepChanged, OnBendProcessStepChanged },
                { MessagingConstants.LanguageChanged, OnLanguageChanged },
            };
            // The bound texts follow a new language on every page, shown or not.
            MessagingCenter.Subscribe<BrilaRo.MachineProxy.MachineProxy>(this, MessagingConstants.LanguageChanged, sender =>
            {
                RunOnUiThread(() => OnPropertyChanged(nameof(Translator)));
            });
            foreach (var hook in hooks)
            {
                // Each foreach iteration gets its own hook variable, so every lambda calls the
                // hook for its own message name.
                MessagingCenter.Subscribe<BrilaRo.MachineProxy.MachineProxy>(this, hook.Key, sender =>
                {
                    RunOnUiThread(() =>
                    {
                        // Here the state is read when the UI thread runs the action, so a message
                        // that is followed at once by a change to a hidden state is dropped.
                        if (IsVisibleIn(MachineProxy.CurrentAppState))
                        {
                            hook.Value();
                        }
                    });
                });
            }
        }
        #endregion

        #region Public properties
        public event PropertyChangedEventHandler PropertyChanged;

        public ITranslator Translator { get; private set; }
        #endregion

        #region Protected properties
        protected IMachineProxy MachineProxy { get; private set; }

        protected IDataManager DataManager { get; private set; }

        protected IUIServices UserInterfaceServices { get; private set; }
        #endregion

        #region Protected methods
        /// <summary>
        /// Stores the value and raises PropertyChanged under the given name.
        /// </summary>
        protected void SetObservableProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The event is raised even when the new value equals the old one.
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RunOnUiThread(Action action)
        {
            // Queues the action and returns at once, so callers continue before it runs.
            Device.BeginInvokeOnMainThread(action);
        }

        protected virtual void OnBecameVisible()
        {
        }

        protected virtual void OnConnectionStateChanged()
        {
        }

        protected virtual void OnBendPartChanged()
        {
        }

        protected virtual void OnMachineFeatureStateChanged()
        {
        }

        protected virtual void OnAvailableBendPartsChanged()
        {
        }

        protected virtual void OnFavoritesChanged()
        {
        }

        protected virtual void OnBendProcessStepChanged()
        {
        }

        protected virtual void OnLanguageChanged()
        {
        }
        #endregion

        #region Private methods
        private bool IsVisibleIn(AppState state)
        {
            // The view model is visible when the state shares any bit with the mask. For a mask of
            // Setup, only states that include the Setup bit pass, and a state value of 0 passes no
            // mask.
            return (state & _visibleStates) != 0;
        }
        #endregion
    }
}
