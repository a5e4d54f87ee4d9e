/*
 * Holds one unchanging snapshot of the machine's feature states; only the constructors assign its
 * values.
 */
namespace BrilaRo.Models
{
    /// <summary>
    /// Feature states of the machine as reported by the gateway. A null state means the machine
    /// lacks that feature.
    /// </summary>
    public class MachineStateDetails
    {
        /// <summary>
        /// Leaves the description and bend part null, EngineState false and each optional state
        /// null, the same as a machine that lacks all those features.
        /// </summary>
        public MachineStateDetails()
        {
        }

        /// <summary>
        /// Values are stored as given, without checks; a null description or bend part is kept.
        /// </summary>
        public MachineStateDetails(string machineDescription, string currentBendPart, bool engineState, bool? frontLightState, bool? backLightState, bool? laserState, bool? energySaverState, bool? oilCoolerState, bool? upperToolClampState, bool? lowerToolClampState)
        {
            MachineDescription = machineDescription;
            CurrentBendPart = currentBendPart;
            EngineState = engineState;
            FrontLightState = frontLightState;
            BackLightState = backLightState;
            LaserState = laserState;
            EnergySaverState = energySaverState;
            OilCoolerState = oilCoolerState;
            UpperToolClampState = upperToolClampState;
            LowerToolClampState = lowerToolClampState;
        }

        public string MachineDescription { get; private set; }

        public string CurrentBendPart { get; private set; }

        /// <summary>
        /// Unlike the other states, this one is a plain bool, so it cannot be reported as absent.
        /// </summary>
        public bool EngineState { get; private set; }

        public bool? FrontLightState { get; private set; }

        public bool? BackLightState { get; private set; }

        public bool? LaserState { get; private set; }

        public bool? EnergySaverState { get; private set; }

        public bool? OilCoolerState { get; private set; }

        public bool? UpperToolClampState { get; private set; }

        public bool? LowerToolClampState { get; private set; }
    }
}
