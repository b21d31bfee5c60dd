/*
 * Reads commands from standard input one line at a time, hands each to Scenes and prints
 * Scenes.status after each. It stops when input ends, quit is typed or the application quits.
 * Scenes.start must run first so that the Game scene and its manager exist.
 */
using System;
using UnityEngine;

// Plays the game from typed commands: click NAME, cell C R, wait SECONDS, quit.
bool quit = false;
// Application.Quit raises quitting, which ends the loop before the next read, and the last line
// reports the quit instead of calling status.
Application.quitting += () => quit = true;
Scenes.start();
Console.WriteLine(Scenes.status());

string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    if (words[0] == "quit")
        break;
    if (words[0] == "click" && words.Length == 2)
    {
        if (!Scenes.click(words[1]))
            Console.WriteLine("nothing called " + words[1] + " shows");
    }
    else if (words[0] == "cell" && words.Length == 3 && int.TryParse(words[1], out int column) && int.TryParse(words[2], out int row)
        && column >= 0 && column < 16 && row >= 0 && row < 10 && UnityStandIn.Host.scene == "Game")
        Scenes.cell(column, row);
    else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
        Scenes.wait(seconds);
    else
        Console.WriteLine("commands: click NAME, cell C R (0-15, 0-9, in the Game scene), wait SECONDS, quit");
    Console.WriteLine(quit ? "the player quit" : Scenes.status());
}
