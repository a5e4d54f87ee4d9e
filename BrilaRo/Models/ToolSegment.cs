namespace BrilaRo.Models
{
    /// <summary>
    /// One tool segment; a horn is null where the segment has none.
    /// </summary>
    public class ToolSegment
    {
        public ToolSegment(double length, string unitString, Horn leftHorn, Horn rightHorn)
        {
            Length = length;
            UnitString = unitString;
            LeftHorn = leftHorn;
            RightHorn = rightHorn;
        }

        public double Length { get; private set; }

        public string UnitString { get; private set; }

        public Horn LeftHorn { get; private set; }

        public Horn RightHorn { get; private set; }
    }
}
