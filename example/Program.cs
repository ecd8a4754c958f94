// The program: Unity's part for the game's scripts. Reads one command a line from standard input
// (frames N, wait SECONDS, tap NAME, touch down|move|up X Y, key NAME, show, quit).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Settings.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "settings.txt"));
        Host host = new Host(Console.Out);
        host.Start();
        Console.WriteLine("Started. Commands: frames N, wait SECONDS, tap NAME, touch down|move|up X Y, key NAME, show, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!host.Run(line)) break;
        }
        PlayerPrefs.Save();
        host.Stop();
    }
}
