/*
 * Checks that GetSprites.GetDate parses a data table. A colour table and a sample table are
 * written to a fresh temporary Data folder, dataPath points there while the component is created,
 * and the parsed rows and columns are then asserted.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataTableTests
{
    [Fact]
    public void GetDateReadsRowsSkipsMarkedColumnsAndColoursText()
    {
        Engine.Reset();
        string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(root, "Data"));
        File.WriteAllText(Path.Combine(root, "Data", "TextColor_Date.txt"), "#,0\n10001,<color=#FFFFFFFF>\n");
        // Columns headed "#" are skipped and a row starting with "#" is ignored. "C_10001…C_D"
        // wraps the text in colour 10001, and a literal \n becomes a newline.
        File.WriteAllText(Path.Combine(root, "Data", "Sample_Date.txt"), "#,0,#,1\r\n7,C_10001nameC_D,skipped,a\\nb\r\n#,ignored,row,x\r\n");
        string dataPath = Application.dataPath;
        // The path is restored before GetDate runs, so the test relies on the component keeping
        // the folder it saw when it was created.
        Application.dataPath = root;
        GetSprites sprites = Placeholders.Blank("GetSprites").AddComponent<GetSprites>();
        Application.dataPath = dataPath;
        var table = new Dictionary<int, Dictionary<int, string>>();

        sprites.GetDate("Sample_Date", table);

        Assert.Equal(new[] { 7 }, table.Keys);
        Assert.Equal("<color=#FFFFFFFF>name</color>", table[7][0]);
        Assert.Equal("a\nb", table[7][1]);
        Assert.Equal(2, table[7].Count);
    }
}
