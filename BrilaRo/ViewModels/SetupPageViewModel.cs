using BrilaRo.DataManager;
using BrilaRo.Models;
using Xamarin.Forms;

namespace BrilaRo.ViewModels
{
    /// <summary>
    /// The view model for the setup page: steps through the tool stations of the current part,
    /// one index across the stations of all tool setups.
    /// </summary>
    public class SetupPageViewModel : BaseViewModel
    {
        private int _currentStation;
        private ImageSource _overallSetupImage;
        private ImageSource _upperToolImage;
        private ImageSource _lowerToolImage;
        private ImageSource _stepBackIcon;
        private ImageSource _stepForwardIcon;
        private ToolPosition _upperToolPosition;
        private ToolPosition _lowerToolPosition;
        private string _currentStationLabel;

        /// <summary>
        /// Gets a command which shows the next station.
        /// </summary>
        public Command StepForward { get; private set; }

        /// <summary>
        /// Gets a command which shows the previous station.
        /// </summary>
        public Command StepBackward { get; private set; }

        /// <summary>
        /// Gets the image of the whole setup of the current station.
        /// </summary>
        public ImageSource OverallSetupImage
        {
            get
            {
                return _overallSetupImage;
            }
            private set
            {
                SetObservableProperty( ref _overallSetupImage , value );
            }
        }

        /// <summary>
        /// Gets the image of the upper tool of the current station.
        /// </summary>
        public ImageSource UpperToolImage
        {
            get
            {
                return _upperToolImage;
            }
            private set
            {
                SetObservableProperty( ref _upperToolImage , value );
            }
        }

        /// <summary>
        /// Gets the image of the lower tool of the current station.
        /// </summary>
        public ImageSource LowerToolImage
        {
            get
            {
                return _lowerToolImage;
            }
            private set
            {
                SetObservableProperty( ref _lowerToolImage , value );
            }
        }

        /// <summary>
        /// Gets the position of the upper tool of the current station.
        /// </summary>
        public ToolPosition UpperToolPosition
        {
            get
            {
                return _upperToolPosition;
            }
            private set
            {
                SetObservableProperty( ref _upperToolPosition , value );
            }
        }

        /// <summary>
        /// Gets the position of the lower tool of the current station.
        /// </summary>
        public ToolPosition LowerToolPosition
        {
            get
            {
                return _lowerToolPosition;
            }
            private set
            {
                SetObservableProperty( ref _lowerToolPosition , value );
            }
        }

        /// <summary>
        /// Gets the backward icon image source.
        /// </summary>
        public ImageSource StepBackImage
        {
            get
            {
                return _stepBackIcon;
            }
            private set
            {
                SetObservableProperty( ref _stepBackIcon , value );
            }
        }

        /// <summary>
        /// Gets the forward icon image source.
        /// </summary>
        public ImageSource StepForwardImage
        {
            get
            {
                return _stepForwardIcon;
            }
            private set
            {
                SetObservableProperty( ref _stepForwardIcon , value );
            }
        }

        /// <summary>
        /// Gets the current station label text. (Station/MaxStation)
        /// </summary>
        public string CurrentStationLabel
        {
            get
            {
                return _currentStationLabel;
            }
            private set
            {
                SetObservableProperty( ref _currentStationLabel , value );
            }
        }

        public SetupPageViewModel()
            : base( AppState.Setup )
        {
            StepForward = new Command( () => ShowStation( _currentStation + 1 ) , () => CanStepForward );
            StepBackward = new Command( () => ShowStation( _currentStation - 1 ) , () => CanStepBackward );
        }

        private int StationCount
        {
            get
            {
                return DataManager.GetToolSetupCount( MachineProxy.CurrentBendPart );
            }
        }

        private bool CanStepForward
        {
            get
            {
                return _currentStation + 1 < StationCount;
            }
        }

        private bool CanStepBackward
        {
            get
            {
                return _currentStation > 0;
            }
        }

        protected override void OnBecameVisible()
        {
            ShowStation( 0 );
        }

        protected override void OnBendPartChanged()
        {
            ShowStation( 0 );
        }

        protected override void OnLanguageChanged()
        {
            ShowStation( _currentStation );
        }

        private void ShowStation( int station )
        {
            var bendPart = MachineProxy.CurrentBendPart;
            _currentStation = station;

            OverallSetupImage = DataManager.GetOverallSetupImage( bendPart , station );
            UpperToolImage = DataManager.GetUpperToolSetupImage( bendPart , station );
            LowerToolImage = DataManager.GetLowerToolSetupImage( bendPart , station );
            UpperToolPosition = DataManager.GetUpperToolPosition( bendPart , station );
            LowerToolPosition = DataManager.GetLowerToolPosition( bendPart , station );
            CurrentStationLabel = $"{Translator.ToolStation} {station + 1}/{StationCount}";

            StepForwardImage = DataManager.GetImage( ImageResourceType.StepForward , CanStepForward );
            StepBackImage = DataManager.GetImage( ImageResourceType.StepBackward , CanStepBackward );
            StepForward.ChangeCanExecute();
            StepBackward.ChangeCanExecute();
        }
    }
}
