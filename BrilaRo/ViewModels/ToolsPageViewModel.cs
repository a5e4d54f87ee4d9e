/*
 * Shows which tool segments a bend part needs, going from setup variant to stations to segments.
 * UpdateToolLists fetches a nested list from DataManager in which the outer index is the setup and
 * the inner index is the station; the Setups and Stations entries hold only these indices.
 * Choosing a setup rebuilds Stations and subscribes to each station's PropertyChanged. When a
 * station's IsSelected changes, Tools is rebuilt from all selected stations, and segments with the
 * same Id are merged into one entry with a higher Amount.
 */
namespace BrilaRo.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ComponentModel;
    using BrilaRo.Models;

    /// <summary>
    /// The view model for an overview of all tools.
    /// </summary>
    public class ToolsPageViewModel : BaseViewModel
    {
        private SelectableToolSetup _currentSetup;

        /// <summary>
        /// The outer index matches SelectableToolSetup.SetupIndex and the inner index matches
        /// SelectableToolStation.StationIndex; the whole list is replaced on each refresh.
        /// </summary>
        private List<List<ToolStationSetup>> _toolSetups;

        /// <summary>
        /// Gets the list of selectable tool setup variants.
        /// </summary>
        public ObservableCollection<SelectableToolSetup> Setups { get; private set; }

        /// <summary>
        /// Gets the list of selectable tool stations of the selected setup variant.
        /// </summary>
        public ObservableCollection<SelectableToolStation> Stations { get; private set; }

        /// <summary>
        /// Gets the list of required tool segments by the selected stations of the selected setup variant.
        /// </summary>
        public ObservableCollection<ToolSegmentDescription> Tools { get; private set; }

        /// <summary>
        /// Gets or sets the currently selected setup variant.
        /// </summary>
        public SelectableToolSetup CurrentSetup
        {
            get
            {
                return _currentSetup;
            }
            set
            {
                SetObservableProperty( ref _currentSetup , value );

                // Every assignment rebuilds the station list; ShowStationsOfSelectedSetup returns
                // at once for null.
                ShowStationsOfSelectedSetup( CurrentSetup );
            }
        }

        public ToolsPageViewModel() : base( AppState.Tools )
        {
            Setups = new ObservableCollection<SelectableToolSetup>();
            Stations = new ObservableCollection<SelectableToolStation>();
            Tools = new ObservableCollection<ToolSegmentDescription>();
        }

        protected override void OnBendPartChanged()
        {
            UpdateToolLists();
        }

        protected override void OnBecameVisible()
        {
            UpdateToolLists();
        }

        private void UpdateToolLists()
        {
            _toolSetups = DataManager.GetToolList( MachineProxy.CurrentBendPart );

            PopulateSetupList();

            // Choosing the first setup fills Stations and Tools; with no setups this assigns null
            // and both lists stay empty.
            CurrentSetup = Setups.FirstOrDefault();
        }

        private void ClearStationList()
        {
            foreach( var station in Stations )
            {
                // Handlers are removed before clearing, so stations that are thrown away no longer
                // trigger a tool rebuild.
                station.PropertyChanged -= OnStationSelectionChanged;
            }

            Stations.Clear();
        }

        private void PopulateSetupList()
        {
            // Assigning null does nothing to the station list, so the stations and tools are
            // cleared explicitly below.
            CurrentSetup = null;
            Setups.Clear();

            ClearStationList();
            Tools.Clear();

            int i = 0;
            foreach( var setup in _toolSetups )
            {
                // Each entry carries only its index into _toolSetups; the setup's contents are
                // read later through that index.
                Setups.Add( new SelectableToolSetup( i ) );
                ++i;
            }
        }

        private void ShowStationsOfSelectedSetup( SelectableToolSetup setup )
        {
            if( setup == null )
            {
                return;
            }

            ClearStationList();
            var toolStations = _toolSetups[setup.SetupIndex];

            int i = 0;
            foreach( var toolStation in toolStations )
            {
                var station = new SelectableToolStation( setup.SetupIndex , i );
                station.PropertyChanged += OnStationSelectionChanged;

                Stations.Add( station );
                ++i;
            }

            // Rebuilds Tools for the new station list; only stations whose IsSelected is already
            // true contribute.
            ShowToolsOfSelectedStations();
        }

        private void OnStationSelectionChanged( object sender , PropertyChangedEventArgs arg )
        {
            // Only selection changes affect the tool list; other property changes on a station are
            // ignored.
            if( arg.PropertyName == "IsSelected" )
            {
                ShowToolsOfSelectedStations();
            }
        }

        private void ShowToolsOfSelectedStations()
        {
            Tools.Clear();

            var stations = Stations.Where( x => x.IsSelected );

            var toolsOfStations = new List<ToolSegmentDescription>();
            foreach( var selectedStation in stations )
            {
                var station = _toolSetups[selectedStation.SetupIndex][selectedStation.StationIndex];
                // Lower segments come before upper ones, and each segment is tagged with the name
                // of its tool setup.
                var lowerTools = station.LowerToolSetup.Segments.Select( x => new ToolSegmentDescription( station.LowerToolSetup.Name , x.Length , x.UnitString , x.LeftHorn , x.RightHorn ) ).ToList();
                var upperTools = station.UpperToolSetup.Segments.Select( x => new ToolSegmentDescription( station.UpperToolSetup.Name , x.Length , x.UnitString , x.LeftHorn , x.RightHorn ) ).ToList();

                toolsOfStations.AddRange( lowerTools );
                toolsOfStations.AddRange( upperTools );
            }

            foreach( var toolSegment in toolsOfStations )
            {
                // Each segment is searched for in Tools by Id; if two selected stations use a
                // segment with the same Id, one entry is kept and its Amount is raised by one.
                var entry = Tools.FirstOrDefault( x => x.Id == toolSegment.Id );
                if( entry != null )
                {
                    // Entry for that tool does already exist - increase quantity amount
                    entry.Amount = entry.Amount + 1;
                }
                else
                {
                    Tools.Add( toolSegment );
                }
            }
        }
    }
}
