// Stand-in for the phone: starts the app as the platform does and prints what is on the screen.
var window = Phone.Start(Phone.DefaultPreferencesFile);
await Task.Delay(TimeSpan.FromSeconds(args.Length > 0 ? double.Parse(args[0]) : 2));
Console.WriteLine(await Phone.OnMain(() => Phone.Screen(window)));
