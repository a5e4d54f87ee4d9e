/*
 * Polls the gateway on a background task and republishes what it finds as events. Start arms a
 * Xamarin.Forms timer that signals an AutoResetEvent at every polling interval. PollGateway waits
 * for that signal, checks reachability, reports connection changes, then fetches pending messages
 * and raises one event per message. Configure must be called before Start. Stop clears the running
 * flag, wakes the loop and awaits it; the timer ends on its next tick, when its callback returns
 * false.
 */
using System;
using System.Threading;
using Telnevel.Bending.Shared.Notifications;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrilaRo.GatewayClient
{
    public class NotificationPoller: IMachineNotificationReceiver
    {
        public bool IsConnected { get; private set; }

        /// <summary>
        /// All these events are raised on the polling task's thread, not on the UI thread.
        /// </summary>
        public event EventHandler FeatureStateChanged;
        public event EventHandler MachineStateChanged;
        public event EventHandler BendPartChanged;
        public event EventHandler BendProcessChanged;
        public event EventHandler<bool> MachineConnectionChanged;
        public event EventHandler PairingKeyRevoked;

        private IGatewayApiClient _apiClient;
        private bool _runningRequired = false;
        private TimeSpan _pollingInterval;
        private Task _messageProcessingTask;
        /// <summary>
        /// Each Set releases one wait and then resets, so ticks that arrive while a poll is running
        /// collapse into a single pending signal.
        /// </summary>
        private readonly AutoResetEvent _timerElapsed = new AutoResetEvent(false);

        public void Configure(IGatewayApiClient apiClient, TimeSpan pollingInterval)
        {
            _apiClient = apiClient;
            _pollingInterval = pollingInterval;
        }

        public void Start()
        {
            _runningRequired = true;
            // Returning _runningRequired keeps the timer repeating until Stop clears the flag.
            Device.StartTimer(_pollingInterval, () =>
            {
                _timerElapsed.Set();
                return _runningRequired;
            });
            _messageProcessingTask = Task.Run(() => PollGateway());
        }

        private void PollGateway()
        {
            while (_runningRequired)
            {
                _timerElapsed.WaitOne();

                try
                {
                    // Blocking on Result is done on the background task. A throw here, or from
                    // ProcessMessage on an unknown message type, skips the rest of that batch, but
                    // the loop keeps polling.
                    var reachable = _apiClient.IsGatewayReachable().Result;
                    this.OnConnectionStateChanged(reachable);
                    if (reachable)
                    {
                        foreach (var message in _apiClient.GetNotifications())
                        {
                            ProcessMessage(message);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Once the loop exits, listeners are told the connection is down if it was up.
            this.OnConnectionStateChanged(false);
        }

        private void OnConnectionStateChanged(bool isConnected)
        {
            // Only a real change raises MachineConnectionChanged, so repeated polls with the same
            // result stay silent.
            if (this.IsConnected != isConnected)
            {
                this.IsConnected = isConnected;
                this.MachineConnectionChanged?.Invoke(this, isConnected);
            }
        }

        private void ProcessMessage(MessageTypes message)
        {
            switch (message)
            {
                case MessageTypes.NothingChanged:
                    break;

                case MessageTypes.FeaturesChanged:
                    this.FeatureStateChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case MessageTypes.MachineStateChanged:
                    this.MachineStateChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case MessageTypes.BendPartChanged:
                    this.BendPartChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case MessageTypes.BendProcessChanged:
                    this.BendProcessChanged?.Invoke(this, EventArgs.Empty);
                    break;

                // Marks the connection as lost, then raises PairingKeyRevoked.
                case MessageTypes.PairingKeyRevoked:
                    this.OnConnectionStateChanged(false);
                    this.PairingKeyRevoked?.Invoke(this, EventArgs.Empty);
                    break;

                default:
                    throw new Exception("Gateway sent invalid data: " + message);
            }
        }

        public async Task Stop()
        {
            _runningRequired = false;
            // Wakes the waiting loop at once so it sees the cleared flag without waiting for the
            // next tick. Stop must follow Start, which creates the awaited task.
            _timerElapsed.Set();
            await _messageProcessingTask.ConfigureAwait(false);
        }
    }
}
