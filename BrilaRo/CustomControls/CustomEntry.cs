/*
 * Adds a bindable read-only flag to the Xamarin.Forms text entry. This class only stores the flag
 * and does nothing else with it.
 */
using Xamarin.Forms;

namespace BrilaRo.CustomControls
{
    public class CustomEntry : Entry
    {
        /// <summary>
        /// The flag defaults to false and binds one way, so a bound source sets it and the control
        /// never writes back.
        /// </summary>
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create("IsReadOnly", typeof(bool), typeof(CustomEntry), false, BindingMode.OneWay);

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
    }
}
