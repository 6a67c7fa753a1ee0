/*
 * This modal page's Exit method closes it by popping the top modal page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    public partial class MaskPage : ContentPage
    {
        public MaskPage()
        {
            InitializeComponent();
        }
        public void Exit()
        {
            this.Navigation.PopModalAsync();
        }
    }
}
