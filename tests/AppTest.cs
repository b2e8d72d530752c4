using System.Reflection;
using maui_welletia.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets its own portal stand-in on this machine and starts the app in the phone stand-in.
public abstract class AppTest : IAsyncLifetime
{
    protected WebApplication Portal;
    protected Window Window;
    protected readonly StringWriter Output = new();
    readonly string _preferences = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    public async Task InitializeAsync()
    {
        await StartPortal();
        Session.Registration = null;
        Console.SetOut(Output);
    }

    // Starts the portal stand-in, with its own data or with the given changes to it, and points the app at it.
    protected async Task StartPortal(string from = null, string to = null)
    {
        if (Portal != null)
            await Portal.StopAsync();
        var data = Path.Combine(AppContext.BaseDirectory, "data.json");
        if (from != null)
        {
            var changed = File.ReadAllText(data).Replace(from, to);
            File.WriteAllText(data = Path.GetTempFileName(), changed);
        }
        Portal = PortalServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", data });
        await Portal.StartAsync();
        Environment.SetEnvironmentVariable("SCHOOL_API_URL", Portal.Urls.First() + "/api/");
    }

    public async Task DisposeAsync()
    {
        await Portal.StopAsync();
        File.Delete(_preferences);
        Assert.DoesNotContain("crash:", Output.ToString());
    }

    protected Page Current => Phone.CurrentPage(Window);

    protected string Screen => Phone.OnMain(() => Phone.Screen(Window)).Result;

    // Starts the app with these sign-in values already saved on the phone.
    protected Window StartApp(string username = null, string password = null, string roleid = null)
    {
        if (username != null)
            File.WriteAllText(_preferences, $"{{\"username\":\"{username}\",\"password\":\"{password}\",\"roleid\":\"{roleid}\"}}");
        return Window = Phone.Start(_preferences);
    }

    // Starts the app and opens a page as the signed-in user.
    protected async Task<T> Open<T>(string registration, Func<T> page) where T : Page
    {
        StartApp();
        return await Phone.OnMain(() =>
        {
            Session.Registration = registration;
            var opened = page();
            Window.Page.Navigation.PushAsync(opened);
            return opened;
        });
    }

    protected static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(100);
        Assert.True(condition());
    }

    protected async Task<T> UntilShown<T>() where T : Page
    {
        await Until(() => Current is T);
        return (T)Current;
    }

    // Waits until the page's loading overlay, which also disables its content, is gone.
    protected static Task Loaded(Page page) => Until(() => !Named<Grid>(page, "LoaderOverlay").IsVisible);

    protected static T Named<T>(Element page, string name) where T : class =>
        (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(page);

    // A user's tap: raises the first tap recogniser on the view, as the platform does.
    protected static Task Tap(View view) => Phone.OnMain(() =>
    {
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(tap, new object[] { view, null });
    });

    protected static Task Click(Element page, string text) =>
        Phone.OnMain(() => Descendants(page).OfType<Button>().Last(b => b.Text == text).SendClicked());

    protected static Task Type(Element page, string entry, string text) =>
        Phone.OnMain(() => Named<Entry>(page, entry).Text = text);

    // The tappable view that holds a label with this text.
    protected static View Tile(Element root, string text)
    {
        var label = Descendants(root).OfType<Label>().First(l => l.Text == text);
        Element element = label;
        while (element is not View { GestureRecognizers.Count: > 0 })
            element = element.Parent;
        return (View)element;
    }

    protected static IEnumerable<Element> Descendants(Element root) =>
        new[] { root }.Concat(((IVisualTreeElement)root).GetVisualChildren().OfType<Element>().SelectMany(Descendants));

    // The view a collection shows for one of its rows.
    protected static Task<View> Row(CollectionView list, object item) => Phone.OnMain(() =>
    {
        var view = (View)list.ItemTemplate.CreateContent();
        view.BindingContext = item;
        return view;
    });

    protected static List<T> Rows<T>(CollectionView list) => ((IEnumerable<T>)list.ItemsSource)?.ToList();
}
