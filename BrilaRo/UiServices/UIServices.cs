/*
 * Shows the app's dialogs and a QR scanner page on a page supplied through Configure, which must
 * run before the other methods because each of them uses that page. Dialog button texts come from
 * the translator.
 */
using BrilaRo.Localization;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace BrilaRo.UiServices
{
    public class UIServices : IUIServices
    {
        #region Private fields
        private Page _mainPage;        
        private readonly ITranslator _translator;
        #endregion

        #region Constructor
        public UIServices()
        {
            _translator = DependencyService.Get<Translator>();
        }
        #endregion

        #region Interface implementations

        public void Configure(Page mainPage)
        {
            _mainPage = mainPage;
        }

        /// <summary>
        /// Pushes a scanner page and waits on a TaskCompletionSource that completes once, with the
        /// scanned text on the first scan result, or with an empty string when the page disappears
        /// without one, such as after back navigation.
        /// </summary>
        public async Task<string> ScanQRCode()
        {
            var scannedCode = new TaskCompletionSource<string>();
            var scanTask = scannedCode.Task;

            var scanPage = new ZXingScannerPage();
            NavigationPage.SetHasNavigationBar(scanPage, true);
            scanPage.DefaultOverlayTopText = _translator.ScanQRInstructions;
            scanPage.DefaultOverlayBottomText = string.Empty;
            scanPage.OnScanResult += (Result result) =>
            {
                // Stops scanning so no later result tries to complete the task a second time.
                scanPage.IsScanning = false;
                // Completes the task before the pop, so the Disappearing that the pop raises finds
                // it completed.
                scannedCode.SetResult(result.Text);
                Device.BeginInvokeOnMainThread(async () => await _mainPage.Navigation.PopAsync(true));
            };
            scanPage.Disappearing += (sender, args) =>
            {
                // If page is closed manually set empty string.
                if (!scanTask.IsCompleted)
                {
                    scannedCode.SetResult(string.Empty);
                }
            }; 

            await _mainPage.Navigation.PushAsync(scanPage, true);
            return await scanTask;
        }

        public async Task ShowAlertDialog(string title, string body)
        {
            await _mainPage.DisplayAlert(title, body, _translator.Ok);
        }

        public async Task<bool> ShowYesNoQuestion(string question)
        {
            // Offers two choices with no cancel or destructive button; only picking Save gives
            // true, and any other answer, including dismissing the sheet, gives false.
            var answer = await _mainPage.DisplayActionSheet(question, null, null, _translator.Save, _translator.Discard);
            return answer == _translator.Save;
        }
        #endregion
    }
}
