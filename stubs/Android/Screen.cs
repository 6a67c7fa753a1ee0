// Stand-in for the phone's screen as Xamarin.Forms' Android renderers would drive it: it tracks the
// visible page (sending Appearing and Disappearing as pages are pushed, popped or shown modally),
// holds the alerts, action sheets and prompts until someone answers them, moves the focus, and
// loads WebViews through the app's registered WebView renderer: a page's text and links are shown,
// and its inline scripts run in a JavaScript interpreter without a DOM, where the app's
// WebView.Eval and EvaluateJavaScriptAsync calls run too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn
{
    public sealed class Dialog
    {
        readonly Action<string> answer;
        public Dialog(string title, string message, IList<string> buttons, bool isPrompt, Action<string> answer)
        {
            Title = title; Message = message; Buttons = buttons; IsPrompt = isPrompt; this.answer = answer;
        }
        public string Title { get; }
        public string Message { get; }
        /// <summary>The choices; for an alert the accept button comes first, the cancel button last.</summary>
        public IList<string> Buttons { get; }
        public bool IsPrompt { get; }
        public void Answer(string choice) { Screen.Dialogs.Remove(this); answer(choice); }
    }

    /// <summary>What a WebView shows: the page it loaded (text and links), or why it could not.</summary>
    public sealed class WebPage
    {
        public string Url;
        public string Text = "";
        public List<KeyValuePair<string, string>> Links = new List<KeyValuePair<string, string>>();
        public string Error;
        public bool Loading;
        public readonly List<string> Scripts = new List<string>();
        public Jint.Engine Engine = new Jint.Engine();
        public Xamarin.Forms.Platform.Android.WebViewRenderer Renderer;

        /// <summary>Runs a script of the app's in the page, keeping it and its answer for the screen.</summary>
        public string Run(string script)
        {
            string answer;
            try
            {
                var value = Engine.Evaluate(script);
                answer = value.Type == Jint.Runtime.Types.Undefined || value.Type == Jint.Runtime.Types.Null ? null : value.ToString();
                Scripts.Add(script + (answer == null ? "" : " -> " + answer));
            }
            catch (Exception ex)
            {
                answer = null;
                Scripts.Add(script + " -> error: " + ex.Message);
            }
            return answer;
        }
    }

    public static class Screen
    {
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, WebPage> webPages = new System.Runtime.CompilerServices.ConditionalWeakTable<WebView, WebPage>();
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        public static Application Application { get; private set; }
        public static Page VisiblePage { get; private set; }
        /// <summary>Raised on the main thread when what the screen shows may have changed.</summary>
        public static event Action Changed;

        public static void Load(Application application)
        {
            Application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(application, "Xamarin.SendAlert", (page, a) =>
            {
                var buttons = new List<string>();
                if (a.Accept != null) buttons.Add(a.Accept);
                if (a.Cancel != null) buttons.Add(a.Cancel);
                Dialogs.Add(new Dialog(a.Title, a.Message, buttons, false, choice => a.SetResult(a.Accept != null && choice == a.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(application, "Xamarin.ShowActionSheet", (page, a) =>
            {
                var buttons = new List<string>();
                if (a.Buttons != null) buttons.AddRange(a.Buttons.Where(b => b != null));
                if (a.Destruction != null) buttons.Add(a.Destruction);
                if (a.Cancel != null) buttons.Add(a.Cancel);
                Dialogs.Add(new Dialog(a.Title, null, buttons, false, choice => a.SetResult(choice)));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(application, "Xamarin.SendPrompt", (page, a) =>
            {
                Dialogs.Add(new Dialog(a.Title, a.Message, new List<string> { a.Accept, a.Cancel }, true, text => a.SetResult(text)));
            });
            MainLoop.Instance.Idle += Refresh;
            typeof(Application).GetMethod("SendStart", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(application, null);
            Refresh();
        }

        static Page Leaf(Page page)
        {
            while (true)
            {
                if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                else if (page is TabbedPage tab && tab.CurrentPage != null) page = tab.CurrentPage;
                else return page;
            }
        }

        static IEnumerable<Page> AllPages()
        {
            var root = Application?.MainPage;
            if (root == null) yield break;
            yield return root;
            foreach (var p in root.Navigation.NavigationStack) yield return p;
            foreach (var m in root.Navigation.ModalStack)
            {
                yield return m;
                foreach (var p in m.Navigation.NavigationStack) yield return p;
            }
        }

        /// <summary>Brings the screen up to date with the app's page stacks: runs on the main thread.</summary>
        public static void Refresh()
        {
            if (Application?.MainPage == null) return;
            foreach (var page in AllPages()) page.IsPlatformEnabled = true;
            var modal = Application.MainPage.Navigation.ModalStack;
            // Only NavigationPage and TabbedPage are followed to their current child, so a
            // MasterDetailPage or CarouselPage is itself taken as the visible page and gets
            // Appearing, not the child it shows.
            Page visible = Leaf(modal.Count > 0 ? modal[modal.Count - 1] : Application.MainPage);
            if (visible != VisiblePage)
            {
                var old = VisiblePage;
                VisiblePage = visible;
                if (old != null) ((IPageController)old).SendDisappearing();
                ((IPageController)visible).SendAppearing();
            }
            foreach (var element in Descendants(VisiblePage).OfType<VisualElement>())
            {
                if (element is WebView web) Show(web);
                if (focusable.Add(element)) element.FocusChangeRequested += (s, args) => SetFocus((VisualElement)s, args);
            }
            Changed?.Invoke();
        }

        static readonly HashSet<VisualElement> focusable = new HashSet<VisualElement>();
        static readonly BindablePropertyKey isFocusedKey = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        /// <summary>The element with the input focus: one at a time, as the platform keeps it.</summary>
        public static VisualElement Focused { get; private set; }

        static void SetFocus(VisualElement element, VisualElement.FocusRequestArgs args)
        {
            // Every request is granted, even for an element that a device could not focus. On
            // Android the native view's own focus request decides the result.
            args.Result = true;
            if (args.Focus)
            {
                if (Focused == element) return;
                if (Focused != null) ((IElementController)Focused).SetValueFromRenderer(isFocusedKey, false);
                Focused = element;
                ((IElementController)element).SetValueFromRenderer(isFocusedKey, true);
            }
            else if (Focused == element)
            {
                Focused = null;
                ((IElementController)element).SetValueFromRenderer(isFocusedKey, false);
            }
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null) yield break;
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (var e in Descendants(child)) yield return e;
        }

        public static WebPage PageOf(WebView web)
        {
            return webPages.GetValue(web, w =>
            {
                var page = new WebPage();
                IWebViewController controller = w;
                controller.EvalRequested += (s, e) => page.Run(e.Script);
                controller.EvaluateJavaScriptRequested += script => Task.FromResult(page.Run(script));
                page.Renderer = CreateRenderer(w);
                return page;
            });
        }

        /// <summary>The renderer the app registered for WebView with ExportRenderer, attached to the view.</summary>
        static Xamarin.Forms.Platform.Android.WebViewRenderer CreateRenderer(WebView web)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var export in assembly.GetCustomAttributes<ExportRendererAttribute>())
                    if (export.View == typeof(WebView))
                    {
                        var renderer = (Xamarin.Forms.Platform.Android.WebViewRenderer)Activator.CreateInstance(export.Renderer, Forms.Context);
                        renderer.SetElement(web);
                        return renderer;
                    }
            return null;
        }

        static void Show(WebView web)
        {
            var page = PageOf(web);
            string url = (web.Source as UrlWebViewSource)?.Url;
            if (url == null || url == page.Url) return;
            page.Url = url;
            Navigate(web, url, false);
        }

        /// <summary>Follows a link (or the page's source) as Android's WebView does: Navigating first, which
        /// the app may cancel, then the load and Navigated.</summary>
        public static void Navigate(WebView web, string url, bool isLink)
        {
            var page = PageOf(web);
            var args = new WebNavigatingEventArgs(isLink ? WebNavigationEvent.NewPage : WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)web).SendNavigating(args);
            if (args.Cancel) return;
            // Only http and https pages are fetched. Other schemes, including the file and data
            // URLs that Android's WebView loads, end here with an error and no Navigated event.
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                page.Url = url; page.Error = "net::ERR_UNKNOWN_URL_SCHEME"; page.Text = ""; page.Links.Clear();
                return;
            }
            page.Url = url;
            page.Loading = true;
            page.Error = null;
            Task.Run(async () =>
            {
                string html = null, error = null;
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    // Without a renderer no User-Agent is set here, while Android's WebView always
                    // sends one.
                    string agent = page.Renderer?.Control.Settings.UserAgentString;
                    if (agent != null) request.Headers.TryAddWithoutValidation("User-Agent", agent);
                    var response = await http.SendAsync(request);
                    html = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP " + (int)response.StatusCode;
                }
                catch (Exception ex) { error = ex.InnerException?.Message ?? ex.Message; }
                MainLoop.Instance.Post(() =>
                {
                    if (page.Url != url) return;
                    page.Loading = false;
                    page.Error = error;
                    Parse(html ?? "", page, url);
                    page.Engine = new Jint.Engine();
                    // Only inline script bodies run. A script tag with a src attribute gives an
                    // empty body, so external scripts are never fetched as a browser would fetch
                    // them. A script that throws is skipped and stops nothing after it.
                    foreach (Match script in Regex.Matches(html ?? "", "<script[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                    {
                        try { page.Engine.Execute(script.Groups[1].Value); }
                        catch (Exception) { }
                    }
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url,
                        error == null ? WebNavigationResult.Success : WebNavigationResult.Failure));
                });
            });
        }

        static void Parse(string html, WebPage page, string baseUrl)
        {
            page.Links.Clear();
            // Pages are read with regular expressions, not laid out. Style rules are dropped
            // without being applied, so text that a page hides with CSS is still shown.
            html = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            foreach (Match m in Regex.Matches(html, "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string href = System.Net.WebUtility.HtmlDecode(m.Groups[1].Value);
                if (!href.Contains(":") && Uri.TryCreate(new Uri(baseUrl), href, out Uri abs)) href = abs.ToString();
                page.Links.Add(new KeyValuePair<string, string>(Text(m.Groups[2].Value), href));
            }
            html = Regex.Replace(html, "<(a|title)\\s?[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            page.Text = Text(Regex.Replace(html, "<(br|p|div|h[1-6]|li|tr)[^>]*>", "\n", RegexOptions.IgnoreCase));
        }

        static string Text(string html)
        {
            string text = System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", ""));
            return string.Join("\n", text.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l != ""));
        }
    }
}
