// The start: builds the scene named on the command line (default Splash), then runs one command a line
// from standard input and prints what was logged and a text view of the screen after each.
using System;
using UnityEngine;

Scenes.Register();
Host.Load(args.Length > 0 ? args[0] : "Splash");
Console.Write(Game.Output());
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim().Length > 0)
    {
        Console.Write(Game.Run(line));
    }
}
