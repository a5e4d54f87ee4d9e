using System.Globalization;
using BrilaRo.Localization;
using Xamarin.Forms;

namespace BrilaRo.Models
{
    /// <summary>
    /// A correction offered for one step of the bend process. BendProcessStep counts from 0.
    /// </summary>
    public class CorrectionFavorite
    {
        private readonly string _name;
        private readonly ITranslator _translator;

        public CorrectionFavorite(string name, CorrectionType correctionType, CorrectionValue value, int bendProcessStep)
        {
            _translator = DependencyService.Get<Translator>();
            _name = name;
            CorrectionType = correctionType;
            Value = value;
            BendProcessStep = bendProcessStep;
        }

        /// <summary>
        /// The machine's name of the correction in the operator's language.
        /// </summary>
        public string DisplayName
        {
            get { return _translator.GetCorrectionDisplayName(_name); }
        }

        public CorrectionType CorrectionType { get; private set; }

        public CorrectionValue Value { get; private set; }

        public int BendProcessStep { get; private set; }

        /// <summary>
        /// The limits as keypad text, with a dot as decimal separator; empty when not given.
        /// </summary>
        public string Minimum
        {
            get { return Value.Minimum.HasValue ? Value.Minimum.Value.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        public string Maximum
        {
            get { return Value.Maximum.HasValue ? Value.Maximum.Value.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }
    }
}
