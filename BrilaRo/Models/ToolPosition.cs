namespace BrilaRo.Models
{
    /// <summary>
    /// Where a tool stands on the beam: its offset from the left and its total length.
    /// </summary>
    public class ToolPosition
    {
        public ToolPosition(double leftOffset, double totalLength, string unitString)
        {
            LeftOffset = leftOffset;
            TotalLength = totalLength;
            UnitString = unitString;
        }

        public double LeftOffset { get; private set; }

        public double TotalLength { get; private set; }

        public string UnitString { get; private set; }
    }
}
