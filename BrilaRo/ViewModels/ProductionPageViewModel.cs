using System;
using System.Collections.Generic;
using System.Linq;
using BrilaRo.DataManager;
using BrilaRo.Models;
using Xamarin.Forms;

namespace BrilaRo.ViewModels
{
    /// <summary>
    /// The view model for the production page.
    /// </summary>
    public class ProductionPageViewModel : BaseViewModel
    {
        private CorrectionFavorite _selectedFavorite;
        private List<CorrectionFavorite> _favorites;
        private bool _isLoading;
        private ImageSource _stepBackIcon;
        private ImageSource _stepForwardIcon;
        private ImageSource _productionPreview;
        private bool _showCorrectionEditor;
        private string _correctionValue;
        private bool _hasSelection;
        private string _currentStepLabel;

        /// <summary>
        /// Gets a command for entering a number.
        /// </summary>
        public Command EnterNumber { get; private set; }
        /// <summary>
        /// Gets a command for selecting the first step.
        /// </summary>
        public Command GotoFirst { get; private set; }
        /// <summary>
        /// Gets a command for selecting the last step.
        /// </summary>
        public Command GotoLast { get; private set; }
        /// <summary>
        /// Gets a command which enters the minimum value of the selected favorite.
        /// </summary>
        public Command EnterMin { get; private set; }
        /// <summary>
        /// Gets a command which enters the maximum value of the selected favorite.
        /// </summary>
        public Command EnterMax { get; private set; }
        /// <summary>
        /// Gets a command which deletes the last digit in the current <see cref="CorrectionValue" /> expression.
        /// </summary>
        public Command Delete { get; private set; }
        /// <summary>
        /// Gets a command which applies the specified correction.
        /// </summary>
        public Command ApplyCorrection { get; private set; }
        /// <summary>
        /// Gets a command which negates a number. If the expression does not start with a number the expression is inverted.
        /// </summary>
        public Command NegateNumber { get; private set; }
        /// <summary>
        /// Gets a command which enters a decimal dot.
        /// </summary>
        public Command EnterDecimalDot { get; private set; }
        /// <summary>
        /// Gets a command which selects a correction favorite.
        /// </summary>
        public Command SelectFavorite { get; private set; }

        /// <summary>
        /// Gets the current correction value as expression string.
        /// </summary>
        public string CorrectionValue
        {
            get
            {
                return _correctionValue;
            }
            set
            {
                // Each command's CanExecute reads this text, so all three are refreshed after
                // every edit.
                SetObservableProperty( ref _correctionValue , value );
                Delete.ChangeCanExecute();
                EnterDecimalDot.ChangeCanExecute();
                ApplyCorrection.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets whether the correction value editor for the selected correction favorite shall be shown.
        /// </summary>
        public bool ShowCorrectionEditor
        {
            get
            {
                return _showCorrectionEditor;
            }
            set
            {
                SetObservableProperty( ref _showCorrectionEditor , value );
                // ShowCorrectionFavorites is derived from this flag, so its change is raised as
                // well.
                OnPropertyChanged( "ShowCorrectionFavorites" );
            }
        }

        /// <summary>
        /// Gets whether the list of correction favorites shall be shown.
        /// </summary>
        public bool ShowCorrectionFavorites
        {
            get
            {
                return !_showCorrectionEditor;
            }
        }

        /// <summary>
        /// Gets whether the current view model is not loaded yet.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                if( _isLoading != value )
                {
                    SetObservableProperty( ref _isLoading , value );
                    // IsLoaded is the inverse of this flag and is raised with it.
                    OnPropertyChanged( "IsLoaded" );
                }
            }
        }

        /// <summary>
        /// Gets whether the current view model is already loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return !_isLoading;
            }
        }

        /// <summary>
        /// Gets the list of available correction favorites for the current bend description step.
        /// </summary>
        public List<CorrectionFavorite> CorrectionFavorites
        {
            get
            {
                return _favorites;
            }
            private set
            {
                SetObservableProperty( ref _favorites , value );
            }
        }

        /// <summary>
        /// Gets or sets the image source of the current production step.
        /// </summary>
        public ImageSource CurrentProductionPreview
        {
            get
            {
                return _productionPreview;
            }
            set
            {
                SetObservableProperty( ref _productionPreview , value );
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
            set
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
            set
            {
                SetObservableProperty( ref _stepForwardIcon , value );
            }
        }

        /// <summary>
        /// Gets or sets the currently selected correction favorite.
        /// </summary>
        public CorrectionFavorite SelectedFavorite
        {
            get
            {
                return _selectedFavorite;
            }
            set
            {
                SetObservableProperty( ref _selectedFavorite , value );
                HasSelection = _selectedFavorite != null;
            }
        }

        /// <summary>
        /// Gets whether a correction favorite is selected.
        /// </summary>
        public bool HasSelection
        {
            get
            {
                return _hasSelection;
            }
            set
            {
                SetObservableProperty( ref _hasSelection , value );
            }
        }

        /// <summary>
        /// Gets the current step label text. (Step/MaxStep)
        /// </summary>
        public string CurrentStepLabel
        {
            get
            {
                return _currentStepLabel;
            }
            private set
            {
                SetObservableProperty( ref _currentStepLabel , value );
            }
        }

        public ProductionPageViewModel()
            : base( AppState.Production )
        {
            SelectFavorite = new Command( ( obj ) =>
            {
                SelectedFavorite = (CorrectionFavorite)obj;
                // Selecting a favorite always starts the editor with an empty expression.
                CorrectionValue = string.Empty;
                ShowCorrectionEditor = true;
            } );

            Delete = new Command( () =>
            {
                // Removes the last character. The CanExecute check keeps this from running on an
                // empty string.
                CorrectionValue = CorrectionValue.Remove( CorrectionValue.Length - 1 );
            } , () => CorrectionValue.Length > 0 );

            EnterNumber = new Command( ( obj ) =>
            {
                CorrectionValue = CorrectionValue + (string)obj;
            } );

            EnterMin = new Command( () =>
            {
                // Replaces the whole expression with the favorite's limit. The command is used
                // only while a favorite is selected.
                CorrectionValue = SelectedFavorite.Minimum;
            } );

            EnterMax = new Command( () =>
            {
                CorrectionValue = SelectedFavorite.Maximum;
            } );

            EnterDecimalDot = new Command( () =>
            {
                CorrectionValue = CorrectionValue + ".";
            } , () => CorrectionValue.Length > 0 && !CorrectionValue.Contains( "." ) );

            NegateNumber = new Command( () =>
            {
                // Toggles the leading sign on and off, even on an empty expression.
                if( CorrectionValue.StartsWith( "-" ) )
                {
                    CorrectionValue = CorrectionValue.Remove( 0 , 1 );
                }
                else
                {
                    CorrectionValue = CorrectionValue.Insert( 0 , "-" );
                }
            } );

            ApplyCorrection = new Command( async ( obj ) =>
            {
                await ExecuteCorrection( (string)obj );
            } , obj => MapOvertakeMode( (string)obj ) == OvertakeMode.None || CorrectionValue.Length > 0 );

            GotoFirst = new Command( () =>
            {
                // GotoFirst and GotoLast reuse the step guards. IsLoading is set before
                // UpdateStepIcons so the icons show as disabled until UpdateAll runs.
                if( CanStepBackward )
                {
                    IsLoading = true;
                    UpdateStepIcons();
                    MachineProxy.GotoProductionStep( 1 );
                }
            } );

            GotoLast = new Command( () =>
            {
                if( CanStepForward )
                {
                    IsLoading = true;
                    UpdateStepIcons();
                    // Steps are 1-based, so the last step number equals the process count.
                    var maxStep = DataManager.GetBendProcessCount( MachineProxy.CurrentBendPart );
                    MachineProxy.GotoProductionStep( maxStep );
                }
            } );

            CorrectionValue = string.Empty;
        }

        /// <summary>
        /// Gets or sets the current production step.
        /// </summary>
        public int CurrentProductionStep { get; set; }

        /// <summary>
        /// Modifies the current production state (makes it one step smaller).
        /// </summary>
        public void GoToPreviousStep()
        {
            if( CanStepBackward )
            {
                IsLoading = true;
                UpdateStepIcons();

                MachineProxy.GotoProductionStep( CurrentProductionStep - 1 );
            }
        }

        /// <summary>
        /// Modifies the current production state (makes it one step larger).
        /// </summary>
        public void GoToNextStep()
        {
            if( CanStepForward )
            {
                IsLoading = true;
                UpdateStepIcons();

                MachineProxy.GotoProductionStep( CurrentProductionStep + 1 );
            }
        }

        /// <summary>
        /// Determines whether the currently selected production step is not already the last one.
        /// </summary>
        public bool CanStepForward
        {
            get
            {
                // Blocked while a step change is pending (IsLoading), so repeated taps cannot skip
                // ahead of the machine.
                return MachineProxy.IsConnected && !IsLoading && CurrentProductionStep < DataManager.GetBendProcessCount( MachineProxy.CurrentBendPart );
            }
        }

        /// <summary>
        /// Determines whether the currently selected production step is not already the first one.
        /// </summary>
        public bool CanStepBackward
        {
            get
            {
                return MachineProxy.IsConnected && !IsLoading && CurrentProductionStep > 1;
            }
        }

        protected override void OnLanguageChanged()
        {
            UpdateAll();
        }

        protected override void OnFavoritesChanged()
        {
            UpdateAll();
        }

        protected override void OnBendProcessStepChanged()
        {
            UpdateAll();
        }

        protected override void OnBendPartChanged()
        {
            UpdateAll();
        }

        protected override void OnConnectionStateChanged()
        {
            UpdateStepIcons();
        }

        protected override void OnBecameVisible()
        {
            UpdateAll();
        }

        private void UpdateStepIcons()
        {
            StepForwardImage = DataManager.GetImage( ImageResourceType.StepForward , CanStepForward );
            StepBackImage = DataManager.GetImage( ImageResourceType.StepBackward , CanStepBackward );
        }

        private void UpdateAll()
        {
            ShowCorrectionEditor = false;
            // Data lookups take a 0-based index: step 3 reads entry 2.
            CurrentProductionStep = MachineProxy.CurrentBendProcessStep;
            CurrentProductionPreview = DataManager.GetBendProcessImage( MachineProxy.CurrentBendPart , CurrentProductionStep - 1 );
            CorrectionFavorites = DataManager.GetCorrectionFavorites( MachineProxy.CurrentBendPart , CurrentProductionStep - 1 );
            SelectedFavorite = null;
            CurrentStepLabel = $"{Translator.ProductionStep} {CurrentProductionStep}/{DataManager.GetBendProcessCount( MachineProxy.CurrentBendPart )}";
            // Clears the loading flag from the step commands and the correction; the icons are
            // refreshed after that.
            IsLoading = false;

            UpdateStepIcons();
        }

        private async System.Threading.Tasks.Task ExecuteCorrection( string mode )
        {
            var overtakeMode = MapOvertakeMode( mode );
            if( overtakeMode == OvertakeMode.None )
            {
                ShowCorrectionEditor = false;
                return;
            }

            // Parse number
            double value;
            bool worked = false;
            // Parsed with the invariant culture because the keypad always enters "." as the
            // decimal separator. A bare "-" or an empty string fails to parse and shows the error.
            if( double.TryParse( CorrectionValue , System.Globalization.NumberStyles.Any , System.Globalization.CultureInfo.InvariantCulture , out value ) )
            {
                var correction = new Correction( SelectedFavorite.CorrectionType.CorrectionId , value , overtakeMode );
                worked = MachineProxy.ApplyCorrection( correction );
            }

            if( !worked )
            {
                // Some error occurred
                await UserInterfaceServices.ShowAlertDialog( Translator.Error , Translator.InvalidCorrection );
            }
            else
            {
                // Loading new production step next time we are visible 
                ShowCorrectionEditor = false;
                // Stays loading until the machine reports a step, part or favorite change, which
                // then calls UpdateAll.
                IsLoading = true;
            }
        }

        /// <summary>
        /// Maps the command parameter exactly and case-sensitively. Any other string, including
        /// null, means no correction is applied.
        /// </summary>
        private OvertakeMode MapOvertakeMode( string mode )
        {
            switch( mode )
            {
                case "Part":
                    return OvertakeMode.Part;
                case "Process":
                    return OvertakeMode.Process;
                case "Parallel":
                    return OvertakeMode.Parallel;
                case "Station":
                    return OvertakeMode.Station;
                default:
                    return OvertakeMode.None;
            }
        }
    }
}
