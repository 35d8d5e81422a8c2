/*
 * Tests that start the game from saved prefs and then drive its SpawnManager and GridManager
 * directly, checking block spawn rules, slot fitting, board-edge checks, restoring the bottom dock
 * and line-clear scoring. Each test builds prefs with Played, saves them and calls Start. Some
 * tests then step the game through Run with text commands and read back the printed screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, in the started game's own objects.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// A null grid keeps whatever board Played supplies. The prefs are saved before Start, so the
    /// game that starts reads them.
    /// </summary>
    GameHost StartPlayed(string grid = null)
    {
        Dictionary<string, object> prefs = Played();
        if (grid != null) prefs[ConstantKey.CURRENT_GAME_GRID] = grid;
        SavePrefs(prefs);
        return Start();
    }

    /// <summary>The level that ConfigRule picked, told by the bundled levels' rule-3 lists.</summary>
    static int Level(SpawnManager spawn)
    {
        // An empty rule-3 list counts as level 2. Otherwise the list holding (4,4) marks level 1,
        // and any other list marks level 0.
        if (spawn.blockIdsOfRule_03.Count == 0) return 2;
        return spawn.blockIdsOfRule_03.Contains(new Vector2(4, 4)) ? 1 : 0;
    }

    [Fact]
    public void ConfigRuleMapsThePlayCountThroughTheLoopAndTheRoadMap()
    {
        SpawnManager spawn = StartPlayed().scene.spawn;
        // With this loop, play counts below 20 map straight through, so 3 gives level 1 and 10 and
        // 19 give level 2. From 20 on, the count wraps into turns 3 to 12, which is ten turns. So
        // 20 maps to 3 (level 1), 27 to 10 (level 2), 30 back to 3 and 37 to 10.
        spawn.loop = new SpawnManager.Loop { Loop_From_Turn = 3, Loop_To_Turn = 12, StartLoop_At_Turn = 20 };
        int[][] expected = { new[] { 0, 0 }, new[] { 2, 0 }, new[] { 3, 1 }, new[] { 10, 2 }, new[] { 19, 2 }, new[] { 20, 1 }, new[] { 27, 2 }, new[] { 30, 1 }, new[] { 37, 2 } };
        foreach (int[] pair in expected)
        {
            PlayerPrefs.SetInt(ConstantKey.num_play_Analystic, pair[0]);
            spawn.ConfigRule();
            // The message names the play count, so a failure shows which pair broke.
            Assert.True(pair[1] == Level(spawn), "play " + pair[0]);
        }
        PlayerPrefs.SetInt(ConstantKey.num_play_Analystic, 5);
        spawn.ConfigRule();
        Assert.Equal(new[] { new Vector2(4, 4), new Vector2(6, 4), new Vector2(8, 8) }, spawn.blockIdsOfRule_03);
    }

    [Fact]
    public void RuleThreeHoldsHardBlocksBackUntilTheirSpawnCount()
    {
        SpawnManager spawn = StartPlayed().scene.spawn;
        spawn.blockIdsOfRule_03 = new List<Vector2> { new Vector2(3, 5), new Vector2(3, 9), new Vector2(7, 2) };
        // Rule 2 is emptied so that only rule 3 can hold ids back here.
        spawn.blockIdsOfRule_02.Clear();

        spawn.spawnCount = 1;
        // RuleFilter is drawn 300 times. An id is expected to turn up at least once when allowed
        // and never when held back. The test expects id 7 by spawn count 5, but id 3 only by count
        // 9.
        List<int> early = Enumerable.Range(0, 300).Select(i => spawn.RuleFilter()).ToList();
        Assert.DoesNotContain(3, early);
        Assert.DoesNotContain(7, early);
        spawn.spawnCount = 5;
        List<int> middle = Enumerable.Range(0, 300).Select(i => spawn.RuleFilter()).ToList();
        Assert.DoesNotContain(3, middle);
        Assert.Contains(7, middle);
        spawn.spawnCount = 9;
        Assert.Contains(3, Enumerable.Range(0, 300).Select(i => spawn.RuleFilter()));
    }

    [Fact]
    public void RuleTwoAllowsOneBigBlockADock()
    {
        GameHost host = StartPlayed();
        SpawnManager spawn = host.scene.spawn;
        // Rule 3 is cleared, so only the rule-2 cap on ids 1 to 10 limits each dock of blocks.
        spawn.blockIdsOfRule_02 = Enumerable.Range(1, 10).ToList();
        spawn.blockIdsOfRule_03.Clear();

        for (int i = 0; i < 30; i++)
        {
            spawn.SpawnBottomBlocks();
            string[] ids = PlayerPrefs.GetString(ConstantKey.CURRENT_BOTTOM_BLOCK).Split(',');
            // The count skips empty entries left by the trailing comma, as well as "0" entries.
            Assert.True(ids.Count(id => id != "" && id != "0") <= 1, string.Join(",", ids));
        }
    }

    [Fact]
    public void CheckAvailbleSlotForBlockSetsNeedRotateWhenOnlyATurnFits()
    {
        // Only column 0 is free: a lying line of 3 fits once turned.
        GameHost host = StartPlayed(Board((c, r) => c == 0 ? 0 : 4));
        GridManager grid = host.scene.grid;
        // The block's offsets are replaced with a lying line of three. CheckAvailbleSlotForBlock
        // fills cells with the board positions it found.
        Block line = host.scene.spawn.BlockArray[2].GetComponent<Block>();
        line.localPosOfBlockElements = new[] { new Vector2(-1, 0), new Vector2(0, 0), new Vector2(1, 0) };
        List<Vector2> cells = new List<Vector2>();

        Assert.True(grid.CheckAvailbleSlotForBlock(line, cells));
        Assert.True(line.needRotate);
        Assert.Equal(3, cells.Count);
        Assert.All(cells, v => Assert.Equal(0, v.x));

        // A standing line fits column 0 as it is, so needRotate must come back false after the
        // earlier true.
        line.localPosOfBlockElements = new[] { new Vector2(0, -1), new Vector2(0, 0), new Vector2(0, 1) };
        Assert.True(grid.CheckAvailbleSlotForBlock(line, cells = new List<Vector2>()));
        Assert.False(line.needRotate);

        // Slot id 5 is the 2x2 square, as shown in the bottom-dock test below. Turned or not, it
        // cannot fit a single free column, and on failure cells stays empty.
        Block square = host.scene.spawn.BlockArray[5].GetComponent<Block>();
        Assert.False(grid.CheckAvailbleSlotForBlock(square, cells = new List<Vector2>()));
        Assert.Empty(cells);
    }

    [Fact]
    public void BlockPosIsRightRejectsTilesPastTheBoardsEdge()
    {
        GameHost host = StartPlayed(Board((c, r) => c == 4 && r == 0 ? 4 : 0));
        Block line = host.scene.spawn.BlockArray[2].GetComponent<Block>();
        line.localPosOfBlockElements = new[] { new Vector2(-1, 0), new Vector2(0, 0), new Vector2(1, 0) };
        line.ClearListPos();
        BlockElement first = line.GetBlockElements()[0];
        first.IsRightPos = true;

        // The other tiles take the first tile's Id plus their offsets. (7,0) puts tiles at (8,0)
        // and (9,0), off the 8-wide board. (3,0) puts a tile on the filled cell (4,0). (5,7) gives
        // (6,7) and (7,7), all free.
        first.Id = new Vector2(7, 0);
        Assert.False(host.scene.grid.BlockPosIsRight(line));
        first.Id = new Vector2(3, 0);
        Assert.False(host.scene.grid.BlockPosIsRight(line));
        first.Id = new Vector2(5, 7);
        Assert.True(host.scene.grid.BlockPosIsRight(line));
        Assert.Equal(new Vector2(6, 7), line.GetBlockElements()[1].Id);
        Assert.Equal(new Vector2(7, 7), line.GetBlockElements()[2].Id);
    }

    [Fact]
    public void LoadBottomBlockHidesTheUsedSlots()
    {
        Dictionary<string, object> prefs = Played();
        prefs[ConstantKey.CURRENT_BOTTOM_BLOCK] = "2,5,7,";
        // Slots 0 and 2 are marked used and hidden, and the -1 entry adds no used slot. So only
        // slot 1, id 5, is shown, and listUsedBlockId ends as {0, 2}.
        prefs[ConstantKey.CURRENT_USED_BOTTOM_BLOCK] = "0,2,-1,";
        SavePrefs(prefs);
        GameHost host = Start();

        string screen = Run(host, "show");
        Assert.Contains("[0] empty", screen);
        Assert.Contains("[1] Square_2x2", screen);
        Assert.Contains("[2] empty", screen);
        Assert.Contains("Showing: gate 1\n", screen.Replace("\r", ""));
        Assert.Equal(new List<int> { 0, 2 }, host.scene.controller.listUsedBlockId);
    }

    [Fact]
    public void CalculateBonusScoreRisesByLinesThenGivesAFlatBonus()
    {
        GameHost host = StartPlayed();
        // Full rows and columns, the points for them and the praise shown.
        object[][] cases =
        {
            new object[] { 1, 0, 26, "great" }, new object[] { 1, 1, 55, "perfect" }, new object[] { 3, 2, 138, "wonderful" },
            new object[] { 3, 3, 163, "fantastic" }, new object[] { 8, 8, 278, "fantastic" }
        };
        foreach (object[] c in cases)
        {
            // A cell is filled when its row is below c[0] or its column is below c[1]. So (3,2)
            // fills three full rows and two full columns.
            for (int col = 0; col < 8; col++)
                for (int row = 0; row < 8; row++)
                    host.scene.grid.SetGridValueAt(col, row, row < (int)c[0] || col < (int)c[1] ? 1 : 0);
            // The score is reset, so Score after the clear holds only that clear's points.
            host.scene.game.scoreManager.Score = 0;

            Assert.True(host.scene.grid.CheckAllGrid(1, Vector3.zero));
            Assert.Equal((int)c[2], host.scene.game.scoreManager.Score);
            Assert.True(host.scene.ui.textUiPool.Find((string)c[3]).gameObject.activeSelf);
            // The game is stepped with a wait between cases before the next board is set.
            Run(host, "wait 4");
        }
    }
}
