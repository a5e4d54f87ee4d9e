/*
 * Lets the user pick a bend part by name from a paged list, by typing or by scanning a QR code,
 * and then load it onto the machine. Choosing a name once makes it current and shows its preview;
 * choosing the same name again runs the load command. The load command asks whether to save
 * pending changes, blocks a second run with a flag while busy, and shows an alert if the load
 * fails. The name list is rebuilt from DataManager when the page becomes visible and when
 * OnAvailableBendPartsChanged is raised; an empty source clears the list and requests the first
 * page through MachineProxy.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using BrilaRo.Models;

namespace BrilaRo.ViewModels
{
    /// <summary>
    /// The view model for load page.
    /// </summary>
    public class LoadPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Number of names requested per LoadAvailableBendParts call, also used to turn the list
        /// length back into a page count.
        /// </summary>
        private const int PAGE_SIZE = 20;
        private string _enteredBendPartName;
        private string _currentBendPartName;
        private bool _isLoading;
        /// <summary>
        /// Count of full pages already in CachedBendParts, passed as the page index of the next
        /// LoadAvailableBendParts request.
        /// </summary>
        private int _loadedPages;
        /// <summary>
        /// Set for the whole async load and included in LoadBendPart's can-execute, so the command
        /// stays disabled until the question, load and any alert have finished.
        /// </summary>
        private bool _isLoadingBendPart;

        /// <summary>
        /// Gets a command for loading a bend part.
        /// </summary>
        public Command LoadBendPart { get; private set; }

        /// <summary>
        /// Gets a command for selecting a bend part.
        /// </summary>
        public Command SelectBendPart { get; private set; }

        /// <summary>
        /// Gets a command for selecting more bend parts.
        /// </summary>
        public Command LoadMoreBendParts { get; private set; }

        public System.Windows.Input.ICommand ScanQRCode { get; private set; }

        /// <summary>
        /// Gets or sets whether the load page is loading.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetObservableProperty( ref _isLoading, value );
            }
        }

        /// <summary>
        /// Gets the preview image.
        /// </summary>
        public ImageSource BendPartPreview
        {
            get
            {
                // Recomputed from the current name on every read, so it has no backing field and
                // relies on CurrentBendPartName to raise its change.
                return DataManager.GetPreviewOfAvailableBendPart( CurrentBendPartName );
            }
        }

        public string CurrentBendPartName
        {
            get
            {
                return _currentBendPartName;
            }
            set
            {
                if( value != _currentBendPartName )
                {
                    SetObservableProperty( ref _currentBendPartName , value );
                    // BendPartPreview is computed, so its change has to be raised by hand or bound
                    // images keep the old preview.
                    OnPropertyChanged( "BendPartPreview" );
                }
            }
        }

        /// <summary>
        /// Gets or sets the bend part name.
        /// </summary>
        public string EnteredBendPartName
        {
            get
            {
                return _enteredBendPartName;
            }
            set
            {
                SetObservableProperty( ref _enteredBendPartName , value );
                // Whether loading is allowed depends on the entered name, so the command
                // re-queries CanExecute after every edit.
                LoadBendPart.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets the collection of cached bend parts.
        /// </summary>
        public ObservableCollection<string> CachedBendParts { get; private set; }

        public LoadPageViewModel() : base( AppState.Load )
        {
            LoadBendPart = new Command( async () =>
            {
                // Stops a second run from starting while an earlier one is still awaiting the
                // question or the load.
                if( _isLoadingBendPart )
                {
                    return;
                }

                _isLoadingBendPart = true;
                LoadBendPart.ChangeCanExecute();

                // Defaults to not saving; the user is asked only when the machine reports pending
                // changes.
                bool saveLastChanges = false;
                if( MachineProxy.HasBendPartPendingChanges() )
                {
                    saveLastChanges = await UserInterfaceServices.ShowYesNoQuestion( Translator.SavePendingChangesQuestion );
                }

                if( !MachineProxy.LoadBendPart( EnteredBendPartName, saveLastChanges ) )
                {
                    await UserInterfaceServices.ShowAlertDialog( Translator.Error , Translator.LoadingBendPartFailed );
                }

                // Reached after success and after failure alike, so the command becomes available
                // again either way.
                _isLoadingBendPart = false;
                LoadBendPart.ChangeCanExecute();

            } , () => MachineProxy.CanLoadBendPart( EnteredBendPartName ) && !_isLoadingBendPart );

            SelectBendPart = new Command( ( id ) =>
            {
                var enteredBendPartName = (string)id;
                EnteredBendPartName = enteredBendPartName;

                // Two-step selection: tapping "A" while "B" is current only moves the preview to
                // "A"; tapping "A" again starts the load if CanExecute allows it.
                if( CurrentBendPartName == enteredBendPartName && LoadBendPart.CanExecute( null ) )
                {
                    LoadBendPart.Execute( null );
                }
                else
                {
                    CurrentBendPartName = enteredBendPartName;
                }
            } );

            ScanQRCode = new Command( async () =>
            {
                // Selecting the empty name first clears the entered and current names, so a
                // cancelled or empty scan leaves nothing selected.
                SelectBendPart.Execute( string.Empty );
                var code = await UserInterfaceServices.ScanQRCode();
                if( string.IsNullOrEmpty( code ) )
                {
                    return;
                }

                RunOnUiThread( () =>
                {
                    // Setting the current name first makes the following SelectBendPart see a
                    // match, so a scanned code is loaded at once when allowed instead of only
                    // previewed.
                    CurrentBendPartName = code;
                    SelectBendPart.Execute( code );
                } );
            } );

            CachedBendParts = new ObservableCollection<string>();
            LoadMoreBendParts = new Command( () =>
            {
                // Cleared again by DisplayAvailableBendParts once the list is rebuilt.
                IsLoading = true;
                MachineProxy.LoadAvailableBendParts( _loadedPages , PAGE_SIZE );
            } ,
            () => MachineProxy.IsConnected );
        }

        protected override void OnConnectionStateChanged()
        {
            // Both commands depend on MachineProxy state, so their can-execute is re-queried when
            // the connection changes.
            UpdateCommandExecutability();
        }

        protected override void OnAvailableBendPartsChanged()
        {
            DisplayAvailableBendParts();
        }

        protected override void OnBecameVisible()
        {
            MachineProxy.ResetRequestedBendPart();

            DisplayAvailableBendParts();

            UpdateCommandExecutability();
        }

        private void UpdateCommandExecutability()
        {
            LoadBendPart.ChangeCanExecute();
            LoadMoreBendParts.ChangeCanExecute();
        }

        private void DisplayAvailableBendParts()
        {
            var availableBendParts = DataManager.GetAvailableBendParts();

            if( availableBendParts.Any() )
            {
                foreach( var bendPart in availableBendParts )
                {
                    // New names go to the front, so later names in the source end up above earlier
                    // ones; names already present keep their place.
                    if( !CachedBendParts.Contains( bendPart.Name ) )
                    {
                        CachedBendParts.Insert( 0 , bendPart.Name );
                    }
                }

                // Integer division counts only full pages: 45 names give 45 / 20 = 2, so the next
                // request asks for page 2.
                _loadedPages = Math.Max( CachedBendParts.Count / PAGE_SIZE , 0 );
            }
            else
            {
                // With no available parts the list and page count reset, and the first page is
                // requested.
                CachedBendParts.Clear();
                _loadedPages = 0;
                LoadMoreBendParts.Execute( null );
            }

            // Runs on both branches, ending the busy state set by LoadMoreBendParts.
            IsLoading = false;
        }
    }
}
