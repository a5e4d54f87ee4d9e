using System;
using BrilaRo.Messaging;
using BrilaRo.Models;
using Xamarin.Forms;

namespace BrilaRo.ViewModels
{
    /// <summary>
    /// Follows the app state for the main page: the screen to show and the busy sign. A state
    /// change the machine does not complete in time is reported as StateTransitionFailed.
    /// </summary>
    public class MainPageViewModel : BaseViewModel
    {
        #region Private fields
        /// <summary>
        /// How long the app waits for the machine to complete a state change.
        /// </summary>
        private static readonly TimeSpan StateTransitionTimeout = TimeSpan.FromSeconds(20);

        private AppState _screen = AppState.Pairing;
        private bool _isWaiting;
        /// <summary>
        /// Counts the waits, so a timer only acts on the wait that started it.
        /// </summary>
        private int _waitCount;
        #endregion

        #region Constructor
        public MainPageViewModel()
            : base(AppState.AllExceptPairing | AppState.Pairing)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The state whose screen is shown; it stays the same while waiting.
        /// </summary>
        public AppState Screen
        {
            get
            {
                return _screen;
            }
            private set
            {
                SetObservableProperty(ref _screen, value);
            }
        }

        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            private set
            {
                SetObservableProperty(ref _isWaiting, value);
            }
        }
        #endregion

        #region Overridden methods
        protected override void OnBecameVisible()
        {
            var state = MachineProxy.CurrentAppState;
            IsWaiting = state == AppState.WaitingForStateTransition;
            if (!IsWaiting)
            {
                Screen = state;
                return;
            }

            var wait = ++_waitCount;
            Device.StartTimer(StateTransitionTimeout, () =>
            {
                if (wait == _waitCount && MachineProxy.CurrentAppState == AppState.WaitingForStateTransition)
                {
                    MessagingCenter.Send<BaseViewModel>(this, MessagingConstants.StateTransitionFailed);
                    UserInterfaceServices.ShowAlertDialog(Translator.Error, Translator.StateChangeError);
                }

                return false;
            });
        }
        #endregion
    }
}
