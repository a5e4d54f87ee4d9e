/*
 * Holds a value with its correction, minimum, maximum and unit; every number is nullable so each
 * can be absent, and all properties stay settable.
 */
namespace BrilaRo.Models
{
	public class CorrectionValue
	{
        public CorrectionValue(double? value, double? correction, double? minimum, double? maximum, string unit)
		{
			Value = value;
			Correction = correction;
			Minimum = minimum;
			Maximum = maximum;
			Unit = unit;
		}

        public double? Value
        {
            get;set;
        }

        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double? Correction { get; set; }

        public string Unit { get; set; } 
	}
}
