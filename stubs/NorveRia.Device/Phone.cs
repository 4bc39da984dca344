// Stand-in for the phone: on a device, Android and MAUI's platform layer host the app, draw its
// pages, take taps and typing, show alerts and prompts and run the web view. None of that exists
// here, so this does the host's part with no real platform: it starts the app through
// MauiProgram.CreateMauiApp(), gives the application, window, current page and web views handlers
// that draw nothing, shows the current page as text and takes typed commands.
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using NorveRia.App;

namespace NorveRia.Device;

public sealed class Phone
{
    private static readonly HttpClient Web = new() { Timeout = TimeSpan.FromSeconds(20) };
    private readonly MauiContext _context;
    private readonly List<object> _numbered = [];

    public IServiceProvider Services { get; }
    public Window Window { get; }
    /// <summary>Every alert shown, as "title: message".</summary>
    public List<string> Alerts { get; } = [];
    /// <summary>The prompt waiting for an answer, if any.</summary>
    public PromptArguments? Prompt { get; private set; }
    public Page Page => ((Shell)Window.Page!).CurrentPage;

    private Phone()
    {
        // MAUI's platform dispatchers queue work onto the UI thread. This one never reports a
        // dispatch as required, runs Dispatch actions at once on the caller's thread, and runs
        // delayed ones on the thread pool.
        DispatcherProvider.SetCurrent(new StandInDispatcher());
        Services = MauiProgram.CreateMauiApp().Services;
        _context = new MauiContext(new PhoneServices(Services, this));
        var application = Services.GetRequiredService<IApplication>();
        Attach(new ElementStandIn<IApplication>(), application);
        Window = (Window)application.CreateWindow(new ActivationState(_context));
        Attach(new ElementStandIn<IWindow>(), Window);
        // No platform subscribes the window's alert manager here, so alerts would never arrive.
        var alerts = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(Window)!;
        alerts.GetType().GetMethod("Subscribe", System.Type.EmptyTypes)!.Invoke(alerts, null);
        ((Shell)Window.Page!).Navigated += (_, _) => Attach(new ViewStandIn<IView>(), Page);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        Attach(new ViewStandIn<IView>(), Page);
    }

    public static Phone Start() => new();

    private void Attach(IElementHandler handler, IElement element)
    {
        handler.SetMauiContext(_context);
        handler.SetVirtualView(element);
    }

    private void OnAlert(AlertArguments alert)
    {
        Alerts.Add($"{alert.Title}: {alert.Message}");
        Console.WriteLine($"** {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
        // Each alert is settled as accepted as soon as it shows, where a device waits for the user
        // to choose a button.
        alert.SetResult(true);
    }

    private void OnPrompt(PromptArguments prompt)
    {
        Console.WriteLine($"?? {prompt.Title}: {prompt.Message} (type the answer; an empty line cancels)");
        Prompt = prompt;
    }

    /// <summary>Answers the waiting prompt; null or empty cancels it.</summary>
    public void Answer(string? text)
    {
        var prompt = Prompt!;
        Prompt = null;
        prompt.SetResult(string.IsNullOrEmpty(text) ? null : text);
    }

    /// <summary>The current page as text, numbering its entries, buttons and list rows.</summary>
    public string Render()
    {
        _numbered.Clear();
        var lines = new List<string> { $"== {Page.Title} ==" };
        Walk(Page, lines);
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>Renders until the screen stops changing, so async handlers have finished.</summary>
    public string Settle(int quietMs = 400, int timeoutMs = 15000)
    {
        string last = "";
        var quietSince = Environment.TickCount64;
        for (var end = Environment.TickCount64 + timeoutMs; Environment.TickCount64 < end; Thread.Sleep(50))
        {
            string now;
            try { now = Render(); } catch (InvalidOperationException) { continue; }
            if (now != last) (last, quietSince) = (now, Environment.TickCount64);
            else if (Environment.TickCount64 - quietSince >= quietMs) break;
        }
        return last;
    }

    /// <summary>The number of the first entry, button or row whose text contains the given text.</summary>
    public int Find(string text)
    {
        var lines = Render().Split(Environment.NewLine);
        var line = lines.First(l => l.StartsWith('[') && l.Contains(text));
        return int.Parse(line[1..line.IndexOf(']')]);
    }

    public void Type(int number, string text) => ((Entry)_numbered[number - 1]).Text = text;

    public void Tap(int number)
    {
        switch (_numbered[number - 1])
        {
            case Button button:
                button.SendClicked();
                break;
            case Entry:
                throw new InvalidOperationException($"{number} is an entry: type into it.");
            case View row:
                var tap = Descendants(row).OfType<View>().SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().First();
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                    .Invoke(tap, [row, null]);
                break;
        }
    }

    public Task Back() => Shell.Current.GoToAsync("..");

    private static IEnumerable<Element> Descendants(Element element) =>
        new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Descendants));

    private string Number(object target, string text)
    {
        _numbered.Add(target);
        return $"[{_numbered.Count}] {text}";
    }

    private void Walk(Element element, List<string> lines)
    {
        if (element is VisualElement { IsVisible: false }) return;
        switch (element)
        {
            case Label label:
                var text = label.FormattedText is { } formatted ? string.Concat(formatted.Spans.Select(s => s.Text)) : label.Text;
                if (!string.IsNullOrWhiteSpace(text)) lines.Add(text);
                break;
            case Entry entry:
                var value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                lines.Add(Number(entry, $"{entry.Placeholder}: {value}"));
                break;
            case Button button:
                lines.Add(Number(button, $"<{button.Text}>"));
                break;
            case WebView web:
                if (web.Handler is null) Attach(new ViewStandIn<IWebView>(WebMapper), web);
                lines.Add($"web: {(web.Source is UrlWebViewSource url ? url.Url : "(built-in page)")}");
                break;
            case CollectionView list:
                var items = list.ItemsSource?.Cast<object>().ToList() ?? [];
                if (items.Count == 0 && list.EmptyView is Element empty) Walk(empty, lines);
                foreach (var item in items)
                {
                    var row = (View)list.ItemTemplate.CreateContent();
                    row.BindingContext = item;
                    var texts = new List<string>();
                    Walk(row, texts);
                    lines.Add(Number(row, string.Join(" | ", texts)));
                }
                break;
            default:
                foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
                    Walk(child, lines);
                break;
        }
    }

    /// <summary>
    /// On a device, EvaluateJavaScriptAsync runs the script in the page. Here the script is
    /// ignored, and the result is always the page's whole HTML, given or fetched (empty if fetching
    /// fails), as a JSON string literal.
    /// </summary>
    private static readonly CommandMapper<IWebView, ViewStandIn<IWebView>> WebMapper = new()
    {
        [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, view, request) => Task.Run(async () =>
            ((EvaluateJavaScriptAsyncRequest)request!).SetResult(Stringify(await DocumentAsync(((WebView)view).Source)))),
    };

    private static async Task<string> DocumentAsync(WebViewSource? source)
    {
        if (source is HtmlWebViewSource html) return html.Html ?? "";
        try { return source is UrlWebViewSource url ? await Web.GetStringAsync(url.Url) : ""; }
        catch (Exception) { return ""; }
    }

    /// <summary>The document as a script's string result comes back: JSON.stringify's form.</summary>
    private static string Stringify(string text)
    {
        var json = new StringBuilder("\"");
        foreach (var c in text)
            json.Append(c switch
            {
                '"' => "\\\"",
                '\\' => "\\\\",
                '\n' => "\\n",
                '\r' => "\\r",
                '\t' => "\\t",
                '\b' => "\\b",
                '\f' => "\\f",
                < ' ' => $"\\u{(int)c:x4}",
                _ => c.ToString(),
            });
        return json.Append('"').ToString();
    }

    /// <summary>
    /// These handlers map no properties and make a bare object as the platform element, so unlike
    /// MAUI's platform handlers they draw nothing.
    /// </summary>
    private sealed class ElementStandIn<T>() : ElementHandler<T, object>(new PropertyMapper<T, ElementStandIn<T>>())
        where T : class, IElement
    {
        protected override object CreatePlatformElement() => new();
    }

    private sealed class ViewStandIn<T>(CommandMapper? commands = null) : ViewHandler<T, object>(new PropertyMapper<T, ViewStandIn<T>>(), commands)
        where T : class, IView
    {
        protected override object CreatePlatformView() => new();
    }

    /// <summary>The app's services, plus the window's alert subscription that a platform would give.</summary>
    private sealed class PhoneServices(IServiceProvider services, Phone phone) : IServiceProvider
    {
        public object? GetService(Type type)
        {
            if (type.FullName != "Microsoft.Maui.Controls.Platform.IAlertManagerSubscription") return services.GetService(type);
            var subscription = DispatchProxy.Create(type, typeof(AlertSubscription));
            ((AlertSubscription)subscription).Phone = phone;
            return subscription;
        }
    }

    public class AlertSubscription : DispatchProxy
    {
        internal Phone Phone = null!;

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (args?[1] is AlertArguments alert) Phone.OnAlert(alert);
            if (args?[1] is PromptArguments prompt) Phone.OnPrompt(prompt);
            return null;
        }
    }

    private sealed class StandInDispatcher : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;
        public IDispatcher GetForCurrentThread() => this;
        public bool Dispatch(Action action)
        {
            action();
            return true;
        }
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => action());
            return true;
        }
        public IDispatcherTimer CreateTimer() => new StandInTimer();
    }

    private sealed class StandInTimer : IDispatcherTimer
    {
        private Timer? _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler? Tick;
        /// <summary>
        /// Ticks arrive on a thread-pool timer thread, not on the UI thread as with MAUI's
        /// dispatcher timers.
        /// </summary>
        public void Start() => _timer ??= new Timer(_ =>
        {
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
