using System;
using System.Threading.Tasks;

namespace BrilaRo.GatewayClient
{
    /// <summary>
    /// Pushes machine-side changes to the app between Start and Stop.
    /// </summary>
    public interface IMachineNotificationReceiver
    {
        event EventHandler FeatureStateChanged;
        event EventHandler MachineStateChanged;
        event EventHandler BendPartChanged;
        event EventHandler BendProcessChanged;
        /// <summary>
        /// The bool argument is the new connection state.
        /// </summary>
        event EventHandler<bool> MachineConnectionChanged;
        event EventHandler PairingKeyRevoked;

        bool IsConnected { get; }

        void Start();
        Task Stop();
    }
}
