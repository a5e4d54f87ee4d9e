/*
 * Content view whose constructor only loads its XAML-declared layout.
 */
using Xamarin.Forms;

namespace BrilaRo.Views
{
    public partial class SetupPage : ContentView
    {
        public SetupPage()
        {
            InitializeComponent();
        }
    }
}
