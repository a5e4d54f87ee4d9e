/*
 * Lists the features that ToggleMachineFeature switches and GetMachineFeatureIcon draws. The
 * values run from 0.
 */
namespace BrilaRo.Models
{
    public enum MachineFeature
    {
        FrontLight,
        BackLight,
        EnergySaver,
        OilCooling,
        Laser,
        UpperToolClamp,
        LowerToolClamp,
        MainMotor,
    }
}
