using System.ComponentModel;

namespace BrilaRo.Models
{
    /// <summary>
    /// A tool segment in the tool list, with how many of it the selected stations need.
    /// </summary>
    public class ToolSegmentDescription : INotifyPropertyChanged
    {
        private int _amount = 1;

        public ToolSegmentDescription(string name, double length, string unitString, Horn leftHorn, Horn rightHorn)
        {
            Name = name;
            Length = length;
            UnitString = unitString;
            LeftHorn = leftHorn;
            RightHorn = rightHorn;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public double Length { get; private set; }

        public string UnitString { get; private set; }

        public Horn LeftHorn { get; private set; }

        public Horn RightHorn { get; private set; }

        /// <summary>
        /// Two segments with the same id are the same tool.
        /// </summary>
        public string Id
        {
            get { return string.Format("{0}|{1}|{2}|{3}|{4}", Name, Length, UnitString, LeftHorn?.Id, RightHorn?.Id); }
        }

        public int Amount
        {
            get { return _amount; }
            set
            {
                _amount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Amount)));
            }
        }
    }
}
