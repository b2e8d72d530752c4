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
            File.WriteAllText(_preferences, $"{{\"username\":\"{username}\",\"SecureStorage/password\":\"{password}\",\"roleid\":\"{roleid}\"}}");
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

    // A user's touch on what shows this text, and typing into a field, through the phone stand-in.
    protected Task Tap(string text, int index = 0) => Phone.Tap(Window, text, index);

    protected Task Type(string field, string text) => Phone.Type(Window, field, text);

    protected static List<T> Rows<T>(CollectionView list) => ((IEnumerable<T>)list.ItemsSource)?.ToList();

    // Waits until the page's list has its rows, and returns them.
    protected static async Task<List<T>> Shown<T>(Page page, string list)
    {
        var view = Named<CollectionView>(page, list);
        await Until(() => view.ItemsSource != null);
        return Rows<T>(view);
    }
}
