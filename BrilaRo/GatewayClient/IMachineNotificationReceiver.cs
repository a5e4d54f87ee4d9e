using System;
using System.Threading.Tasks;

namespace BrilaRo.GatewayClient
{
	/// <summary>
	/// Provides methods for receiving notifications from the machine.
	/// </summary>
	public interface IMachineNotificationReceiver
	{
		/// <summary>
		/// Tracks the state last reported through MachineConnectionChanged.
		/// </summary>
		bool IsConnected { get; }
		void Start();
		Task Stop();

		event EventHandler FeatureStateChanged;
		event EventHandler MachineStateChanged;
		event EventHandler BendPartChanged;
		event EventHandler BendProcessChanged;
		/// <summary>
		/// The bool argument gives the new connection state.
		/// </summary>
		event EventHandler<bool> MachineConnectionChanged;
		event EventHandler PairingKeyRevoked;
	}
}
