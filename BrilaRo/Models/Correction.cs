/*
 * One correction passed to MachineProxy.ApplyCorrection: an integer type, a value and an overtake
 * mode, all fixed by the constructor.
 */
namespace BrilaRo.Models
{
    public class Correction
    {
        public Correction(int correctionType, double correctionValue, OvertakeMode overtakeMode)
        {
            CorrectionType = correctionType;
            CorrectionValue = correctionValue;
            OvertakeMode = overtakeMode;
        }

        public int CorrectionType { get; private set; }

        public double CorrectionValue { get; private set; }

        public OvertakeMode OvertakeMode { get; private set; }
    }
}
