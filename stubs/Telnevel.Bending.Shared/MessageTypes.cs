// Replacement of Telnevel.Bending.Shared (not served by any registry here): the notification
// message types that the gateway sends, one byte a message on the socket or a list when polled.
namespace Telnevel.Bending.Shared.Notifications
{
    public enum MessageTypes
    {
        /// <summary>
        /// What ReadByte gives at the end of the stream.
        /// </summary>
        EndOfStream = -1,
        NothingChanged = 0,
        Keepalive = NothingChanged,
        FeaturesChanged = 1,
        FeatureStateChanged = FeaturesChanged,
        MachineStateChanged = 2,
        BendPartChanged = 3,
        BendProcessChanged = 4,
        PairingKeyRevoked = 5,
        /// <summary>
        /// Sent by the app to end the socket connection.
        /// </summary>
        Kill = 255
    }
}
