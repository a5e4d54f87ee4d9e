/*
 * Keeps the app's picture of a connected machine current and forwards user requests to the gateway
 * API client. ConnectToMachine configures the client, waits until the gateway answers, then picks
 * a polling or socket notification receiver from the gateway's notification mode, wires its events
 * and starts it. Each notification runs a Sync method, which pulls fresh data from the client,
 * updates a property or the data manager cache and broadcasts a MessagingCenter message. App-state
 * requests go through RequestStateChange, which contacts the gateway only for states that map to a
 * machine state. A requested bend part stays pending until the synced part matches it, a load
 * fails or the connection drops.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BrilaRo.DataManager;
using BrilaRo.GatewayClient;
using BrilaRo.Localization;
using BrilaRo.Messaging;
using BrilaRo.Models;
using BrilaRo.ViewModels;
using Xamarin.Forms;

namespace BrilaRo.MachineProxy
{
	public class MachineProxy : IMachineProxy
	{
		private readonly IGatewayApiClient _apiClient;
		private readonly IDataManager _dataManager;
		private readonly Translator _translator;
		private IMachineNotificationReceiver _machineNotificationReceiver;
		/// <summary>
		/// Id passed to LoadBendPart; while it is non-empty, IsLoadingBendPart can report a pending
		/// load.
		/// </summary>
		private string _requestedBendpart;
		/// <summary>
		/// Set by ConnectToMachine and cleared by DisconnectFromMachine, so a disconnect ends both
		/// connect retry loops.
		/// </summary>
		private bool _keepTryingToConnect;

		public AppState CurrentAppState { get; private set; }

		public string CurrentBendPart { get; private set; }

		public MachineStateDetails CurrentFeatureStates { get; private set; }

		public bool IsConnected
		{
			get { return _machineNotificationReceiver != null && _machineNotificationReceiver.IsConnected; }
		}

		public int CurrentBendProcessStep { get; private set; }

		public bool IsBendPartProducible { get; private set; }

		public MachineState CurrentMachineState { get; private set; }

		public bool IsLoadingBendPart
		{
			get
			{
				if (String.IsNullOrEmpty(_requestedBendpart))
				{
					return false;
				}

				// Case-insensitive match in the current culture; a match clears the request as a
				// side effect. Example: requested "A1" and synced "a1" returns false, and later
				// reads return false at the first check.
				if (String.Compare(CurrentBendPart, _requestedBendpart, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					ResetRequestedBendPart();
					return false;
				}

				return true; 
			}
		}

		public MachineProxy()
		{
			_apiClient = DependencyService.Get <IGatewayApiClient> ();
			_dataManager = DependencyService.Get<IDataManager>();
			_translator = DependencyService.Get<Translator>();

			CurrentFeatureStates = new MachineStateDetails();

            // Any BaseViewModel reporting a failed transition drops the pending load and sends the
            // app to Info.
            MessagingCenter.Subscribe<BaseViewModel>(this, MessagingConstants.StateTransitionFailed,
                sender => {
                    OnStateTransitionFailed();
                });
		}

	  	public void RequestStateChange(AppState state)
		{
			var newMachineState = MapAppStateToMachineState(state);

			bool success = true;
			// Only Load and Production map to a machine state, so other states change the app
			// state locally. If the gateway refuses, the app stays in WaitingForStateTransition
			// until a machine-state sync or a failure message moves it.
			if (IsConnected && newMachineState != MachineState.Unknown && CurrentMachineState != newMachineState)
			{
				CurrentAppState = AppState.WaitingForStateTransition;
				OnAppStateChanged(CurrentAppState);

				success = _apiClient.RequestStateChange(newMachineState);
			}

			if (success)
			{
				CurrentAppState = state;
				OnAppStateChanged(state);
			}
		}

		public void ToggleMachineFeature(MachineFeature feature, bool turnOn)
		{
			if (IsConnected)
			{
				_apiClient.ToggleMachineFeature(feature, turnOn);
			}
		}

        public async Task ConnectToMachine(Uri webApiEndpoint, Uri notificationEndpoint, string pairingKey)
		{
		    try
		    {
		        _keepTryingToConnect = true;

		        // An earlier receiver is stopped and dropped so a reconnect does not leave two
		        // receivers raising events.
		        if (_machineNotificationReceiver != null)
		        {
		            await _machineNotificationReceiver.Stop();
		            _machineNotificationReceiver = null;
		        }

		        _apiClient.Configure(webApiEndpoint, pairingKey, HandlePairingKeyRevocation);
		    
		        // Checks reachability every five seconds; a disconnect clears the flag and the
		        // next loop returns.
		        while (_keepTryingToConnect &&
		               !await _apiClient.IsGatewayReachable())
		        {
		            await Task.Delay(TimeSpan.FromSeconds(5));
		        }

		        NotificationMode notificationMode = null;
		        // Retries GetNotificationMode with no delay until it returns a mode or a
		        // disconnect is requested.
		        while (notificationMode == null)
		        {
		            if (!_keepTryingToConnect)
		            {
		                return;
		            }
		            notificationMode = _apiClient.GetNotificationMode();
		        }

		        if (notificationMode.UsePolling)
		        {
		            var notificationReceiver = new NotificationPoller();
		            notificationReceiver.Configure(_apiClient, notificationMode.PollingInterval);
		            _machineNotificationReceiver = notificationReceiver;
                }
		        else
		        {
		            var notificationReceiver = new SocketNotificationReceiver();
		            notificationReceiver.Configure(notificationEndpoint, pairingKey);
		            _machineNotificationReceiver = notificationReceiver;
		        }

		        // Handlers are attached before Start so notifications raised as soon as it starts
		        // reach them.
		        ConnectEvents();

		        _machineNotificationReceiver.Start();
		    }
		    catch (Exception)
		    {
                // Any failure while connecting sends the app back to Pairing.
                RequestStateChange(AppState.Pairing);
            } 
		}

		public async Task DisconnectFromMachine()
		{
			// Cleared first so a ConnectToMachine still retrying stops.
			_keepTryingToConnect = false;

			// WaitingForStateTransition maps to no machine state, so this only notifies listeners.
			RequestStateChange(AppState.WaitingForStateTransition);

			if (_machineNotificationReceiver != null)
			{
				await _machineNotificationReceiver.Stop();
				_machineNotificationReceiver = null;
			}

			// With the receiver null, IsConnected reads false, so the Sync methods return before
			// touching the cache.
			_dataManager.ClearCache();

			RequestStateChange(AppState.Pairing);
		}

		public bool LoadBendPart(string bendpartId, bool savePendingChanges)
		{
			if (IsConnected)
			{
				// Recorded before the request so IsLoadingBendPart reports true until SyncBendPart
				// reports a matching part.
				_requestedBendpart = bendpartId;

				RequestStateChange(AppState.WaitingForStateTransition);

				bool success = _apiClient.LoadBendPart(bendpartId, savePendingChanges);

			    // On refusal the pending id is cleared and the app returns to Load.
			    if (!success)
			    {
                    ResetRequestedBendPart();
                    RequestStateChange(AppState.Load);  
			    }
				
				return success;
			}

			return false;
		}

		public bool CanLoadBendPart(string bendpartId)
		{
            // Checks only that an id is given, not the connection.
            return !string.IsNullOrEmpty(bendpartId);
		}

		public bool ApplyCorrection(Correction correction)
		{
			return IsConnected && _apiClient.ApplyCorrection(correction);
		}

		public void GotoProductionStep(int stepId)
		{
			if (IsConnected)
			{
                _apiClient.GotoProductionStep(stepId);
            }
		}

		/// <summary>
		/// Async void, so callers cannot await it and failures are swallowed; results arrive
		/// through the cache and the AvailableBendPartsChanged message. ConfigureAwait(false) lets
		/// the cache write and Send run off the calling thread.
		/// </summary>
		public async void LoadAvailableBendParts(int pageNumber, int pageSize)
		{
			if (!IsConnected)
			{
				return;
			}

			try
			{
				var parts = await _apiClient.GetAvailableBendParts(pageNumber, pageSize)
                    .ConfigureAwait(false);
			    _dataManager.CacheAvailableBendParts(parts);
			    MessagingCenter.Send(this, MessagingConstants.AvailableBendPartsChanged);
			}
			catch (Exception)
			{
			}
		}

        public void SetBendPartComment(string text)
        {
            if (IsConnected)
            {
                _apiClient.SetBendPartComment(text);
            }
        }

        public bool HasBendPartPendingChanges()
		{
			return IsConnected && _apiClient.HasBendPartPendingChanges();
		}

		public void ResetRequestedBendPart()
		{
			_requestedBendpart = null;
		}

		/// <summary>
		/// The current state is never a valid target. Setup and Tools need no connection;
		/// Production needs a connection, a producible part and no pending load. Reading
		/// IsLoadingBendPart here can clear a matched request.
		/// </summary>
		public bool CanChangeToState(AppState state)
		{
			if (state == CurrentAppState)
			{
				return false;
			}

			switch (state)
			{
				case AppState.Info:
					return true;
                case AppState.Load:
				    return IsConnected;
				case AppState.Setup:
					return !IsLoadingBendPart;
                case AppState.Tools:
					return !IsLoadingBendPart;
				case AppState.Production:
					return IsConnected && IsBendPartProducible && !IsLoadingBendPart;                                                              
				case AppState.Pairing:
					return true;
				case AppState.WaitingForStateTransition:
					return true;
				default:
					return false;
			}
		}


		private void SyncFavorites()
		{
			if (!IsConnected)
			{
				return;
			}

			try
			{
                var favorites = _apiClient.GetCorrectionFavorites().ToList();
				// Cached under CurrentBendPart, so the part must be synced first, as the
				// BendPartChanged handler does.
				_dataManager.CacheCorrectionFavorites(CurrentBendPart, favorites);

				MessagingCenter.Send(this, MessagingConstants.FavoritesChanged);
			}
			catch (Exception)
			{
				// Ignore exception since we will try again on the next notification
			}
		}

		private void SyncFeatureStates()
		{
			if (!IsConnected)
			{
				return;
			}

			try
			{
			    var featureStates = _apiClient.GetMachineStateDetails();
                // A null result keeps the previous feature states.
                if (featureStates != null)
                {
                    CurrentFeatureStates = featureStates;

                    MessagingCenter.Send(this, MessagingConstants.MachineFeatureStateChanged);
                }
			}
			catch (Exception)
			{
				// Ignore exception since we will try again on the next notification
			}
		}

		private void SyncBendPart()
		{
			if (!IsConnected)
			{
				return;
			}

            try
            {
                var bendpart = _apiClient.GetCurrentBendPart();

                // If the client returns null this line throws, the catch runs and the previous
                // part values stay.
                CurrentBendPart = bendpart.Id;
                IsBendPartProducible = bendpart.IsProducible;
                _dataManager.CacheBendPartData(bendpart);

				MessagingCenter.Send(this, MessagingConstants.BendPartChanged);

            }
            catch (Exception)
            {
				// Ignore exception since we will try again on the next notification
            }
		}

		private void SyncMachineState()
		{
			if (!IsConnected)
			{
				return;
			}

			try
			{
				CurrentMachineState = _apiClient.GetMachineView();
				AppState state = MapMachineStateToAppState(CurrentMachineState);

				// Only a changed mapped state is stored and broadcast. Example: machine ToolSetup
				// maps to Setup; if the app is already in Setup, nothing is sent.
				if (state != CurrentAppState)
				{
					CurrentAppState = state;
					OnAppStateChanged(state);
			    }
			}
			catch (Exception)
			{
				// Ignore exception since we will try again on the next notification
			}
		}

		private void OnAppStateChanged(AppState newAppState)
		{
			MessagingCenter.Send(this, MessagingConstants.AppStateChanged, newAppState);
		}

		/// <summary>
		/// Machine states other than Load, Production and ToolSetup show as Info.
		/// </summary>
		private AppState MapMachineStateToAppState(MachineState state)
		{
			switch (state)
			{
                case MachineState.Load:
					return AppState.Load;
				case MachineState.Production:
					return AppState.Production;
				case MachineState.ToolSetup:
					return AppState.Setup;
				default:
					return AppState.Info;
			}
		}

		/// <summary>
		/// Unknown results are never sent to the gateway by RequestStateChange.
		/// </summary>
		private MachineState MapAppStateToMachineState(AppState state)
		{
			switch (state)
			{
                case AppState.Load:
					return MachineState.Load ;
				case AppState.Production:
					return MachineState.Production;
				default:
					return MachineState.Unknown;
			}
		}

		private void SyncBendProcessState()
		{
			if (!IsConnected)
			{
				return;
			}

			try
			{
				CurrentBendProcessStep = _apiClient.GetCurrentProductionStep();

                MessagingCenter.Send(this, MessagingConstants.BendProcessStepChanged);
			}
			catch (Exception)
			{
				// Ignore exception since we will try again on the next notification
			}
		}

		private void ConnectEvents()
		{
			_machineNotificationReceiver.FeatureStateChanged += (x, y) => SyncFeatureStates();
			_machineNotificationReceiver.MachineStateChanged += (x, y) => SyncMachineState();
			// The part is synced before favorites because favorites are cached under its id.
			_machineNotificationReceiver.BendPartChanged += (x, y) =>
			{
				SyncBendPart();
				SyncFavorites();
			};
			_machineNotificationReceiver.BendProcessChanged += (x, y) => SyncBendProcessState();
			// On connect the language syncs first, then machine state, features, part, favorites
			// and process step. On disconnect the pending load is cleared so IsLoadingBendPart
			// cannot stay true.
			_machineNotificationReceiver.MachineConnectionChanged += (x, isConnected) =>
			{
				MessagingCenter.Send(this, MessagingConstants.ConnectionStateChanged);

				if (isConnected)
				{
                    SyncLanguage();

					SyncMachineState();
					SyncFeatureStates();
					SyncBendPart();

					SyncFavorites();
					SyncBendProcessState();
				}
                else
                {
                    ResetRequestedBendPart();
                }
			};
			_machineNotificationReceiver.PairingKeyRevoked += (x, y) => HandlePairingKeyRevocation();
		}

		private void OnStateTransitionFailed()
		{
            ResetRequestedBendPart();
            RequestStateChange(AppState.Info);
        }

	    private void SyncLanguage()
	    {
	        try
	        {
	            // An invalid culture name throws and is caught, keeping the current language.
	            var culture = new CultureInfo(_apiClient.GetCurrentLanguage());
	            if (!_translator.Culture.Equals(culture))
	            {
	                _translator.Culture = culture;

	                MessagingCenter.Send(this, MessagingConstants.LanguageChanged);
	            }
	        }
	        catch (Exception)
	        {
	            // A bad culture name keeps the current language, and the syncs after it still run
	        }
        }

        /// <summary>
        /// Reached both from the client's revocation callback and the receiver event; listeners get
        /// PairingKeyRevoked only after the app is back in Pairing.
        /// </summary>
        private async void HandlePairingKeyRevocation()
		{
			await DisconnectFromMachine();

			MessagingCenter.Send(this, MessagingConstants.PairingKeyRevoked);
		}
	}
}
