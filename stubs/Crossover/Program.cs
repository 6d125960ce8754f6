// Starts the crossover server stand-in on 127.0.0.1 and serves until Enter is pressed:
//   dotnet run --project stubs/Crossover -- <port>
// then point the game at it: CROSSOVER_FUNC_URL=http://127.0.0.1:<port>/
// It always answers "C" (not owned); only a test's own call sets another reply.
using System;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using CrossoverServer server = new CrossoverServer(port);
Console.WriteLine("Crossover server stand-in at " + server.BaseUrl + "ocmf, replying " + server.Reply);
Console.ReadLine();
