/*
 * Keeps the info screen in step with the machine by copying values from MachineProxy and
 * DataManager into bindable properties whenever the base class calls one of the three overridden
 * handlers. The switches work in one direction: a setter only forwards a toggle request to
 * MachineProxy. The stored on/off value changes later, when OnMachineFeatureStateChanged writes
 * the backing field directly. Each feature icon depends on two flags, availability and
 * controllability, and is recomputed whenever either flag changes. OnBecameVisible runs all three
 * handlers, so a page that was hidden catches up in one pass.
 */
using BrilaRo.DataManager;
using BrilaRo.Models;
using Xamarin.Forms;
namespace BrilaRo.ViewModels
{
    /// <summary>
    /// Info screen state: current bend part data and machine feature switches, refreshed from the
    /// proxy on events.
    /// </summary>
    public class InfoPageViewModel : BaseViewModel
    {
        #region Private fields

        /// <summary>
        /// On/off values as last reported by the machine; only OnMachineFeatureStateChanged assigns
        /// them, and the public setters never do.
        /// </summary>
        private bool _frontLightIsOn;
        private bool _backLightIsOn;
        private bool _mainMotorIsOn;
        private bool _laserIsOn;
        private bool _energySaverIsOn;
        private bool _oilCoolerIsOn;
        /// <summary>
        /// Starts false, so every icon uses the variant for controllable false until
        /// OnConnectionStateChanged reports a connection.
        /// </summary>
        private bool _areMachineFeaturesControllable;

        private string _currentBendPartName;

        /// <summary>
        /// Availability flags; while one is false, the matching icon property stays null.
        /// </summary>
        private bool _frontLightIsAvailable;
        private bool _backLightIsAvailable;
        private bool _oilCoolerIsAvailable;
        private bool _laserIsAvailable;
        private bool _energySaverIsAvailable;

        /// <summary>
        /// Icon fields are null for an unavailable feature, otherwise whatever DataManager returned
        /// for the current controllability.
        /// </summary>
        private ImageSource _energySaverImage;
        private ImageSource _laserImage;
        private ImageSource _oilCoolerImage;
        private ImageSource _backLightImage;
        private ImageSource _frontLightImage;
        private ImageSource _mainMotorImage;
        private ImageSource _3dImage;
        private ImageSource _2dImage;
        private ImageSource _producibleImage;

        private string _comment;

        /// <summary>
        /// Starts false, so IsBendPartLoaded reads true before the first OnBendPartChanged runs.
        /// </summary>
        private bool _isLoadingBendPart = false;

        #endregion

        #region Constructor

        public InfoPageViewModel() 
            : base(AppState.Info)
        {
            // The main motor has no availability setter, and AreMachineFeaturesControllable only
            // recomputes icons when its value changes. Without this line the motor icon would stay
            // null until the first connection. The flag is still false here, so the icon for
            // controllable false is used.
            MainMotorImage = DataManager.GetMachineFeatureIcon(MachineFeature.MainMotor, AreMachineFeaturesControllable);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Raises IsBendPartLoaded too, because that property is derived from this field and has no
        /// setter of its own.
        /// </summary>
        public bool IsLoadingBendPart
        {
            get
            {
                return _isLoadingBendPart;
            }
            set
            {
                // The guard skips both notifications when the value is unchanged, so
                // IsBendPartLoaded is announced only when the flag actually flips.
                if (_isLoadingBendPart != value)
                {
                    SetObservableProperty(ref _isLoadingBendPart, value);
                    OnPropertyChanged(nameof(IsBendPartLoaded));
                }
            }
        }
        public bool IsBendPartLoaded
        {
            get
            {
                // Plain inverse of the loading flag: loading true gives false here, and the
                // initial false gives true.
                return !_isLoadingBendPart;
            }
        }

        public ImageSource ProducibilityImage
        {
            get
            {
                return _producibleImage;
            }
            set
            {
                SetObservableProperty(ref _producibleImage, value);
            }
        }

        /// <summary>
        /// OnBendPartChanged fills this from DataManager; SetComment never writes it.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                SetObservableProperty(ref _comment, value);
            }
        }

        public ImageSource EnergySaverImage
        {
            get
            {
                return _energySaverImage;
            }
            set
            {
                SetObservableProperty(ref _energySaverImage, value);
            }
        }
        public ImageSource LaserImage
        {
            get
            {
                return _laserImage;
            }
            set
            {
                SetObservableProperty(ref _laserImage, value);
            }
        }
        public ImageSource OilCoolerImage
        {
            get
            {
                return _oilCoolerImage;
            }
            set
            {
                SetObservableProperty(ref _oilCoolerImage, value);
            }
        }
        public ImageSource BackLightImage
        {
            get
            {
                return _backLightImage;
            }
            set
            {
                SetObservableProperty(ref _backLightImage, value);
            }
        }
        public ImageSource FrontLightImage
        {
            get
            {
                return _frontLightImage;
            }
            set
            {
                SetObservableProperty(ref _frontLightImage, value);
            }
        }
        public ImageSource MainMotorImage
        {
            get
            {
                return _mainMotorImage;
            }
            set
            {
                SetObservableProperty(ref _mainMotorImage, value);
            }
        }

        /// <summary>
        /// The setter does not store the value; it only sends the request to the machine. The field
        /// changes when the machine reports back through OnMachineFeatureStateChanged, so the bound
        /// switch reflects machine state, not the tap.
        /// </summary>
        public bool IsFrontLightOn
        {
            get
            {
                return _frontLightIsOn;
            }
            set
            {
                // Sends a request only when the value differs from the last state the machine
                // reported; setting the switch to what the machine already has does nothing.
                if (value != _frontLightIsOn)
                {
                    MachineProxy.ToggleMachineFeature(MachineFeature.FrontLight, value);                    
                }
            }
        }
        public bool IsFrontLightAvailable
        {
            get
            {
                return _frontLightIsAvailable;
            }
            // The icon depends on both availability and controllability; an unavailable feature
            // gets no icon.
            set
            {
                // Runs the icon lookup only on a real change. For example, going from unavailable
                // to available while controllability is false sets FrontLightImage to the icon
                // returned for controllable false, and going back sets it to null.
                if (value != _frontLightIsAvailable)
                {
                    SetObservableProperty(ref _frontLightIsAvailable, value);
                    FrontLightImage = IsFrontLightAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.FrontLight, AreMachineFeaturesControllable) : null;
                }
            }
        }
        public bool IsBackLightOn
        {
            get
            {
                return _backLightIsOn;
            }
            set
            {
                if (value != _backLightIsOn)
                {
                    MachineProxy.ToggleMachineFeature(MachineFeature.BackLight, value);                    
                }
            }
        }
        public bool IsBackLightAvailable
        {
            get
            {
                return _backLightIsAvailable;
            }
            set
            {
                if (value != _backLightIsAvailable)
                {
                    SetObservableProperty(ref _backLightIsAvailable, value);
                    BackLightImage = IsBackLightAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.BackLight, AreMachineFeaturesControllable) : null;
                }
            }
        }
        /// <summary>
        /// Unlike the other features, the main motor has only this switch; its availability is
        /// fixed by IsMainMotorAvailable.
        /// </summary>
        public bool IsMainMotorOn
        {
            get { return _mainMotorIsOn; }
            set
            {
                if (value != _mainMotorIsOn)
                {
                    MachineProxy.ToggleMachineFeature(MachineFeature.MainMotor, value);
                }
            }
        }
        public bool IsLaserOn
        {
            get { return _laserIsOn; }
            set
            {
                if (value != _laserIsOn)
                {
                    MachineProxy.ToggleMachineFeature(MachineFeature.Laser, value);
                }
            }
        }
        public bool IsLaserAvailable
        {
            get
            {
                return _laserIsAvailable;
            }
            set
            {
                if (value != _laserIsAvailable)
                {
                    SetObservableProperty(ref _laserIsAvailable, value);
                    // The icon check reads IsLaserAvailable after the field was set, so it sees
                    // the new value.
                    LaserImage = IsLaserAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.Laser, AreMachineFeaturesControllable) : null;
                }
            }
        }
        public bool IsOilCoolerOn
        {
            get
            {
                return _oilCoolerIsOn;
            }
            set
            {
                if (value != _oilCoolerIsOn)
                {
                    MachineProxy.ToggleMachineFeature(MachineFeature.OilCooling, value);
                }
            }
        }
        public bool IsOilCoolerAvailable
        {
            get
            {
                return _oilCoolerIsAvailable;
            }
            set
            {
                if (value != _oilCoolerIsAvailable)
                {
                    SetObservableProperty(ref _oilCoolerIsAvailable, value);
                    OilCoolerImage = IsOilCoolerAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.OilCooling, AreMachineFeaturesControllable) : null;
                }
            }
        }
        public bool IsEnergySaverOn
        {
            get
            {
                return _energySaverIsOn;
            }
            set
            {
                if (value != _energySaverIsOn)
                {
                    MachineProxy.ToggleMachineFeature(MachineFeature.EnergySaver, value);
                }
            }
        }
        public bool IsEnergySaverAvailable
        {
            get
            {
                return _energySaverIsAvailable;
            }
            set
            {
                if (value != _energySaverIsAvailable)
                {
                    SetObservableProperty(ref _energySaverIsAvailable, value);
                    EnergySaverImage = IsEnergySaverAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.EnergySaver, AreMachineFeaturesControllable) : null;
                }
            }
        }
        /// <summary>
        /// Changing controllability swaps every feature icon, because the icon variant depends on
        /// this flag. The main motor is included here because it is always available and has no
        /// availability setter.
        /// </summary>
        public bool AreMachineFeaturesControllable
        {
            get
            {
                return _areMachineFeaturesControllable;
            }
            private set
            {
                // An unchanged value returns early, so repeated connection reports with the same
                // state do not fetch the six icons again.
                if (value != AreMachineFeaturesControllable)
                {
                    SetObservableProperty(ref _areMachineFeaturesControllable, value);
                    EnergySaverImage = IsEnergySaverAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.EnergySaver, AreMachineFeaturesControllable) : null;
                    // Example: with the laser available and the oil cooler not, a change to true
                    // gives LaserImage the icon for controllable true and leaves OilCoolerImage
                    // null.
                    LaserImage = IsLaserAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.Laser, AreMachineFeaturesControllable) : null;
                    OilCoolerImage = IsOilCoolerAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.OilCooling, AreMachineFeaturesControllable) : null;
                    BackLightImage = IsBackLightAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.BackLight, AreMachineFeaturesControllable) : null;
                    FrontLightImage = IsFrontLightAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.FrontLight, AreMachineFeaturesControllable) : null;
                    MainMotorImage = IsMainMotorAvailable ? DataManager.GetMachineFeatureIcon(MachineFeature.MainMotor, AreMachineFeaturesControllable) : null;
                }
            }
        }        

        public ImageSource Current2DImage
        {
            get
            {
                return _2dImage;
            }
            set
            {
                SetObservableProperty(ref _2dImage, value);
            }
        }
        public ImageSource Current3DImage
        {
            get
            {
                return _3dImage;
            }
            set
            {
                SetObservableProperty(ref _3dImage, value);
            }
        }
        public string CurrentBendPartName
        {
            get
            {
                return _currentBendPartName;
            }
            // Set from MachineProxy in OnBendPartChanged; the DataManager lookups for the comment
            // and previews use this name as their key.
            set
            {
                SetObservableProperty(ref _currentBendPartName, value);
            }
        }
        /// <summary>
        /// Always true, so the main motor icon is shown whenever controllability changes.
        /// </summary>
        public bool IsMainMotorAvailable
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Only sends a change to the machine; Comment itself is refreshed from DataManager when
        /// the bend part changes.
        /// </summary>
        public void SetComment(string text)
        {
            // Compares with the comment currently shown; an equal text, including both being null,
            // sends nothing. The displayed Comment is not changed here and only follows a later
            // bend part refresh.
            if (text != Comment)
            {
                MachineProxy.SetBendPartComment(text);                
            }
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Refreshes everything on display because events raised while the page was hidden may have
        /// been missed.
        /// </summary>
        protected override void OnBecameVisible()
        {
            // Calls the same handlers that events trigger, so the page ends in the state it would
            // have reached had no event been missed.
            OnBendPartChanged();
            OnConnectionStateChanged();
            OnMachineFeatureStateChanged();
        }
        /// <summary>
        /// Reads every bend part value afresh from MachineProxy and DataManager; nothing is kept
        /// from the previous part.
        /// </summary>
        protected override void OnBendPartChanged()
        {
            // Copies the loading flag first; IsBendPartLoaded follows from it through the
            // IsLoadingBendPart setter.
            IsLoadingBendPart = MachineProxy.IsLoadingBendPart;            
            CurrentBendPartName = MachineProxy.CurrentBendPart;
            // Comment and previews are looked up by part name, so the name has to be set first.
            Comment = DataManager.GetBendPartComment(CurrentBendPartName);
            Current2DImage = DataManager.GetBendPart2DPreview(CurrentBendPartName);
            Current3DImage = DataManager.GetBendPart3DPreview(CurrentBendPartName);
            // A producible part shows the green light image, and any other part shows the red one.
            ProducibilityImage = DataManager.GetImage(MachineProxy.IsBendPartProducible? ImageResourceType.GreenLight : ImageResourceType.RedLight, true);
        }
        protected override void OnConnectionStateChanged()
        {
            // Features are controllable only while connected; the icons switch to the other
            // variant on disconnect.
            AreMachineFeaturesControllable = MachineProxy.IsConnected;
        }
        protected override void OnMachineFeatureStateChanged()
        {
            // The states are read once, and that single object supplies every feature below.
            var machineFeatureStates = MachineProxy.CurrentFeatureStates;

            // A null state means the machine lacks the feature; its previous on/off value is then
            // left unchanged.
            IsFrontLightAvailable = machineFeatureStates.FrontLightState.HasValue;
            // Reads back the flag just set. A null FrontLightState gives false and a null
            // FrontLightImage, and IsFrontLightOn keeps returning the last reported value.
            if (IsFrontLightAvailable)
            {
                // Writes the field directly with the public property name so bindings update
                // without the setter, which would otherwise send a toggle back to the machine.
                SetObservableProperty(ref _frontLightIsOn, machineFeatureStates.FrontLightState.Value, nameof(IsFrontLightOn));
            }

            IsBackLightAvailable = machineFeatureStates.BackLightState.HasValue;
            if (IsBackLightAvailable)
            {
                SetObservableProperty(ref _backLightIsOn, machineFeatureStates.BackLightState.Value, nameof(IsBackLightOn));
            }
            
            // Each feature follows the same order: availability first, so its icon is updated
            // before the on/off value is written.
            IsLaserAvailable = machineFeatureStates.LaserState.HasValue;
            if (IsLaserAvailable)
            {
                SetObservableProperty(ref _laserIsOn, machineFeatureStates.LaserState.Value, nameof(IsLaserOn));
            }

            // For example, an OilCoolerState of true marks the cooler available, loads its icon
            // and raises IsOilCoolerOn with true, without sending a toggle back.
            IsOilCoolerAvailable = machineFeatureStates.OilCoolerState.HasValue;
            if (IsOilCoolerAvailable)
            {
                SetObservableProperty(ref _oilCoolerIsOn, machineFeatureStates.OilCoolerState.Value, nameof(IsOilCoolerOn));
            }
            
            IsEnergySaverAvailable = machineFeatureStates.EnergySaverState.HasValue;
            if (IsEnergySaverAvailable)
            {
                SetObservableProperty(ref _energySaverIsOn, machineFeatureStates.EnergySaverState.Value, nameof(IsEnergySaverOn));
            }

            // Engine state is not nullable, so the main motor is updated unconditionally.
            SetObservableProperty(ref _mainMotorIsOn, machineFeatureStates.EngineState, nameof(IsMainMotorOn));

        }        
        #endregion
    }
}
