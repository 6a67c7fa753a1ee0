// Stand-in for the phone and its screen: starts an app as Android would (its MainActivity's OnCreate),
// prints the visible page as text and carries out the commands a user would give. Tests drive the
// apps through this same class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using StandIn;
using Xamarin.Forms;

namespace Device
{
    public sealed class Phone
    {
        static readonly Dictionary<string, string> Activities = new Dictionary<string, string>
        {
            { "ems", "Brilenor.Ems.Mobile.MainActivity" },
            { "trm", "Brilenor.Trm.Mobile.Droid.MainActivity" },
        };

        public bool Closed { get; private set; }
        public readonly List<string> Crashes = new List<string>();
        readonly List<string> notices = new List<string>();

        /// <summary>Starts the app ("ems" or "trm") on a phone whose data sits in dataDir.</summary>
        public static Phone Start(string app, string dataDir)
        {
            var phone = new Phone();
            StandIn.Phone.DataDir = dataDir;
            XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "manifests", app, "AndroidManifest.xml"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            StandIn.Phone.PackageName = (string)manifest.Attribute("package");
            StandIn.Phone.VersionCode = int.Parse((string)manifest.Attribute(android + "versionCode"));
            StandIn.Phone.VersionName = (string)manifest.Attribute(android + "versionName");
            StandIn.Phone.Killed += () => phone.Closed = true;
            StandIn.Phone.PickFile = () => StandIn.Camera.TakePhoto("picked.jpg");
            StandIn.Phone.Noticed += text => { lock (phone.notices) phone.notices.Add(text); };
            MainLoop.Instance.Crashed += ex => { lock (phone.Crashes) phone.Crashes.Add(ex.ToString()); Console.Error.WriteLine(ex); };
            Type type = typeof(Brilenor.Ems.Mobile.App).Assembly.GetType(Activities[app], true);
            MainLoop.Instance.Invoke(() => ((Android.App.Activity)Activator.CreateInstance(type)).Create(null));
            return phone;
        }

        public Page Page { get { return Screen.VisiblePage; } }

        /// <summary>Waits until the screen satisfies the condition (checked on the main thread).</summary>
        public bool WaitUntil(Func<Phone, bool> condition, int seconds = 15)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (Closed || MainLoop.Instance.Invoke(() => condition(this))) return true;
                Thread.Sleep(50);
            }
            return false;
        }

        public bool WaitFor(string text, int seconds = 15) { return WaitUntil(p => p.RenderNow(false).Contains(text), seconds); }

        /// <summary>Lets queued work and quick network answers settle.</summary>
        public void Settle(int milliseconds = 400)
        {
            Thread.Sleep(milliseconds);
            MainLoop.Instance.Invoke(() => { });
        }

        public string Render() { return MainLoop.Instance.Invoke(() => RenderNow(true)); }

        /// <summary>The screen as text; what the phone noticed is shown until a printed screen showed it.</summary>
        string RenderNow(bool shown)
        {
            var sb = new StringBuilder();
            if (Closed) return "(the app has closed)\n";
            var page = Screen.VisiblePage;
            if (page == null) return "(nothing on the screen)\n";
            sb.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " [" + page.GetType().Name + "]");
            RenderElement(page, sb, "");
            foreach (var d in Screen.Dialogs.ToList())
            {
                sb.AppendLine("-- " + (d.IsPrompt ? "prompt" : "dialog") + ": " + d.Title + (d.Message != null ? ": " + d.Message : ""));
                sb.AppendLine("   answer with: " + string.Join(" | ", d.Buttons.Where(b => b != null)));
            }
            Bluetooth.Render(sb);
            lock (notices)
            {
                foreach (var n in notices) sb.AppendLine("-- " + n);
                if (shown) notices.Clear();
            }
            lock (Crashes)
            {
                foreach (var c in Crashes) sb.AppendLine("-- the app crashed: " + c.Split('\n')[0]);
                if (shown) Crashes.Clear();
            }
            return sb.ToString();
        }

        static string Mark(VisualElement v) { return v.IsEnabled ? "" : " (off)"; }

        void RenderElement(Element element, StringBuilder sb, string indent)
        {
            if (element is VisualElement ve && !ve.IsVisible) return;
            switch (element)
            {
                case Button b: sb.AppendLine(indent + "[" + b.Text + "]" + Mark(b)); return;
                case Entry e: sb.AppendLine(indent + "entry " + Name(e) + (string.IsNullOrWhiteSpace(e.Placeholder) ? "" : " (" + e.Placeholder + ")") + ": " + (e.IsPassword && !string.IsNullOrEmpty(e.Text) ? "****" : e.Text) + Mark(e)); return;
                case Editor ed: sb.AppendLine(indent + "editor " + Name(ed) + ": " + ed.Text + Mark(ed)); return;
                case Label l: if (!string.IsNullOrEmpty(l.Text) || l.FormattedText != null) sb.AppendLine(indent + (l.Text ?? l.FormattedText?.ToString())); return;
                case Switch s: sb.AppendLine(indent + "switch " + Name(s) + ": " + (s.IsToggled ? "on" : "off") + Mark(s)); return;
                case CheckBox c: sb.AppendLine(indent + "checkbox " + Name(c) + ": " + (c.IsChecked ? "on" : "off") + Mark(c)); return;
                case Picker p: sb.AppendLine(indent + "picker " + Name(p) + ": " + p.SelectedItem + Mark(p)); return;
                case WebView w: RenderWeb(w, sb, indent); return;
                case ListView lv: RenderList(lv, sb, indent); return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView bar: sb.AppendLine(indent + "barcode: " + bar.BarcodeValue); return;
                case Image img:
                    string picture = img.Source is FileImageSource file ? file.File : img.Source != null ? "picture" : "empty";
                    sb.AppendLine(indent + (img.GestureRecognizers.Count > 0 ? "[image " + Name(img) + ": " + picture + "]" + Mark(img) : "image " + Name(img) + ": " + picture));
                    return;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                string text = string.Join(" ", Screen.Descendants(view).OfType<Label>().Select(x => x.Text).Where(x => !string.IsNullOrEmpty(x)));
                sb.AppendLine(indent + "[" + (text == "" ? Name(view) : text) + "]" + Mark(view));
                return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren) RenderElement(child, sb, indent);
        }

        static string Name(Element e) { return e.StyleId ?? e.AutomationId ?? ""; }

        void RenderWeb(WebView w, StringBuilder sb, string indent)
        {
            var page = Screen.PageOf(w);
            sb.AppendLine(indent + "web " + page.Url + (page.Loading ? " (loading)" : ""));
            if (page.Error != null) sb.AppendLine(indent + "  could not load: " + page.Error);
            foreach (var line in page.Text.Split('\n').Where(l => l != "")) sb.AppendLine(indent + "  " + line);
            for (int i = 0; i < page.Links.Count; i++) sb.AppendLine(indent + "  link " + (i + 1) + ": " + page.Links[i].Key + " -> " + page.Links[i].Value);
            foreach (var s in page.Scripts) sb.AppendLine(indent + "  script: " + (s.Length > 160 ? s.Substring(0, 150) + "…" + s.Substring(s.Length - 10) : s));
        }

        static IList Items(ListView lv) { return lv.ItemsSource == null ? new List<object>() : lv.ItemsSource.Cast<object>().ToList(); }

        void RenderList(ListView lv, StringBuilder sb, string indent)
        {
            var items = Items(lv);
            sb.AppendLine(indent + "list " + Name(lv) + " (" + items.Count + " rows, pick <n>)");
            for (int i = 0; i < items.Count; i++) sb.AppendLine(indent + "  " + (i + 1) + ". " + RowText(lv, items[i]));
        }

        static string RowText(ListView lv, object item)
        {
            // A table's row (Global.PushDataToListView) shows only the cells its template lays out.
            if (item is string[] cells && lv.ItemTemplate == null) return string.Join(" | ", cells);
            if (lv.ItemTemplate != null)
            {
                var template = lv.ItemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, lv) : lv.ItemTemplate;
                if (template.CreateContent() is Cell cell)
                {
                    cell.BindingContext = item;
                    var texts = new List<string>();
                    if (cell is TextCell tc) texts.AddRange(new[] { tc.Text, tc.Detail });
                    if (cell is ViewCell vc)
                        foreach (var el in Screen.Descendants(vc.View))
                        {
                            if (el is Label l) texts.Add(l.Text);
                            else if (el is Entry en) texts.Add("[" + en.Text + "]");
                            else if (el is Switch s) texts.Add(s.IsToggled ? "(on)" : "(off)");
                            else if (el is CheckBox c) texts.Add(c.IsChecked ? "(on)" : "(off)");
                            else if (el is Image im && im.Source is FileImageSource f) texts.Add("(" + f.File + ")");
                        }
                    string joined = item is string[] ? string.Join(" | ", texts) : string.Join(" ", texts.Where(t => !string.IsNullOrEmpty(t)));
                    if (joined != "") return joined;
                }
            }
            return item?.ToString();
        }

        // ---- commands -------------------------------------------------------------------------

        /// <summary>Carries out one console command; returns a line to print, or null.</summary>
        public string Do(string line)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) return null;
            string verb = line.Split(' ')[0].ToLowerInvariant();
            string rest = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
            switch (verb)
            {
                case "help": return Help;
                case "show": return null;
                case "tap": return Main(() => Tap(rest));
                case "type": return Main(() => Type(rest));
                case "toggle": return Main(() => Toggle(rest));
                case "pick": return Main(() => Pick(rest));
                case "answer": return Main(() => Answer(rest));
                case "link": return Main(() => Link(rest));
                case "go": return Main(() => Go(rest));
                case "file": return Main(ChooseFile);
                case "back": return Main(Back);
                case "scan": return Main(() => StandIn.Scanner.Scan(rest) ? null : "nothing is scanning");
                case "gps": return Main(() => Gps(rest));
                case "card": return Bluetooth.Card(rest);
                case "away": return Bluetooth.Range(rest, false);
                case "near": return Bluetooth.Range(rest, true);
                case "expect": return WaitFor(rest) ? null : "expected \"" + rest + "\" did not show";
                case "wait": Thread.Sleep((int)(double.Parse(rest == "" ? "1" : rest, System.Globalization.CultureInfo.InvariantCulture) * 1000)); return null;
                default: return "unknown command; type help";
            }
        }

        public const string Help =
            "commands: tap <button, tile or label text, or element name> | type <entry name, placeholder or label>[#n] <text> | toggle <switch name>\n" +
            "          pick <row number> [list name] | answer <button of the open dialog> [text for a prompt] | link <number>\n" +
            "          gps <latitude> <longitude> <accuracy in m> [seconds later] | go <address> (the web page navigates there) | file (taps the page's file input) | scan <code> | back (dismisses an open dialog) | wait <seconds> | expect <text that should show> | show | help | quit\n" +
            "          card <8 hex digits> (lays a card on the reader; no number takes it away) | away <Bluetooth device> | near <Bluetooth device>";

        static string Main(Func<string> action) { return MainLoop.Instance.Invoke(action); }

        IEnumerable<Element> Visible()
        {
            return Screen.Descendants(Screen.VisiblePage).Where(e => !(e is VisualElement v) || Ancestors(e).All(a => !(a is VisualElement av) || av.IsVisible));
        }

        static IEnumerable<Element> Ancestors(Element e) { for (var x = e; x != null; x = x.Parent) yield return x; }

        Element Find(string what)
        {
            var all = Visible().ToList();
            return all.FirstOrDefault(e => e is Button b && b.Text == what)
                ?? all.FirstOrDefault(e => Name(e) == what)
                ?? all.FirstOrDefault(e => e is Label l && l.Text == what)
                ?? all.FirstOrDefault(e => e is Entry en && en.Placeholder == what)
                ?? all.FirstOrDefault(e => e is Button b && b.Text != null && b.Text.Contains(what))
                ?? all.FirstOrDefault(e => e is Label l && l.Text != null && l.Text.Contains(what));
        }

        string Tap(string what)
        {
            var e = Find(what);
            if (e == null) return "no \"" + what + "\" on the screen";
            if (e is Button b)
            {
                if (!b.IsEnabled) return "\"" + what + "\" is off";
                ((IButtonController)b).SendClicked();
                return null;
            }
            foreach (var a in Ancestors(e))
                if (a is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    if (!v.IsEnabled) return "\"" + what + "\" is off";
                    // Every tap recognizer on the view fires, whatever its NumberOfTapsRequired,
                    // whereas a single real tap fires only the recognizers that need one tap.
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    return null;
                }
            return "\"" + what + "\" cannot be tapped";
        }

        /// <summary>The entries on the screen, each with the names it answers to: its element name,
        /// its placeholder, and the text of the label just before it.</summary>
        List<(Element entry, List<string> keys)> Entries()
        {
            var result = new List<(Element, List<string>)>();
            string label = null;
            foreach (var e in Visible())
            {
                if (e is Label l && !string.IsNullOrWhiteSpace(l.Text)) label = l.Text.Trim();
                if (!(e is Entry || e is Editor)) continue;
                var keys = new List<string> { Name(e), ((e as Entry)?.Placeholder ?? "").Trim(), label ?? "" };
                result.Add((e, keys.Where(k => k != "").ToList()));
            }
            return result;
        }

        string Type(string rest)
        {
            var entries = Entries();
            // "<key>#<n>": the n-th entry that answers to the key, where several do.
            var seen = new Dictionary<string, int>();
            foreach (var (e, keys) in entries)
                foreach (var k in keys.SelectMany(k => new[] { k, k + "#" + (seen[k] = seen.GetValueOrDefault(k) + 1) }).ToList().OrderByDescending(k => k.Length))
                    if (rest.StartsWith(k + " ") || rest == k)
                    {
                        string text = rest.Length > k.Length ? rest.Substring(k.Length + 1) : "";
                        // A person taps into the field first, which gives it the focus.
                        ((VisualElement)e).Focus();
                        // Completed is raised after every typed text, while on a phone it comes
                        // only when the user presses the keyboard's return key. The entry's
                        // IsEnabled is not checked either, so a greyed-out field still takes text
                        // here, which a real screen would not allow.
                        if (e is Entry en) { en.Text = text; en.SendCompleted(); }
                        else ((Editor)e).Text = text;
                        return null;
                    }
            return "no entry named in \"" + rest + "\"; entries: " + string.Join(", ", entries.Select(x => x.keys.FirstOrDefault()));
        }

        string Toggle(string what)
        {
            var e = Find(what) as Switch ?? Visible().OfType<Switch>().FirstOrDefault(s => Name(s) == what);
            if (e == null) return "no switch \"" + what + "\"";
            // The switch flips even when it is off (IsEnabled false), which a finger on a real
            // screen could not do.
            e.IsToggled = !e.IsToggled;
            return null;
        }

        string Pick(string rest)
        {
            var parts = rest.Split(' ');
            var lists = Visible().OfType<ListView>().ToList();
            var lv = parts.Length > 1 ? lists.FirstOrDefault(l => Name(l) == parts[1]) : lists.FirstOrDefault();
            if (lv == null) return "no list on the screen";
            var items = Items(lv);
            if (!int.TryParse(parts[0], out int n) || n < 1 || n > items.Count) return "no row " + parts[0];
            lv.SelectedItem = items[n - 1];
            lv.NotifyRowTapped(n - 1, null);
            // A row with a check box is ticked or unticked, as a tap on the row's box would.
            if (!(lv.ItemTemplate is DataTemplateSelector) && lv.ItemTemplate?.CreateContent() is ViewCell cell
                && Screen.Descendants(cell.View).OfType<CheckBox>().FirstOrDefault() is CheckBox box)
            {
                cell.BindingContext = items[n - 1];
                // The box flipped belongs to a new cell made from the template and bound to the
                // row's item, not to the row drawn on screen, so the change reaches the row only
                // through that box's binding to the item.
                box.IsChecked = !box.IsChecked;
            }
            return null;
        }

        string Answer(string rest)
        {
            var d = Screen.Dialogs.LastOrDefault();
            if (d == null) return "no dialog is open";
            if (d.IsPrompt)
            {
                if (rest == d.Buttons[1]) d.Answer(null);
                else d.Answer(rest.StartsWith(d.Buttons[0] + " ") ? rest.Substring(d.Buttons[0].Length + 1) : rest);
                return null;
            }
            var button = d.Buttons.FirstOrDefault(b => b == rest);
            if (button == null) return "the dialog's buttons are: " + string.Join(" | ", d.Buttons);
            d.Answer(button);
            return null;
        }

        string Link(string rest)
        {
            var web = Visible().OfType<WebView>().FirstOrDefault();
            if (web == null) return "no web page on the screen";
            var page = Screen.PageOf(web);
            if (!int.TryParse(rest, out int n) || n < 1 || n > page.Links.Count) return "no link " + rest;
            Screen.Navigate(web, page.Links[n - 1].Value, true);
            return null;
        }

        static string Gps(string rest)
        {
            var n = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            if (n.Length < 3) return "gps <latitude> <longitude> <accuracy in m> [seconds later]";
            StandIn.Gps.Feed(n[0], n[1], n[2], n.Length > 3 ? n[3] : 0);
            return null;
        }

        string Go(string url)
        {
            var web = Visible().OfType<WebView>().FirstOrDefault();
            if (web == null) return "no web page on the screen";
            Screen.Navigate(web, url, true);
            return null;
        }

        /// <summary>A tap on the web page's file input: its WebView opens the renderer's chooser.</summary>
        string ChooseFile()
        {
            var web = Visible().OfType<WebView>().FirstOrDefault();
            var control = web == null ? null : Screen.PageOf(web).Renderer?.Control;
            if (control?.ChromeClient == null) return "no web page with a file input on the screen";
            // The chooser gets null for its parameters, where Android passes the input's
            // FileChooserParams, so the renderer sees no accept types or capture mode here.
            control.ChromeClient.OnShowFileChooser(control, new FileInput(), null);
            return null;
        }

        /// <summary>The page's file input: shows the file it receives.</summary>
        sealed class FileInput : Java.Lang.Object, Android.Webkit.IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value)
            {
                string path = (value as Android.Net.Uri)?.Path;
                StandIn.Phone.Notice("file input: " + (path == null ? "nothing" : value + " (" + new FileInfo(path).Length + " bytes)"));
            }
        }

        string Back()
        {
            // An open dialog is dismissed, as the back key does on a phone: an action sheet or prompt answers null.
            var d = Screen.Dialogs.LastOrDefault();
            if (d != null) { d.Answer(null); return null; }
            var app = Screen.Application;
            var modal = app.MainPage.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                if (!modal[modal.Count - 1].SendBackButtonPressed()) app.MainPage.Navigation.PopModalAsync();
                return null;
            }
            if (!app.MainPage.SendBackButtonPressed()) StandIn.Phone.Kill();
            return null;
        }
    }
}
