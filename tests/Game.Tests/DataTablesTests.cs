using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTablesTests
{
    [Fact]
    public void EveryShippedTableReadsThroughGetDate()
    {
        Engine.Reset();
        Application.dataPath = AppContext.BaseDirectory;
        GetSprites sprites = Placeholders.Blank("GetSprites").AddComponent<GetSprites>();
        string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data"), "*_Date.txt");
        Assert.True(files.Length > 70);

        foreach (string file in files)
        {
            var table = new Dictionary<int, Dictionary<int, string>>();
            sprites.GetDate(Path.GetFileNameWithoutExtension(file), table);
        }
    }
}
