/*
 * Describes a horn by height, length and unit, resolving a Translator through DependencyService
 * when constructed.
 */
using BrilaRo.Localization;
using Xamarin.Forms;

namespace BrilaRo.Models
{
	public class Horn
	{
		public Horn(double height, double length, string unit)
		{
			Translator = DependencyService.Get<Translator>();
			Height = height;
			Length = length;
			UnitString = unit;
		}

        public ITranslator Translator
        {
            get; private set;
        }

		public double Height { get; private set; }

		public double Length { get; private set; }

		public string UnitString { get; private set; }

        public string Id
        {
            // Joins the numbers and unit with no separator: height 12.5, length 100 and "mm" give
            // "12.5100mm" under a dot-decimal culture.
            get { return string.Format("{0}{1}{2}", Height, Length, UnitString); }
        }

        public string Details
        {
            // Each number keeps up to three decimals, so the same horn reads "12.5x100 mm".
            get { return string.Format("{0}x{1} {2}", Height.ToString("########0.###"), Length.ToString("########0.###"), UnitString);}
        }
	}
}
