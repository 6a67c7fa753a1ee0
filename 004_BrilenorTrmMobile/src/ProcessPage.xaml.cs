/*
 * Shows a product's bundle image, fetched by ImageName from Global.GetProductImage each time the
 * page appears, and opens a ProcessDetailPage for ProcessFileName when the button is clicked. The
 * properties have internal setters, so code in this assembly fills them in before the page is
 * shown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessPage : ContentPage
    {
        public ProcessPage()
        {
            InitializeComponent();
            this.Appearing += ProcessPage_Appearing;
        }

        private async void ProcessPage_Appearing(object sender, EventArgs e)
        {
            this.BundleImage.Source = await Global.GetProductImage(this, this.ImageName);
        }

        public string ProductCardNo { get; internal set; }
        public string MONo { get; internal set; }
        public string ImageName { get; internal set; }
        public string ProcessFileName { get; internal set; }


        private async void OpenProcessFileButton_Clicked(object sender, EventArgs e)
        {
            ProcessDetailPage processDetailPage = new ProcessDetailPage();
            processDetailPage.ProcessFileName = ProcessFileName;
            await Navigation.PushAsync(processDetailPage);
        }

    }
}
