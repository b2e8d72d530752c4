// Stand-in for the phone: starts the app as the platform does and prints what is on the screen.
// Then it reads touches from standard input, one a line, and prints the screen after each:
//   tap TEXT [#N]       touch the N-th (from 0) button, check box or tappable text showing TEXT
//   type FIELD = TEXT   type into the entry with that placeholder or label
//   back                the phone's back button
//   wait SECONDS        let the app work
var window = Phone.Start(Phone.DefaultPreferencesFile);
await Task.Delay(TimeSpan.FromSeconds(2));
Console.WriteLine(await Phone.OnMain(() => Phone.Screen(window)));

while (Console.ReadLine() is { } line)
{
    var words = line.Trim().Split(' ', 2);
    var rest = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "tap":
                var last = rest.LastIndexOf(" #");
                if (last > 0 && int.TryParse(rest[(last + 2)..], out var index))
                    await Phone.Tap(window, rest[..last], index);
                else
                    await Phone.Tap(window, rest);
                break;
            case "type":
                var parts = rest.Split(" = ", 2);
                await Phone.Type(window, parts[0], parts[1]);
                break;
            case "back":
                await Phone.Back(window);
                break;
            case "wait":
                await Task.Delay(TimeSpan.FromSeconds(double.Parse(rest)));
                break;
            default:
                continue;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("cannot: " + ex.Message);
    }
    await Task.Delay(TimeSpan.FromSeconds(1));
    Console.WriteLine(await Phone.OnMain(() => Phone.Screen(window)));
}
