/*
 * Content view whose constructor only loads its XAML-declared layout.
 */
using Xamarin.Forms;

namespace BrilaRo.Views
{
    public partial class PairingPage : ContentView
    {
        public PairingPage()
        {
            InitializeComponent();
        }
    }
}
