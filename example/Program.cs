// The start: the engine would open the first scene, ForceGame; this host does that part and then
// reads one command a line from standard input (see README.md).
using System;
using System.IO;

static class Program {
	static void Main() {
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		if (string.IsNullOrEmpty(data))
			data = Directory.CreateTempSubdirectory("game-data-").FullName;
		Host host = new Host(data);
		Console.Write(host.Start());
		string line;
		while (!host.done && (line = Console.ReadLine()) != null)
			Console.Write(host.Do(line));
	}
}
