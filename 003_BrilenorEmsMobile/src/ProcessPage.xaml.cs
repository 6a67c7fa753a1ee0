/*
 * Shows the product image named by ImageName each time the page appears, and opens a detail page
 * for ProcessFileName on button tap. Callers must set these properties before the page appears or
 * the button is pressed.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProcessPage : ContentPage
	{
		public ProcessPage()
		{
			InitializeComponent();
			this.Appearing += ProcessPage_Appearing;
		}



		private async void ProcessPage_Appearing(object sender, System.EventArgs e)
		{
			BundleImage.Source = await Global.GetProductImage(this, ImageName);
		}


		public string ProductCardNo { get; internal set; }
		public string MONo { get; internal set; }
		public string ImageName { get; internal set; }
		public string ProcessFileName { get; internal set; }

		// 工艺文件 button's Clicked event handler
		private async void OpenProcessFileButton_Clicked(object sender, System.EventArgs e)
		{
			ProcessDetailPage page = new ProcessDetailPage();
			// The file name is handed on before the push, so the detail page already has it when
			// it appears.
			page.ProcessFileName = ProcessFileName;
			await Navigation.PushAsync(page);
		}
	}
}
