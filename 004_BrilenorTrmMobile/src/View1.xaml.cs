/*
 * Code-behind for a content view that only loads its XAML layout and adds no behaviour of its own.
 */
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Brilenor.Trm.Mobile
{
    public partial class View1 : ContentView
    {
        public View1()
        {
            InitializeComponent();
        }
    }
}
