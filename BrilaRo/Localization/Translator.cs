/*
 * Looks up the operator-facing texts in the app's resource tables and picks the table from Culture
 * on every lookup. Each text property passes its own name as the resource key, so the one private
 * Get serves all of them. GetCorrectionDisplayName adds a fallback for correction names that come
 * from the machine. Because the table is picked per call, setting Culture takes effect on the next
 * property read, and bound views update only when PropertyChanged tells them to read again.
 */
using System.Globalization;
using System.Resources;
using BrilaRo.Resources.Translations;

namespace BrilaRo.Localization
{
    /// <summary>
    /// Gives the texts of TextLocalization, or of TextLocalization_tw while Culture is zh-TW.
    /// </summary>
    public class Translator : ITranslator
    {
        public Translator()
        {
            // The device's UI language decides until Culture is set from the gateway. Culture must
            // stay non-null, because Get reads its Name.
            Culture = CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// The gateway's language, set by MachineProxy on connect.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof makes the property name the resource key, so renaming a property changes the key
        /// that is looked up. A key missing from the table yields null.
        /// </summary>
        public string InfoButtonLabel => Get(nameof(InfoButtonLabel));

        public string LoadButtonLabel => Get(nameof(LoadButtonLabel));

        public string ToolsButtonLabel => Get(nameof(ToolsButtonLabel));

        public string SetupButtonLabel => Get(nameof(SetupButtonLabel));

        public string ProductionButtonLabel => Get(nameof(ProductionButtonLabel));

        public string Comments => Get(nameof(Comments));

        public string SetupPlan => Get(nameof(SetupPlan));

        public string LowerTool => Get(nameof(LowerTool));

        public string UpperTool => Get(nameof(UpperTool));

        public string ScanQRButtonLabel => Get(nameof(ScanQRButtonLabel));

        public string ToolListHeader => Get(nameof(ToolListHeader));

        public string SetupListHeader => Get(nameof(SetupListHeader));

        public string StationListHeader => Get(nameof(StationListHeader));

        public string CorrectionFavorites => Get(nameof(CorrectionFavorites));

        public string WelcomeText => Get(nameof(WelcomeText));

        public string PleaseScanQRText => Get(nameof(PleaseScanQRText));

        public string PairButtonLabel => Get(nameof(PairButtonLabel));

        public string DisconnectButtonLabel => Get(nameof(DisconnectButtonLabel));

        public string CorrectionValue => Get(nameof(CorrectionValue));

        public string AbsoluteCorrection => Get(nameof(AbsoluteCorrection));

        public string RelativeCorrection => Get(nameof(RelativeCorrection));

        public string ProductionStep => Get(nameof(ProductionStep));

        public string RightHorn => Get(nameof(RightHorn));

        public string LeftHorn => Get(nameof(LeftHorn));

        public string Height => Get(nameof(Height));

        public string Length => Get(nameof(Length));

        public string ToolSetup => Get(nameof(ToolSetup));

        public string ToolStation => Get(nameof(ToolStation));

        public string BendPartId => Get(nameof(BendPartId));

        public string ScanQRInstructions => Get(nameof(ScanQRInstructions));

        public string IsProducibleLabel => Get(nameof(IsProducibleLabel));

        public string AxisGroup => Get(nameof(AxisGroup));

        public string Axis => Get(nameof(Axis));

        public string Ok => Get(nameof(Ok));

        public string Error => Get(nameof(Error));

        public string PairingKeyRevoked => Get(nameof(PairingKeyRevoked));

        public string PairingFailed => Get(nameof(PairingFailed));

        public string InvalidCorrection => Get(nameof(InvalidCorrection));

        public string Cancel => Get(nameof(Cancel));

        public string Correction => Get(nameof(Correction));

        public string Station => Get(nameof(Station));

        public string Parallel => Get(nameof(Parallel));

        public string Part => Get(nameof(Part));

        public string Process => Get(nameof(Process));

        public string StateChangeError => Get(nameof(StateChangeError));

        public string LoadingBendPartFailed => Get(nameof(LoadingBendPartFailed));

        public string LeftToolOffset => Get(nameof(LeftToolOffset));

        public string TotalToolLength => Get(nameof(TotalToolLength));

        public string Save => Get(nameof(Save));

        public string Discard => Get(nameof(Discard));

        public string SavePendingChangesQuestion => Get(nameof(SavePendingChangesQuestion));

        public string ValueRange => Get(nameof(ValueRange));

        public string ReferenceValue => Get(nameof(ReferenceValue));

        public string Min => Get(nameof(Min));

        public string Max => Get(nameof(Max));

        /// <summary>
        /// Like the others, this is evaluated on each read, so the text is never cached in this
        /// class.
        /// </summary>
        public string LoadBendPartButtonLabel => Get(nameof(LoadBendPartButtonLabel));

        /// <summary>
        /// The text named after the correction type, or the type itself where there is none.
        /// </summary>
        public string GetCorrectionDisplayName(string type)
        {
            // Null or empty types are returned as they are, without a lookup, since
            // ResourceManager.GetString rejects a null name. Otherwise an unknown name falls back
            // to itself: for a type "XYZ" with no entry, GetString gives null and "XYZ" is
            // returned.
            return string.IsNullOrEmpty(type) ? type : Get(type) ?? type;
        }

        private string Get(string name)
        {
            // The match is exact on the culture name, so only zh-TW selects the second table;
            // zh-CN, zh-HK and all other names use TextLocalization.
            ResourceManager texts = Culture.Name == "zh-TW" ? TextLocalization_tw.ResourceManager : TextLocalization.ResourceManager;
            // GetString without a culture argument resolves within the table using the thread's
            // current UI culture, not Culture.
            return texts.GetString(name);
        }
    }
}
