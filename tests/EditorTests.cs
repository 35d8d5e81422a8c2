/*
 * Drives the tutorial editor scene through an EditorHost with text commands and checks what it
 * prints and saves. Before each host is built, a fresh temporary folder with Assets/Resources
 * inside becomes the current directory, so files the editor reaches by that relative path land
 * there; GameTest's Dispose restores the old directory.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorial editor scene's jobs, run from its start in a folder of its own.</summary>
public class EditorTests : GameTest
{
    readonly string folder = Directory.CreateTempSubdirectory().FullName;

    string Run(EditorHost host, string command)
    {
        host.Execute(command);
        return Output();
    }

    EditorHost Start()
    {
        Directory.CreateDirectory(Path.Combine(folder, "Assets", "Resources"));
        Directory.SetCurrentDirectory(folder);
        EditorHost host = new EditorHost();
        Output();
        return host;
    }

    [Fact]
    public void BoardButtonsToggleOnAndOff()
    {
        EditorHost host = Start();

        string screen = Run(host, "button 2-5");
        // Button 2-5 is column 2, row 5: printed row 5 shows # in its third cell, and pressing it
        // again clears it while 7-0 stays on.
        Assert.Contains("  5 . . # . . . . . ", screen);
        Run(host, "button 7-0");
        screen = Run(host, "button 2-5");
        Assert.Contains("  5 . . . . . . . . ", screen);
        Assert.Contains("  0 . . . . . . . # ", screen);
    }

    [Fact]
    public void SaveTutorialKeepsTheBoardUnderTheKeyAndAppendsItToTutorialTwo()
    {
        EditorHost host = Start();
        File.WriteAllText("Assets/Resources/Tutorial_02.txt", "old\n");
        Run(host, "button 0-0");
        Run(host, "button 1-7");
        Run(host, "type tutorialGridKey " + ConstantKey.TUTORIAL_02_DATA);
        Run(host, "type bottomBlockString 2-0-0");
        Run(host, "type listUsedBlockId 1-2");

        Run(host, "click GameEditor.OnClickSaveTut");

        string saved = PlayerPrefs.GetString(ConstantKey.TUTORIAL_02_DATA);
        string[] parts = saved.Split('|');
        // The saved string is board, dock and used ids joined by |. The board has 64 values, each
        // followed by a comma, so it splits into 65 pieces. It runs column by column, so button
        // 1-7 lands at index 1*8+7 = 15, and the other 62 values are 0.
        Assert.Equal(3, parts.Length);
        string[] cells = parts[0].Split(',');
        Assert.Equal(65, cells.Length);
        Assert.Equal("1", cells[0]);
        Assert.Equal("1", cells[15]);
        Assert.Equal(62, cells.Count(c => c == "0"));
        Assert.Equal("2,0,0,", parts[1]);
        Assert.Equal("1,2,", parts[2]);
        // The file keeps its old line and gains the saved string followed by a newline.
        Assert.Equal(new[] { "old", saved, "" }, File.ReadAllText("Assets/Resources/Tutorial_02.txt").Split('\n'));
    }

    [Fact]
    public void SampleTilesSwitchAndGenBlockTakesTheActiveOnesByName()
    {
        EditorHost host = Start();

        // Turning tile 2,0 on adds it to the four lit at the start; turning 1,0 off leaves the
        // four that GenBlock builds the block from.
        Assert.Contains("Sample tiles on: 1,0 2,0 0,1 1,1 2,1", Run(host, "click GameEditor.OnClickButtonBlock 2,0"));
        Assert.Contains("Sample tiles on: 2,0 0,1 1,1 2,1", Run(host, "click GameEditor.OnClickButtonBlock 1,0"));
        string screen = Run(host, "click GameEditor.GenBlock");

        Assert.Contains("Block SampleBlock(Clone): localPosOfBlockElements (2,0) (0,1) (1,1) (2,1)", screen);
        Assert.Equal(9, host.editor.sampleBlock.transform.childCount);
    }
}
