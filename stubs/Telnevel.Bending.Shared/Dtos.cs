// Replacement of Telnevel.Bending.Shared (not served by any registry here): the DTOs of the
// gateway's REST API v1, with the members that the app and the gateway stand-in use.
using System.Collections.Generic;
using Telnevel.Bending.Shared.Notifications;

namespace Telnevel.Bending.Shared.DTOs
{
    public enum EMachineStateView
    {
        Unknown,
        Home,
        Load,
        Production,
        ToolSetup
    }

    public class MachineStateViewDto
    {
        public EMachineStateView Current { get; set; }
    }

    /// <summary>
    /// A null state means the machine has no such feature.
    /// </summary>
    public class MachineFeatureStatesDto
    {
        public string Description { get; set; }
        public string CurrentBendPart { get; set; }
        public bool EngineState { get; set; }
        public bool? FrontLightState { get; set; }
        public bool? BackLightState { get; set; }
        public bool? LaserState { get; set; }
        public bool? EnergySaverState { get; set; }
        public bool? OilCoolerState { get; set; }
        public bool? UpperToolClampingState { get; set; }
        public bool? LowerToolClampingState { get; set; }
    }

    public class BendPartActionDto
    {
        public string BendPartName { get; set; }
        public bool SavePendingChanges { get; set; }
        public string BendPartComment { get; set; }
    }

    public class ImageDto
    {
        public int Height { get; set; }
        public int Width { get; set; }
        public byte[] RawPngData { get; set; }
    }

    public class BendPartDto
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public bool IsProducible { get; set; }
        public byte[] Img2D { get; set; }
        public byte[] Img3D { get; set; }
        /// <summary>
        /// Each inner list holds the stations of one tool setup.
        /// </summary>
        public List<List<ToolStationSetupDto>> ToolSetupPlan { get; set; }
        public List<ProductionStepDto> BendProcess { get; set; }
    }

    public class AvailableBendPartDto
    {
        public string Name { get; set; }
        public byte[] Image { get; set; }
    }

    public class ProductionStepDto : ImageDto
    {
        public int StepId { get; set; }
    }

    public class ToolStationSetupDto
    {
        public ToolSetupDto UpperToolSetup { get; set; }
        public ToolSetupDto LowerToolSetup { get; set; }
        public ImageDto SetupImage { get; set; }
    }

    public class ToolSetupDto
    {
        public string Name { get; set; }
        public ToolPositionDto ToolPosition { get; set; }
        public List<ToolSegmentDto> ToolSegments { get; set; }
        public ImageDto ToolImage { get; set; }
    }

    public class ToolPositionDto
    {
        public double LeftOffset { get; set; }
        public double TotalLength { get; set; }
        public string UnitString { get; set; }
    }

    public class ToolSegmentDto
    {
        public double Length { get; set; }
        public string UnitString { get; set; }
        public Horn LeftHorn { get; set; }
        public Horn RightHorn { get; set; }
    }

    public class Horn
    {
        public double Height { get; set; }
        public double Length { get; set; }
        public string UnitString { get; set; }
    }

    public class CorrectionType
    {
        public int CorrectionId { get; set; }
        public bool IsAxisGroupPosition { get; set; }
        public bool IsAxisPosition { get; set; }
        public bool IsBendProcessParameter { get; set; }
        public bool IsMeasuredAngle { get; set; }
        public bool IsRelative { get; set; }
    }

    public class CorrectionValue
    {
        public double? Value { get; set; }
        public double? Correction { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public string Unit { get; set; }
    }

    public class CorrectionFavoriteDto
    {
        public string DisplayName { get; set; }
        public CorrectionType CorrectionType { get; set; }
        public CorrectionValue Value { get; set; }
        /// <summary>
        /// Counts from 0.
        /// </summary>
        public int BendProcessStep { get; set; }
    }

    public class CorrectionActionDto
    {
        public CorrectionActionDto(int correctionType, double correctionValue, int overtakeMode)
        {
            CorrectionType = correctionType;
            CorrectionValue = correctionValue;
            OvertakeMode = overtakeMode;
        }

        public int CorrectionType { get; private set; }
        public double CorrectionValue { get; private set; }
        public int OvertakeMode { get; private set; }
    }

    public class ProductionActionDto
    {
        public ProductionActionDto(int stepId)
        {
            StepId = stepId;
        }

        /// <summary>
        /// Counts from 1.
        /// </summary>
        public int StepId { get; private set; }
    }

    public class LanguageDto
    {
        public string Language { get; set; }
    }

    public class NotificationModeDto
    {
        public bool UsePolling { get; set; }
        public int PollingIntervalMs { get; set; }
    }

    public class NotificationsDto
    {
        public List<MessageTypes> Notifications { get; set; }
    }
}
