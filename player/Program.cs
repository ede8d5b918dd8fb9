using System;
using UnityEngine;

// Starts the game and reads commands from standard input, one a line, until its end or Application.Quit.
public static class Program
{
    public static void Main()
    {
        Start.Boot();
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null)
        {
            Start.Execute(line, Console.Out);
        }
    }
}
