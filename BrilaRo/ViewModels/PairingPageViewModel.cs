/*
 * Drives the pairing screen: a code typed in or read from a QR scan is checked for shape and, if
 * it passes, used to connect the machine proxy. Scanning disables both commands until the scanner
 * returns, and a scan that yields a valid code starts pairing at once. The view model also listens
 * for a revoked pairing key and shows one error alert at a time.
 */
using BrilaRo.MachineProxy;
using BrilaRo.Messaging;
using BrilaRo.Models;
using System;
using Xamarin.Forms;

namespace BrilaRo.ViewModels
{
	public class PairingPageViewModel : BaseViewModel
	{
		#region Private fields

        private string _pairingCode;
        private bool _showingAlert;
        
        #endregion

        #region Constructor

		public PairingPageViewModel()
            : base(AppState.Pairing)
        {
			// Expects "host|webPort|tcpPort|key"; it only runs when IsPairingCodeValid holds, so
			// the split always yields four parts here. A port out of range or an IPv6 host still
			// fails to make a Uri, which the catch reports.
			PairWithMachine = new Command(
				async() =>
				{
					try
					{
						var pairingData = PairingCode.Split ('|');
						var machineAddress = pairingData [0];
						var tcpAddress = new Uri (string.Format ("net.tcp://{0}:{1}", machineAddress, pairingData[2]));
						var webServiceAddress = new Uri (string.Format ("http://{0}:{1}", machineAddress, pairingData[1]));
						var pairingKey = pairingData [3];

                        // Switches to the waiting state before the connection attempt; an
                        // exception from ConnectToMachine lands in the catch below and shows the
                        // pairing error.
                        MachineProxy.RequestStateChange(AppState.WaitingForStateTransition);
						await MachineProxy.ConnectToMachine (webServiceAddress, tcpAddress, pairingKey);
					}
					catch (Exception)
					{
						await UserInterfaceServices.ShowAlertDialog(Translator.Error, Translator.PairingFailed);
					}
				}, 
                () => IsPairingCodeValid && !IsScanning);

			// Set only after PairWithMachine exists, because the setter calls
			// PairWithMachine.ChangeCanExecute.
			PairingCode = string.Empty;

			ScanQRCode = new Command (
				async() =>
				{
                    try
                    {
                        // Marks scanning first and refreshes both commands, so neither can be
                        // started again while the scanner page is open.
                        IsScanning = true;
						ScanQRCode.ChangeCanExecute();
                        PairWithMachine.ChangeCanExecute();

                        PairingCode = await UserInterfaceServices.ScanQRCode();
                    }
                    finally
                    {
                        // Runs even if the scan throws, so the buttons don't stay disabled.
                        IsScanning = false;
                        ScanQRCode.ChangeCanExecute();
                        PairWithMachine.ChangeCanExecute();
                    }

                    // A manual close of the scanner returns an empty string, which fails the
                    // validity check, so pairing starts only after a real scan with a well-formed
                    // code.
                    if (PairWithMachine.CanExecute(null))
                    {
                        PairWithMachine.Execute(null);
                    }
                },
                () => !IsScanning);

            MessagingCenter.Subscribe<BrilaRo.MachineProxy.MachineProxy>(this, MessagingConstants.PairingKeyRevoked, (sender) => 
            {
                RunOnUiThread(async () =>
                {
                    // Drops revocation messages that arrive while an alert is already showing, so
                    // alerts don't stack.
                    if (_showingAlert)
                    {
                        return;
                    }

                    _showingAlert = true;
                    await UserInterfaceServices.ShowAlertDialog(Translator.Error, Translator.PairingKeyRevoked);
                    _showingAlert = false;
                });                
            });
		}
		#endregion

        #region Private properties

        private bool IsScanning { get; set; }
        /// <summary>
        /// Checks the shape PairWithMachine relies on: four parts split on '|', a recognisable host
        /// name, two integers and a GUID, for example "machine01|8080|8081|" followed by a GUID.
        /// Ports are only parsed as integers, not range-checked.
        /// </summary>
        private bool IsPairingCodeValid
        {
            get
            {
                if (string.IsNullOrEmpty(PairingCode))
                {
                    return false;
                }

                var pairingElements = PairingCode.Split('|');
                if (pairingElements.Length != 4)
                {
                    return false;
                }

                var hostName = pairingElements[0];
                if (string.IsNullOrEmpty(hostName) ||
                    Uri.CheckHostName(hostName) == UriHostNameType.Unknown)
                {
                    return false;
                }

                int portNumber;
                if (!int.TryParse(pairingElements[1], out portNumber))
                {
                    return false;
                }

                if (!int.TryParse(pairingElements[2], out portNumber))
                {
                    return false;
                }

                Guid pairingId;
                if (!Guid.TryParse(pairingElements[3], out pairingId))
                {
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Commands
        public Command PairWithMachine { get; private set; }
		public Command ScanQRCode { get; private set; }
        #endregion

        #region Public properties

        public string PairingCode
        {
            get
            {
                return _pairingCode;
            }
            set
            {
                SetObservableProperty(ref _pairingCode, value);
                PairWithMachine.ChangeCanExecute();
            }
        }
        #endregion
    }
}
