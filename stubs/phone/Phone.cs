// Stand-in for the phone: the services a phone gives MAUI (dispatcher, Preferences kept in a file,
// SecureStorage, Launcher, Browser, quitting), the start of the app, and a text dump of the screen.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Extensions.DependencyInjection;

public static class Phone
{
    public static readonly string DefaultPreferencesFile =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "school-phone", "preferences.json");

    // True once the app has asked the phone to close it.
    public static bool QuitRequested { get; set; }

    static PhoneMainThread _main;

    // Runs work on the phone's main thread, as a touch on the screen does.
    public static Task OnMain(Action work) => _main.Run(work);

    public static async Task<T> OnMain<T>(Func<T> work)
    {
        T result = default;
        await _main.Run(() => result = work());
        return result;
    }

    // Gives MAUI the phone's services, starts the app through MauiProgram on the main thread and returns its window.
    public static Window Start(string preferencesFile)
    {
        _main ??= new PhoneMainThread();
        DispatcherProvider.SetCurrent(_main);
        var preferences = new PhonePreferences(preferencesFile);
        SetDefault(typeof(Preferences), preferences);
        SetDefault(typeof(SecureStorage), new PhoneSecureStorage(preferences));
        SetDefault(typeof(Launcher), new PhoneLauncher());
        SetDefault(typeof(Browser), new PhoneLauncher());
        QuitRequested = false;

        return OnMain(() =>
        {
            var mauiApp = UIMock.MauiProgram.CreateMauiApp();
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            ((Application)application).Handler = new PhoneApplicationHandler();
            return (Window)application.CreateWindow(null);
        }).Result;
    }

    // The page on top of the window's navigation stack.
    public static Page CurrentPage(Window window) =>
        window.Page is NavigationPage navigation ? navigation.CurrentPage : window.Page;

    // The title of the page on top, then the texts of its visible labels, entries and buttons.
    public static string Screen(Window window)
    {
        var page = CurrentPage(window);
        var screen = new StringBuilder($"[{page.Title}]\n");
        foreach (var text in Visible(page).Select(Text).Where(t => !string.IsNullOrWhiteSpace(t)))
            screen.AppendLine(text);
        return screen.ToString();
    }

    static string Text(Element element) => element switch
    {
        Label { Text: [>= '\uE000' and <= '\uF8FF'] } icon => $"(icon {(int)icon.Text[0]:x})",
        Label label => label.Text,
        Entry entry => $"<{entry.Text ?? entry.Placeholder}>",
        Button button => $"({button.Text})",
        CheckBox box => box.IsChecked ? "[x]" : "[ ]",
        Switch toggle => toggle.IsToggled ? "[on]" : "[off]",
        DatePicker picker => $"<{picker.Date?.ToString(picker.Format)}>",
        _ => null
    };

    // The rows' views of each list, made once for each row as the platform makes them.
    static readonly ConditionalWeakTable<object, View> Rows = new();

    // What the screen shows: the visible elements, lists with their rows or their empty view.
    public static IEnumerable<Element> Visible(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        var children = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();
        if (element is ItemsView { ItemTemplate: not null } list)
        {
            var items = list.ItemsSource?.Cast<object>().ToList() ?? new();
            children = items.Count > 0
                ? items.Select(item => Rows.GetValue(item, _ => (View)list.ItemTemplate.CreateContent()).WithContext(item))
                : list.EmptyView is View empty ? new[] { empty } : new[] { new Label { Text = list.EmptyView?.ToString() } };
        }
        foreach (var descendant in children.SelectMany(Visible))
            yield return descendant;
    }

    static View WithContext(this View view, object item)
    {
        view.BindingContext = item;
        return view;
    }

    // A touch on the element that shows this text: a button is clicked, else the nearest tap
    // recogniser, check box or switch around the text is raised, ticked or flipped.
    public static Task Tap(Window window, string text, int index = 0) => OnMain(() =>
    {
        var element = Visible(CurrentPage(window)).Where(e => Text(e) == text || (e as Button)?.Text == text).ElementAt(index);
        if (element is Button { GestureRecognizers.Count: 0 } button)
        {
            button.SendClicked();
            return;
        }
        for (; element is not Page; element = element.Parent)
        {
            if (element is View { GestureRecognizers.Count: > 0 } view)
            {
                typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .Invoke(view.GestureRecognizers.OfType<TapGestureRecognizer>().First(), new object[] { view, null });
                return;
            }
            if (Visible(element).OfType<CheckBox>().FirstOrDefault() is { } box)
            {
                box.IsChecked = !box.IsChecked;
                return;
            }
            if (Visible(element).OfType<Switch>().FirstOrDefault() is { } toggle)
            {
                toggle.IsToggled = !toggle.IsToggled;
                return;
            }
        }
    });

    // Types into the entry with this placeholder, or the one after a label with this text.
    public static Task Type(Window window, string field, string text) => OnMain(() =>
    {
        string label = null;
        foreach (var element in Visible(CurrentPage(window)))
        {
            if (element is Entry entry && (entry.Placeholder == field || label == field))
            {
                entry.Text = text;
                return;
            }
            label = (element as Label)?.Text ?? label;
        }
        throw new ArgumentException("no field " + field);
    });

    // The phone's back button: the page may keep it for itself, else it goes back a page.
    public static Task Back(Window window) => OnMain(() =>
    {
        if (!CurrentPage(window).SendBackButtonPressed())
            window.Page.Navigation.PopAsync();
    });

    // MAUI's setters for these services are internal.
    static void SetDefault(Type service, object implementation) =>
        service.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { implementation });
}

// The phone's main thread: the app's pages are made and changed here, and its awaits come back here.
class PhoneMainThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;

    public PhoneMainThread()
    {
        _thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("crash: " + ex);
                }
            }
        }) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public override void Post(SendOrPostCallback callback, object state) => _queue.Add(() => callback(state));

    public override void Send(SendOrPostCallback callback, object state)
    {
        if (IsDispatchRequired)
            Run(() => callback(state)).Wait();
        else
            callback(state);
    }

    public Task Run(Action work)
    {
        var done = new TaskCompletionSource();
        _queue.Add(() =>
        {
            try
            {
                work();
                done.SetResult();
            }
            catch (Exception ex)
            {
                done.SetException(ex);
            }
        });
        return done.Task;
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new PhoneTimer(this);

    public IDispatcher GetForCurrentThread() => this;
}

class PhoneTimer(IDispatcher dispatcher) : IDispatcherTimer
{
    Timer _timer;

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        _timer = new Timer(_ =>
        {
            if (!IsRepeating)
                Stop();
            dispatcher.Dispatch(() => Tick?.Invoke(this, EventArgs.Empty));
        }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}

// Preferences kept in a JSON file, so that what the app saves survives a restart.
class PhonePreferences(string file) : IPreferences
{
    readonly object _lock = new();

    Dictionary<string, string> Load() => File.Exists(file)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
        : new();

    void Save(Dictionary<string, string> values)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, JsonSerializer.Serialize(values));
    }

    static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string sharedName = null)
    {
        lock (_lock) return Load().ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string sharedName = null)
    {
        lock (_lock)
        {
            var values = Load();
            values.Remove(Key(key, sharedName));
            Save(values);
        }
    }

    public void Clear(string sharedName = null)
    {
        lock (_lock)
        {
            var values = Load();
            foreach (var key in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                values.Remove(key);
            Save(values);
        }
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (_lock)
        {
            var values = Load();
            values[Key(key, sharedName)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            Save(values);
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (_lock)
        {
            return Load().TryGetValue(Key(key, sharedName), out var value)
                ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }
}

// SecureStorage kept in the same file under its own name, so that it too survives a restart as on a phone.
class PhoneSecureStorage(IPreferences store) : ISecureStorage
{
    const string Name = "SecureStorage";

    public Task<string> GetAsync(string key) => Task.FromResult(store.Get<string>(key, null, Name));

    public Task SetAsync(string key, string value)
    {
        store.Set(key, value, Name);
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        var had = store.ContainsKey(key, Name);
        store.Remove(key, Name);
        return had;
    }

    public void RemoveAll() => store.Clear(Name);
}

// Launcher and Browser: the phone has no other apps, so it prints the address it was asked to open.
class PhoneLauncher : ILauncher, IBrowser
{
    static Task<bool> Open(Uri uri)
    {
        Console.WriteLine("open " + uri);
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri) => Open(uri);

    public Task<bool> OpenAsync(OpenFileRequest request) => Open(new Uri(request.File.FullPath));

    public Task<bool> TryOpenAsync(Uri uri) => Open(uri);

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri);
}

// The platform's side of the application: it closes the app when asked to.
class PhoneApplicationHandler : IElementHandler
{
    public object PlatformView => null;
    public IElement VirtualView { get; private set; }
    public IMauiContext MauiContext { get; private set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void DisconnectHandler() { }

    public void Invoke(string command, object args)
    {
        if (command == "Terminate")
        {
            Phone.QuitRequested = true;
            Console.WriteLine("quit");
        }
    }
}
