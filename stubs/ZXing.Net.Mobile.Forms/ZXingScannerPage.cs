// Replacement of ZXing.Net.Mobile.Forms (not served by any registry here): the scanner page.
// The camera is a device, so its frames come from the host (ProcessFrame); the page decodes
// them with ZXing.Net and raises OnScanResult while it is scanning.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        readonly Label _topText = new Label();
        readonly Label _bottomText = new Label();
        readonly BarcodeReaderGeneric _reader = new BarcodeReaderGeneric();

        public ZXingScannerPage()
        {
            Content = new StackLayout { Children = { _topText, _bottomText } };
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public string DefaultOverlayTopText
        {
            get { return _topText.Text; }
            set { _topText.Text = value; }
        }

        public string DefaultOverlayBottomText
        {
            get { return _bottomText.Text; }
            set { _bottomText.Text = value; }
        }

        /// <summary>
        /// Takes one camera frame of 8-bit gray pixels, row by row.
        /// </summary>
        public void ProcessFrame(byte[] gray, int width, int height)
        {
            if (!IsScanning)
            {
                return;
            }

            var result = _reader.Decode(new RGBLuminanceSource(gray, width, height, RGBLuminanceSource.BitmapFormat.Gray8));
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
