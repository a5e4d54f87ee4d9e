/*
 * Describes a correction kind by an integer id plus flags for axis position, axis group position,
 * bend process parameter, measured angle and relative values. Like CorrectionValue and unlike the
 * other models here, every property has a public setter, so instances can change after
 * construction.
 */
namespace BrilaRo.Models
{
    public class CorrectionType
    {
        public CorrectionType(int correctionId, bool isAxisGroupPosition, bool isAxisPosition, bool isBendProcessParameter, bool isMeasuredAngle, bool isRelative)
        {
            CorrectionId = correctionId;
            IsAxisGroupPosition = isAxisGroupPosition;
            IsAxisPosition = isAxisPosition;
            IsBendProcessParameter = isBendProcessParameter;
            IsMeasuredAngle = isMeasuredAngle;
            IsRelative = isRelative;
        }

        public int CorrectionId { get; set; }

        public bool IsAxisGroupPosition { get; set; }

        public bool IsAxisPosition { get; set; }

        public bool IsBendProcessParameter { get; set; }

        public bool IsMeasuredAngle { get; set; }

        public bool IsRelative { get; set; }
    }
}
