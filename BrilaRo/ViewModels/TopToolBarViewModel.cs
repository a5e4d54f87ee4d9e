namespace BrilaRo.ViewModels
{
    using System.Windows.Input;
    using BrilaRo.Models;
    using Xamarin.Forms;

    /// <summary>
    /// The view model for the navigation bar.
    /// </summary>
    public class TopToolBarViewModel : BaseViewModel
    {
        private bool _isLowerToolClampOn;
        private bool _isUpperToolClampOn;
        private bool _isLowerToolClampAvailable;
        private bool _isUpperToolClampAvailable;
        private bool _isToolClampControllable;
        private string _stateSummary;

        /// <summary>
        /// Gets the disconnect command.
        /// </summary>
        public ICommand Disconnect { get; private set; }

        /// <summary>
        /// Gets the image source of the upper tool clamp icon.
        /// </summary>
        public ImageSource UpperToolClampImage
        {
            get
            {
                if( IsUpperToolClampAvailable )
                {
                    // The icon reflects whether the clamps can be controlled. Null hides a clamp
                    // the machine does not report.
                    return DataManager.GetMachineFeatureIcon( MachineFeature.UpperToolClamp , IsToolClampControllable );
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the image source of the lower tool clamp icon.
        /// </summary>
        public ImageSource LowerToolClampImage
        {
            get
            {
                if( IsLowerToolClampAvailable )
                {
                    return DataManager.GetMachineFeatureIcon( MachineFeature.LowerToolClamp , IsToolClampControllable );
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets whether the lower tool clamp is currently open (on) or closed (off).
        /// </summary>
        public bool IsLowerToolClampOn
        {
            get
            {
                return _isLowerToolClampOn;
            }
            set
            {
                // The setter does not store the value; it only sends a toggle request. The field
                // changes only when the machine reports its state in OnMachineFeatureStateChanged.
                if( value != _isLowerToolClampOn )
                {
                    MachineProxy.ToggleMachineFeature( MachineFeature.LowerToolClamp , value );
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the upper tool clamp is available (not <see langword="null" />).
        /// </summary>
        public bool IsUpperToolClampAvailable
        {
            get
            {
                return _isUpperToolClampAvailable;
            }
            set
            {
                if( value != IsUpperToolClampAvailable )
                {
                    SetObservableProperty( ref _isUpperToolClampAvailable , value );
                    // The image depends on availability, so its change is raised too.
                    OnPropertyChanged( "UpperToolClampImage" );
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the lower tool clamp is available (not <see langword="null" />).
        /// </summary>
        public bool IsLowerToolClampAvailable
        {
            get
            {
                return _isLowerToolClampAvailable;
            }
            set
            {
                if( value != IsLowerToolClampAvailable )
                {
                    SetObservableProperty( ref _isLowerToolClampAvailable , value );
                    OnPropertyChanged( "LowerToolClampImage" );
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the upper tool clamp is currently open (on) or closed (off).
        /// </summary>
        public bool IsUpperToolClampOn
        {
            get
            {
                return _isUpperToolClampOn;
            }
            set
            {
                if( value != _isUpperToolClampOn )
                {
                    MachineProxy.ToggleMachineFeature( MachineFeature.UpperToolClamp , value );
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the tool clamps are controllable.
        /// </summary>
        public bool IsToolClampControllable
        {
            get
            {
                return _isToolClampControllable;
            }
            private set
            {
                if( value != _isToolClampControllable )
                {
                    SetObservableProperty( ref _isToolClampControllable , value );
                    // Both icons depend on controllability.
                    OnPropertyChanged( "LowerToolClampImage" );
                    OnPropertyChanged( "UpperToolClampImage" );
                }
            }
        }

        /// <summary>
        /// Gets the machine state summary.
        /// </summary>
        public string StateSummary
        {
            get
            {
                return _stateSummary;
            }
            private set
            {
                SetObservableProperty( ref _stateSummary , value );
            }
        }

        /// <summary>
        /// Active in every app state except pairing.
        /// </summary>
        public TopToolBarViewModel() : base( AppState.AllExceptPairing )
        {
            Disconnect = new Command( async () => await MachineProxy.DisconnectFromMachine() );
        }

        protected override void OnConnectionStateChanged()
        {
            // The clamps can be controlled only while connected.
            IsToolClampControllable = MachineProxy.IsConnected;
        }

        protected override void OnMachineFeatureStateChanged()
        {
            var state = MachineProxy.CurrentFeatureStates;

            // A null state means the machine has no such clamp; the last on/off value is then left
            // as it was.
            IsLowerToolClampAvailable = state.LowerToolClampState != null;
            if( IsLowerToolClampAvailable )
            {
                // Writes the field directly, bypassing the public setter, so a state reported by
                // the machine is not sent back as a toggle request.
                SetObservableProperty( ref _isLowerToolClampOn , state.LowerToolClampState.Value , nameof( IsLowerToolClampOn ) );
            }

            IsUpperToolClampAvailable = state.UpperToolClampState != null;
            if( IsUpperToolClampAvailable )
            {
                SetObservableProperty( ref _isUpperToolClampOn , state.UpperToolClampState.Value , nameof( IsUpperToolClampOn ) );
            }

            StateSummary = state.MachineDescription;
        }
    }
}
