// The console host: does the engine's part for one level and reads commands from standard input
// (see README.md).
using System;

Scene.Build(args.Length > 0 ? args[0] : "Level1");
string line;
while ((line = Console.ReadLine()) != null)
	Scene.Run(line);
