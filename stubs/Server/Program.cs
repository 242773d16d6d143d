// Backend stand-in: the program that serves the apps' server calls on loopback (see BackendServer).
// Run: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data stubs/Server/data]
Server.BackendServer.Build(args).Run();
