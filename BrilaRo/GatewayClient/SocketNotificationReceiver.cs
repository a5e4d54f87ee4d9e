using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Telnevel.Bending.Shared.Notifications;
using System.Text;
using BrilaRo.GatewayClient.TcpClient;
using Plugin.Connectivity;

namespace BrilaRo.GatewayClient
{
	/// <summary>
	/// Runs one background loop that connects to the gateway, sends the pairing key and raises
	/// events for each notification byte received, reconnecting after a connection loss until Stop
	/// is called.
	/// </summary>
	public class SocketNotificationReceiver : IMachineNotificationReceiver
	{
		public event EventHandler FeatureStateChanged;
		public event EventHandler MachineStateChanged;
		public event EventHandler BendPartChanged;
		public event EventHandler BendProcessChanged;
		public event EventHandler<bool> MachineConnectionChanged;
		public event EventHandler PairingKeyRevoked;

		/// <summary>
		/// Byte sent by the gateway to confirm a successful handshake.
		/// </summary>
		const byte HandshakeConfirmation = 253;

		/// <summary>
		/// Default timeout value for network-related operations. All tcp / connection operations should use this
		/// property.
		/// </summary>
		readonly TimeSpan _timeout = TimeSpan.FromSeconds(3);

		readonly ITcpClientFactory _factory;

		Uri _server;
		string _pairingKey;
		bool _runningRequired;
		ITcpClient _client;
		DateTime _lastConnectionAttempt;
		readonly object _lock = new object();
		Task _notificationLoop;

		/// <summary>
		/// Determines whether network connectivity is available.
		/// </summary>
		bool HasNetworkConnectivity => CrossConnectivity.Current.IsConnected;

		public SocketNotificationReceiver()
		{
			_factory = DependencyService.Get<ITcpClientFactory>();
		}

		public bool IsConnected { get; private set; }

		/// <summary>
		/// Configure the receiver to use the specified server address.
		/// </summary>
		public void Configure(Uri server, string pairingKey)
		{
			_server = server;
			_pairingKey = pairingKey;
		}

		/// <summary>
		/// Run the receiver task.
		/// </summary>
		public void Start()
		{
			_runningRequired = true;
			_lastConnectionAttempt = DateTime.MinValue;

			// The loop runs on a thread-pool task, so every event declared above is raised off the
			// UI thread.
			_notificationLoop = Task.Run(() => ProcessNotifications());
		}

		void ProcessNotifications()
		{
			try
			{
				// A revoked pairing key or an unexpected exception does not end this loop; the
				// inner catches swallow them and it reconnects until _runningRequired is cleared.
				while (_runningRequired)
				{
					try
					{
						// handle reconnection timeout, if connection attempts are too frequent.
						// break if we do not need to be running anymore because we already waited
						// too long. e.g. by stopping the application.
						while (!HasNetworkConnectivity || _lastConnectionAttempt > DateTime.Now.Subtract(_timeout))
						{
							if (!_runningRequired)
							{
								return;
							}

							Task.Delay(_timeout).Wait();
						}

						RunMainLoop();
					}
					catch (GatewayConnectionException)
					{
						// on connection loss, kill tcp client, update connection state, delay and try to reconnect
					}
					catch (PairingKeyRevokedException)
					{
						// on pairing key revokation, kill tcp client, update connection state and stop check

						if (PairingKeyRevoked != null)
						{
							PairingKeyRevoked(this, EventArgs.Empty);
						}
					}
					catch (Exception)
					{
						// catch all unrecoverable exceptions here and exit
					}
					finally
					{
						// Runs after every attempt, successful or not, so the next attempt starts
						// with no client and listeners see the link as down.
						CleanupClient();
						OnConnectionStateChanged(false);
					}
				}
			}
			catch (Exception)
			{
				// catch all unrecoverable exceptions here and exit
			}
			finally
			{
				// Runs once more when the loop ends, whether from Stop or an exception escaping
				// the wait loop.
				CleanupClient();
				OnConnectionStateChanged(false);
			}
		}

		void CleanupClient()
		{
			lock (_lock)
			{
				if (_client != null)
				{
					_client.Close();
					_client.Dispose();
					_client = null;
				}
			}
		}

		void RunMainLoop()
		{
			// Set before connecting, so a failed connect still counts toward the reconnect delay.
			_lastConnectionAttempt = DateTime.Now;
			_client = _factory.CreateClient(_timeout, _timeout);
			_client.Connect(_server.Host, _server.Port);

			// A handshake failure throws instead of returning false, so this branch is skipped
			// only when the connect itself did not succeed.
			if (_client.IsConnected && PerformHandshake(_client))
			{
				OnConnectionStateChanged(true);

				while (_runningRequired)
				{
					try
					{
						// The read times out after the 3-second read timeout, letting the loop
						// re-check _runningRequired at least that often.
						MessageTypes type = (MessageTypes)_client.ReadByte();
						ProcessMessage(type);
					}
					catch (TimeoutException)
					{
						// continue if no notification occurs within timeout
						// this ensures that the client is responsive to incoming requests (e.g. a kill request)
					}
				}
			}
		}

		/// <summary>
		/// Called from Stop on another thread, so it takes the same lock as CleanupClient to avoid
		/// touching a client that is being disposed.
		/// </summary>
		void InitiateLoopTermination()
		{
			lock (_lock)
			{
				_runningRequired = false;

				if (_client != null)
				{
					try
					{
						if (HasNetworkConnectivity && _client.IsConnected)
						{
							// Sending Kill lets the gateway end the session; closing the client
							// below also unblocks the pending read in the loop.
							_client.WriteByte((byte)MessageTypes.Kill);
						}
					}
					catch (Exception)
					{
						// ensure tcp client is closed, in case a socket exception occurs during communication
					}
					finally
					{
						_client.Close();
					}
				}
			}
		}

		/// <summary>
		/// Raises MachineConnectionChanged only when the state actually changes, so the repeated
		/// false from the nested finally blocks fires at most once.
		/// </summary>
		void OnConnectionStateChanged(bool isConnected)
		{
			if (IsConnected != isConnected)
			{
				IsConnected = isConnected;

				// notify listeners that connection state has changed
				if (MachineConnectionChanged != null)
				{
					MachineConnectionChanged(this, isConnected);
				}
			}
		}

		void ProcessMessage(MessageTypes message)
		{
			switch (message)
			{
				case MessageTypes.Keepalive:
					break;

				case MessageTypes.FeatureStateChanged:
					if (FeatureStateChanged != null)
					{
						FeatureStateChanged(this, EventArgs.Empty);
					}
					break;

				case MessageTypes.MachineStateChanged:
					if (MachineStateChanged != null)
					{
						MachineStateChanged(this, EventArgs.Empty);
					}
					break;

				case MessageTypes.BendPartChanged:
					if (BendPartChanged != null)
					{
						BendPartChanged(this, EventArgs.Empty);
					}
					break;

				case MessageTypes.BendProcessChanged:
					if (BendProcessChanged != null)
					{
						BendProcessChanged(this, EventArgs.Empty);
					}
					break;

				// EndOfStream and Kill are treated as connection loss, which leads to cleanup and
				// a reconnect.
				case MessageTypes.EndOfStream:
				case MessageTypes.Kill:
					throw new GatewayConnectionException();

				default:
					// if we receive unknown data, we abort and reset the connection
					throw new Exception("Gateway sent invalid data: " + message);
			}
		}

		bool PerformHandshake(ITcpClient client)
		{
			// send pairing key to host
			var data = Encoding.UTF8.GetBytes(_pairingKey);
			// The key is sent as raw UTF-8 bytes with no length prefix or terminator.
			client.Write(data, data.Length);

			// wait for reception confirmation byte, if it is not received, raise an exception
			if (client.ReadByte() != HandshakeConfirmation)
			{
				// Any reply other than the confirmation byte is treated as a revoked key, which
				// raises PairingKeyRevoked.
				throw new PairingKeyRevokedException("Failed to perform handshake!");
			}

			return true;
		}

		/// <summary>
		/// Waits for the loop task to finish, which can take up to one timeout while a read or
		/// delay completes.
		/// </summary>
		public async Task Stop()
		{
			try
			{
				InitiateLoopTermination();

				if (_notificationLoop != null)
				{
					await _notificationLoop.ConfigureAwait(false);
				}
			}
			catch (Exception)
			{
				// Ignore exceptions during shutdown - all sockets are discarded after app termination  
				// thus we do not need special error handling here  
			}
			finally
			{
				// Cleared even on failure, so a later Start always creates a new loop.
				_notificationLoop = null;
			}

		}
	}
}
