using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using UnityEngine;

/// <summary>Runs the game through the start, as the player does: boots it and carries out typed lines.</summary>
public static class Play
{
    /// <summary>A fresh game with no save files, then the lines; returns what the game printed.</summary>
    public static string Run(params string[] lines)
    {
        Settle();
        string saves = Path.Combine(Application.dataPath, "SaveFiles");
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
        return Then(lines, boot: true);
    }

    /// <summary>More lines in the running game.</summary>
    public static string Then(params string[] lines) { return Then(lines, boot: false); }

    /// <summary>Lets the running game finish the saving it has started on its own threads (as a player waits for the
    /// save mark to go), before the game starts again or its save files are changed under it.</summary>
    public static void Settle()
    {
        if (!SaveDateFile.instance || !DateFile.instance) return;
        Stopwatch clock = Stopwatch.StartNew();
        while ((SaveDateFile.instance.saveSaveDate || SaveDateFile.instance.saveWorldDate || DateFile.instance.showSave > 0)
            && clock.Elapsed.TotalSeconds < 30)
            Engine.Frame();
        lock (DateFile.instance) { }
    }

    static string Then(string[] lines, bool boot)
    {
        StringWriter output = new StringWriter();
        TextWriter log = Debug.output;
        Debug.output = output;
        try
        {
            if (boot) Start.Boot();
            foreach (string line in lines) Start.Execute(line, output);
        }
        finally { Debug.output = log; }
        return output.ToString();
    }
}
