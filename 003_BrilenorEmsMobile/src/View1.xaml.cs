/*
 * Code-behind that only loads this content view's XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    public partial class View1 : ContentView
    {
        public View1 ()
        {
            InitializeComponent ();
        }
    }
}
