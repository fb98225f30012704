using UnityEngine;

// The start: plays the game from the scene named on the command line (else "Intro"), one line of
// typed input at a time, and prints what a player would see after each.
Game.Load(args.Length > 0 ? args[0] : "Intro");
Console.WriteLine(Game.Status());
for (string line; !Application.quit && (line = Console.ReadLine()) != null;)
{
    Game.Play(line);
    Console.WriteLine(Game.Status());
}
Console.WriteLine("The game quits.");
