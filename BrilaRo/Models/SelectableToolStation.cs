using System.ComponentModel;

namespace BrilaRo.Models
{
    /// <summary>
    /// A station of a tool setup that the operator selects to see its tools.
    /// </summary>
    public class SelectableToolStation : INotifyPropertyChanged
    {
        private bool _isSelected;

        public SelectableToolStation(int setupIndex, int stationIndex)
        {
            SetupIndex = setupIndex;
            StationIndex = stationIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int SetupIndex { get; private set; }

        public int StationIndex { get; private set; }

        /// <summary>
        /// The number shown to the operator, counting from 1.
        /// </summary>
        public int Number
        {
            get { return StationIndex + 1; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }
    }
}
