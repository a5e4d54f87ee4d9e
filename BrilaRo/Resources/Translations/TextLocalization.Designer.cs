#pragma warning disable 1591

namespace BrilaRo.Resources.Translations {
    using System.Reflection;

    /// <summary>
    ///  A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TextLocalization {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TextLocalization() {
        }

        /// <summary>
        ///  Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BrilaRo.Resources.Translations.TextLocalization", typeof(TextLocalization).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///  Overrides the current thread's CurrentUICulture property for all
        ///  resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AbsoluteCorrection {
            get {
                return ResourceManager.GetString("AbsoluteCorrection", resourceCulture);
            }
        }

        internal static string Axis {
            get {
                return ResourceManager.GetString("Axis", resourceCulture);
            }
        }

        internal static string AxisGroup {
            get {
                return ResourceManager.GetString("AxisGroup", resourceCulture);
            }
        }

        internal static string BendingSpeedDown {
            get {
                return ResourceManager.GetString("BendingSpeedDown", resourceCulture);
            }
        }

        internal static string BendingSpeedUp {
            get {
                return ResourceManager.GetString("BendingSpeedUp", resourceCulture);
            }
        }

        internal static string BendPartId {
            get {
                return ResourceManager.GetString("BendPartId", resourceCulture);
            }
        }

        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        internal static string ClampingPoint {
            get {
                return ResourceManager.GetString("ClampingPoint", resourceCulture);
            }
        }

        internal static string Comments {
            get {
                return ResourceManager.GetString("Comments", resourceCulture);
            }
        }

        internal static string Correction {
            get {
                return ResourceManager.GetString("Correction", resourceCulture);
            }
        }

        internal static string CorrectionFavorites {
            get {
                return ResourceManager.GetString("CorrectionFavorites", resourceCulture);
            }
        }

        internal static string CorrectionValue {
            get {
                return ResourceManager.GetString("CorrectionValue", resourceCulture);
            }
        }

        internal static string Discard {
            get {
                return ResourceManager.GetString("Discard", resourceCulture);
            }
        }

        internal static string DisconnectButtonLabel {
            get {
                return ResourceManager.GetString("DisconnectButtonLabel", resourceCulture);
            }
        }

        internal static string DynamicCrowningFactor {
            get {
                return ResourceManager.GetString("DynamicCrowningFactor", resourceCulture);
            }
        }

        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        internal static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }

        internal static string HydroCushionPressure {
            get {
                return ResourceManager.GetString("HydroCushionPressure", resourceCulture);
            }
        }

        internal static string InfoButtonLabel {
            get {
                return ResourceManager.GetString("InfoButtonLabel", resourceCulture);
            }
        }

        internal static string InvalidCorrection {
            get {
                return ResourceManager.GetString("InvalidCorrection", resourceCulture);
            }
        }

        internal static string IsProducibleLabel {
            get {
                return ResourceManager.GetString("IsProducibleLabel", resourceCulture);
            }
        }

        internal static string LeftHorn {
            get {
                return ResourceManager.GetString("LeftHorn", resourceCulture);
            }
        }

        internal static string LeftToolOffset {
            get {
                return ResourceManager.GetString("LeftToolOffset", resourceCulture);
            }
        }

        internal static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }

        internal static string LoadBendPartButtonLabel {
            get {
                return ResourceManager.GetString("LoadBendPartButtonLabel", resourceCulture);
            }
        }

        internal static string LoadButtonLabel {
            get {
                return ResourceManager.GetString("LoadButtonLabel", resourceCulture);
            }
        }

        internal static string LoadingBendPartFailed {
            get {
                return ResourceManager.GetString("LoadingBendPartFailed", resourceCulture);
            }
        }

        internal static string LowerTool {
            get {
                return ResourceManager.GetString("LowerTool", resourceCulture);
            }
        }

        internal static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }

        internal static string MeasuredAngleLeft {
            get {
                return ResourceManager.GetString("MeasuredAngleLeft", resourceCulture);
            }
        }

        internal static string MeasuredAngleRight {
            get {
                return ResourceManager.GetString("MeasuredAngleRight", resourceCulture);
            }
        }

        internal static string MeasuredAngleSectorStepRadius {
            get {
                return ResourceManager.GetString("MeasuredAngleSectorStepRadius", resourceCulture);
            }
        }

        internal static string MeasuredAngleStandard {
            get {
                return ResourceManager.GetString("MeasuredAngleStandard", resourceCulture);
            }
        }

        internal static string MeasuredAngleStepRadius {
            get {
                return ResourceManager.GetString("MeasuredAngleStepRadius", resourceCulture);
            }
        }

        internal static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }

        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        internal static string PairButtonLabel {
            get {
                return ResourceManager.GetString("PairButtonLabel", resourceCulture);
            }
        }

        internal static string PairingKeyRevoked {
            get {
                return ResourceManager.GetString("PairingKeyRevoked", resourceCulture);
            }
        }

        internal static string Parallel {
            get {
                return ResourceManager.GetString("Parallel", resourceCulture);
            }
        }

        internal static string Part {
            get {
                return ResourceManager.GetString("Part", resourceCulture);
            }
        }

        internal static string PleaseScanQRText {
            get {
                return ResourceManager.GetString("PleaseScanQRText", resourceCulture);
            }
        }

        internal static string PressForce {
            get {
                return ResourceManager.GetString("PressForce", resourceCulture);
            }
        }

        internal static string PressTime {
            get {
                return ResourceManager.GetString("PressTime", resourceCulture);
            }
        }

        internal static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }

        internal static string ProductionButtonLabel {
            get {
                return ResourceManager.GetString("ProductionButtonLabel", resourceCulture);
            }
        }

        internal static string ProductionStep {
            get {
                return ResourceManager.GetString("ProductionStep", resourceCulture);
            }
        }

        internal static string ReferenceValue {
            get {
                return ResourceManager.GetString("ReferenceValue", resourceCulture);
            }
        }

        internal static string RelativeCorrection {
            get {
                return ResourceManager.GetString("RelativeCorrection", resourceCulture);
            }
        }

        internal static string RightHorn {
            get {
                return ResourceManager.GetString("RightHorn", resourceCulture);
            }
        }

        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        internal static string SavePendingChangesQuestion {
            get {
                return ResourceManager.GetString("SavePendingChangesQuestion", resourceCulture);
            }
        }

        internal static string ScanQRButtonLabel {
            get {
                return ResourceManager.GetString("ScanQRButtonLabel", resourceCulture);
            }
        }

        internal static string ScanQRInstructions {
            get {
                return ResourceManager.GetString("ScanQRInstructions", resourceCulture);
            }
        }

        internal static string SetupButtonLabel {
            get {
                return ResourceManager.GetString("SetupButtonLabel", resourceCulture);
            }
        }

        internal static string SetupListHeader {
            get {
                return ResourceManager.GetString("SetupListHeader", resourceCulture);
            }
        }

        internal static string SetupPlan {
            get {
                return ResourceManager.GetString("SetupPlan", resourceCulture);
            }
        }

        internal static string SpeedCommutationPointDown {
            get {
                return ResourceManager.GetString("SpeedCommutationPointDown", resourceCulture);
            }
        }

        internal static string SpeedCommutationPointUp {
            get {
                return ResourceManager.GetString("SpeedCommutationPointUp", resourceCulture);
            }
        }

        internal static string StateChangeError {
            get {
                return ResourceManager.GetString("StateChangeError", resourceCulture);
            }
        }

        internal static string StaticCrowning {
            get {
                return ResourceManager.GetString("StaticCrowning", resourceCulture);
            }
        }

        internal static string Station {
            get {
                return ResourceManager.GetString("Station", resourceCulture);
            }
        }

        internal static string StationListHeader {
            get {
                return ResourceManager.GetString("StationListHeader", resourceCulture);
            }
        }

        internal static string ToolListHeader {
            get {
                return ResourceManager.GetString("ToolListHeader", resourceCulture);
            }
        }

        internal static string ToolsButtonLabel {
            get {
                return ResourceManager.GetString("ToolsButtonLabel", resourceCulture);
            }
        }

        internal static string ToolSetup {
            get {
                return ResourceManager.GetString("ToolSetup", resourceCulture);
            }
        }

        internal static string ToolStation {
            get {
                return ResourceManager.GetString("ToolStation", resourceCulture);
            }
        }

        internal static string TotalToolLength {
            get {
                return ResourceManager.GetString("TotalToolLength", resourceCulture);
            }
        }

        internal static string UpperDeadCentre {
            get {
                return ResourceManager.GetString("UpperDeadCentre", resourceCulture);
            }
        }

        internal static string UpperTool {
            get {
                return ResourceManager.GetString("UpperTool", resourceCulture);
            }
        }

        internal static string ValueRange {
            get {
                return ResourceManager.GetString("ValueRange", resourceCulture);
            }
        }

        internal static string WelcomeText {
            get {
                return ResourceManager.GetString("WelcomeText", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
