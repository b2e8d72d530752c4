// Stand-in for the school's web API: serves it on this machine until stopped.
// Usage: dotnet run --project stubs/portal -- --urls http://127.0.0.1:5080 [--data other-data.json]
PortalServer.Build(args).Run();
