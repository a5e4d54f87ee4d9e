/*
 * Declares the localized texts the UI displays. There is one read-only string property for each
 * button label, header, field name, dialog button and message. GetCorrectionDisplayName is the
 * only method here; it maps a correction type given as a string to display text, so new correction
 * types need no new property.
 */
namespace BrilaRo.Localization
{
    public interface ITranslator
    {
        string InfoButtonLabel { get; }

        string LoadButtonLabel { get; }

        string ToolsButtonLabel { get; }

        string SetupButtonLabel { get; }

        string ProductionButtonLabel { get; }

        string Comments { get; }

        string SetupPlan { get; }

        string LowerTool { get; }

        string UpperTool { get; }

        string ScanQRButtonLabel { get; }

        string ToolListHeader { get; }

        string SetupListHeader { get; }

        string StationListHeader { get; }

        string CorrectionFavorites { get; }

        string WelcomeText { get; }

        string PleaseScanQRText { get; }

        string PairButtonLabel { get; }

        string DisconnectButtonLabel { get; }

        string CorrectionValue { get; }

        /// <summary>
        /// Labels for the two correction kinds, absolute and relative.
        /// </summary>
        string AbsoluteCorrection { get; }
        
        string RelativeCorrection { get; }

        string ProductionStep { get; }

        string RightHorn { get; }

        string LeftHorn { get; }

        string Height { get; }

        string Length { get; }

        string ToolSetup { get; }

        string ToolStation { get; }

        string BendPartId { get; }

        string ScanQRInstructions { get; }

        string IsProducibleLabel { get; }

        string AxisGroup { get; }

        string Axis { get; }

        /// <summary>
        /// Dialog button and title texts.
        /// </summary>
        string Ok { get; }

        string Error { get; }

        /// <summary>
        /// Message texts for pairing that was revoked or failed, and for a correction that was
        /// rejected.
        /// </summary>
        string PairingKeyRevoked { get; }

        string PairingFailed { get; }

        string InvalidCorrection { get; }

        string Cancel { get; }

        string Correction { get; }

        /// <summary>
        /// These four labels share their names with the non-None members of OvertakeMode.
        /// </summary>
        string Station { get; }

        string Parallel { get; }

        string Part { get; }

        string Process { get; }

        string StateChangeError { get; }

        string LoadingBendPartFailed { get; }

        /// <summary>
        /// Takes the type as a string rather than an enum.
        /// </summary>
        string GetCorrectionDisplayName(string type);

        string LeftToolOffset { get; }

        string TotalToolLength { get; }

        string Save { get; }

        string Discard { get; }

        /// <summary>
        /// Prompt text, together with the Save and Discard labels just above it.
        /// </summary>
        string SavePendingChangesQuestion { get; }

        /// <summary>
        /// Labels for describing a value's allowed range and its reference value.
        /// </summary>
        string ValueRange { get; }

        string ReferenceValue { get; }

        string Min { get; }

        string Max { get; }
        
        string LoadBendPartButtonLabel { get; }
    }
}
