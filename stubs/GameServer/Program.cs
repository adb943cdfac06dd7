// Stand-in for the game's server (see GameServerHost): `dotnet run --project stubs/GameServer -- <port> [config folder] [state file]`.
int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
string configDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "Config");
using var server = new GameServerHost(port, Path.GetFullPath(configDir), args.Length > 2 ? args[2] : null);
server.Start();
Console.WriteLine("Game server stand-in on " + server.Url + " serving " + Path.GetFullPath(configDir));
Thread.Sleep(Timeout.Infinite);
