using System;
using Xamarin.Forms;
namespace Brilenor.Ems.Mobile;

[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class ReportPage : ContentPage
{
    bool IsLoaded;
    public ReportPage()
    {
        InitializeComponent();
        Appearing += Page_Appearing;
        WebView.Navigating += WebView_Navigating;
        var tap = new TapGestureRecognizer();
        tap.Tapped += new EventHandler((s, e) => OnBack(s, e));
        BackImg.GestureRecognizers.Add(tap);
    }

    void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
    {
        string script = @"OnPan(" + e.TotalX.ToString() + "," + e.TotalY.ToString() + ")";
        WebView.Eval(script);
    }

    void Pinch_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
    {
        string script = @"OnPinch(" + e.Scale.ToString() + ","
                                    + e.ScaleOrigin.X.ToString() + "," + e.ScaleOrigin.Y.ToString() + ",'"
                                    + e.Status.ToString() + "')";
        WebView.Eval(script);
    }

    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
    }

    void Page_Appearing(object sender, EventArgs e)
    {
        // Appearing fires each time the page comes back into view; this flag limits setup and the
        // page load to the first time it loads, so the web view keeps its history.
        if (IsLoaded) return;


        DependencyService.Get<IOrientationHandler>().AutoOrientation();


        Guid uid = Global.GetUserToken(this);
        // Without a user token the page stays blank until a later appearance finds one.
        if (uid == Guid.Empty) return;
        IsLoaded = true;
        WebView.Source = new UrlWebViewSource
        {
            Url = Global.WebAppAddress + "Home/ReportList?userid=" + uid.ToString(),
        };
    }

    protected override bool OnBackButtonPressed()
    {
        if (WebView.CanGoBack) WebView.GoBack();
        else
        {
            Navigation.PopModalAsync();
        }
        // True stops the platform closing the page itself; it closes above only once history is
        // empty.
        return true;
    }

    private void OnBack(object sender, EventArgs e)
    {
        if (WebView.CanGoBack) WebView.GoBack();
        else
        {
            Navigation.PopModalAsync();
        }
    }
}
