// Starts the crossover server stand-in on 127.0.0.1 and serves until Enter is pressed:
//   dotnet run --project stubs/Crossover -- <port> [reply letter]
// then point the game at it: CROSSOVER_FUNC_URL=http://127.0.0.1:<port>/
using System;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using CrossoverServer server = new CrossoverServer(port);
if (args.Length > 1) server.Reply = args[1];
Console.WriteLine("Crossover server stand-in at " + server.BaseUrl + "ocmf, replying " + server.Reply);
Console.ReadLine();
