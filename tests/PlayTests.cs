/*
 * Plays the game through the host's text commands from saved prefs and checks the printed screens
 * and the game objects: the first start and the tutorials, dragging and dropping, tapping to
 * rotate, clearing lines, dock refills, hints, game over and restoring a session. StartWith saves
 * a board string, a dock of block ids and the used slots before the start. Row pulls one printed
 * row out of a screen. Screens are separated by ===, so the text before the first === is the
 * screen shown while a block is still held.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The play jobs, run from the start through the host's commands, as a player would.</summary>
public class PlayTests : GameTest
{
    /// <summary>The board in holes: every cell filled with colour 4 except the listed "c,r" cells.</summary>
    static string BoardWithHoles(params string[] holes)
    {
        return Board((c, r) => holes.Contains(c + "," + r) ? 0 : 4);
    }

    /// <summary>
    /// The dock gives a block id for each of the three slots, each followed by a comma, as in
    /// 1,0,0,.
    /// </summary>
    GameHost StartWith(string grid, string dock, string used = "", int seed = 1)
    {
        Dictionary<string, object> prefs = Played();
        prefs[ConstantKey.CURRENT_GAME_GRID] = grid;
        prefs[ConstantKey.CURRENT_BOTTOM_BLOCK] = dock;
        prefs[ConstantKey.CURRENT_USED_BOTTOM_BLOCK] = used;
        SavePrefs(prefs);
        return Start(seed);
    }

    /// <summary>
    /// Takes the last printed line for the row and drops its four-character label and the spaces,
    /// so "  5 . . # . . . . . " gives "..#.....".
    /// </summary>
    static string Row(string screen, int row)
    {
        return screen.Split('\n').Last(l => l.StartsWith("  " + row + " ")).Substring(4).Replace(" ", "");
    }

    /// <summary>The game-over board: two isolated holes in every row and column, so only a single fits.</summary>
    static readonly string FullBoard = Board((c, r) => c == r || (c + 4) % 8 == r ? 0 : 4);

    [Fact]
    public void FirstStartShowsTheIntroThenOpensTutorialOne()
    {
        // No prefs were saved, so this is a first start: the output holds the intro screens and,
        // after the last ===, tutorial one.
        GameHost host = new GameHost(1);
        string screens = Output();

        Assert.Contains("Loading 75%", screens);
        Assert.Contains("Camera at (4.48, 5.49)", screens);
        string last = screens.Substring(screens.LastIndexOf("==="));
        Assert.Contains("Camera at (4.48, 3.48), size 9.60", last);
        Assert.DoesNotContain("Loading", last);
        Assert.Equal("222..222", Row(last, 0));
        Assert.Contains("[0] Square_2x2", last);
        Assert.Contains("tutorial hand (Move), skip button", last);
        Assert.Contains("Score 0   Best 0", last);
        Assert.True(host.scene.game.isTutorial);
    }

    [Fact]
    public void StartWithoutASavedDockPicksThreeFreshBlocks()
    {
        SavePrefs(Played());
        GameHost host = Start();

        Assert.All(Enumerable.Range(0, 3), i => Assert.True(host.scene.spawn.PickBlockWithId(i).activeSelf));
        Assert.Equal(1, host.scene.spawn.spawnCount);
        Assert.False(host.scene.game.isTutorial);
    }

    [Fact]
    public void DragShowsTheGhostAndADropPlacesTheBlockForThreeATile()
    {
        // Cell 5,5 is filled, and slot 0 holds id 1, the vertical pair that the held screen shows
        // in rows 4 and 3 of column 2.
        GameHost host = StartWith(Board((c, r) => c == 5 && r == 5 ? 2 : 0), "1,0,0,");

        string screen = Run(host, "drag 0 2 4");

        string holding = screen.Substring(0, screen.IndexOf("==="));
        Assert.Equal("..o.....", Row(holding, 4));
        Assert.Equal("..o.....", Row(holding, 3));
        Assert.Contains("Score 6 ", screen);
        Assert.Contains("\"+6\"", screen);
        Assert.NotEqual(0, host.scene.grid.GetGridValue(2, 4));
        Assert.NotEqual(0, host.scene.grid.GetGridValue(2, 3));
        Assert.Contains("[0] empty", screen);

        // Dropping on the filled cell 5,5, or at column 8 off the board, leaves the Single on the
        // dock and the score unchanged.
        screen = Run(host, "drag 1 5 5");
        Assert.Contains("[1] Single", screen);
        Assert.Contains("Score 6 ", screen);
        screen = Run(host, "drag 1 8 0");
        Assert.Contains("[1] Single", screen);
        Assert.True(host.scene.spawn.PickBlockWithId(1).GetComponent<Block>().isOnDock);
    }

    [Fact]
    public void TapAndTheRotateButtonTurnADockBlock()
    {
        GameHost host = StartWith(Board((c, r) => 0), "1,1,0,");
        Block block = host.scene.spawn.PickBlockWithId(0).GetComponent<Block>();
        Block other = host.scene.spawn.PickBlockWithId(1).GetComponent<Block>();
        Vector2 before = other.localPosOfBlockElements[1];
        Assert.Equal(new Vector2(0, -1), block.localPosOfBlockElements[1]);

        // Tapping turns each element a quarter turn, (x, y) to (y, -x): (0, -1) becomes (-1, 0).
        // The rotate button does the same to slot 1.
        Run(host, "tap 0");
        Assert.Equal(new Vector2(-1, 0), block.localPosOfBlockElements[1]);
        string screen = Run(host, "click ControllerManager.OnClickRotateBlock 1");
        Assert.Equal(new Vector2(before.y, -before.x), other.localPosOfBlockElements[1]);
        Assert.Contains("Rotate buttons: shown", screen);
    }

    [Fact]
    public void SavedBlockRotationZeroHidesTheRotateButtons()
    {
        Dictionary<string, object> prefs = Played();
        prefs[ConstantKey.BLOCK_ROTATION] = "0";
        SavePrefs(prefs);
        GameHost host = Start();

        Assert.Contains("Rotate buttons: hidden", Run(host, "show"));
        Assert.False(host.scene.controller.isRotateActive);
    }

    [Fact]
    public void AFullRowClearsForTwoACellPlusTheLineBonus()
    {
        // Row 0 is full except column 0, so the Single dropped there completes it.
        GameHost host = StartWith(Board((c, r) => r == 0 && c > 0 ? 3 : 0), "0,0,0,");

        string screen = Run(host, "drag 0 0 0");

        // The held screen shows the drop cell as o and the rest of row 0 as *; after the drop all
        // eight cells clear and the row prints empty.
        Assert.Equal("o*******", Row(screen.Substring(0, screen.IndexOf("===")), 0));
        Assert.Contains("Score 26 ", screen);
        Assert.Contains("praise \"Great!\"", screen);
        Assert.Contains("8 clear effects", screen);
        Assert.Contains("[Android] service:vibrator.vibrate(50)", screen);
        Assert.Equal("........", Row(screen, 0));

        // Under a scaled pool, new copies of the clear effect still come at local scale one.
        host.scene.pool.transform.localScale = Vector3.one * 2;
        for (int i = 0; i < 10; i++)
        {
            GameObject effect = host.scene.pool.GetObject("Block_Effect_Block_3");
            effect.SetActive(true);
            Assert.Equal(Vector3.one, effect.transform.localScale);
        }
        // So do new copies of a praise text under a scaled text pool.
        host.scene.ui.textUiPool.localScale = Vector3.one * 2;
        for (int i = 0; i < 3; i++)
        {
            GameObject text = host.scene.pool.GetTextUIObject("great", host.scene.ui.textUiPool);
            text.SetActive(true);
            Assert.Equal(Vector3.one, text.transform.localScale);
        }
    }

    [Fact]
    public void TheDockRefillsOnceItsThreeBlocksArePlaced()
    {
        GameHost host = StartWith(Board((c, r) => 0), "0,0,0,");

        Run(host, "drag 0 0 0");
        Run(host, "drag 1 2 0");
        // listUsedBlockId keeps the placed slots in order; the third placement brings a refill
        // that empties it and fills every slot.
        Assert.Equal(new List<int> { 0, 1 }, host.scene.controller.listUsedBlockId);
        string screen = Run(host, "drag 2 4 0");

        Assert.DoesNotContain("empty", screen);
        Assert.Empty(host.scene.controller.listUsedBlockId);
        Assert.Equal("Spawn: 1", host.scene.ui.testLabel[0].text);
    }

    [Fact]
    public void HintsShowTheGhostThenTheRotateHintAndDimBlocksThatFitNowhere()
    {
        // Rows 0-4 hold one hole each, row 6 two filled cells: the 3x3 fits nowhere, the line of 5 only lying down.
        GameHost host = StartWith(Board((c, r) => r < 5 ? (c == r ? 0 : 4) : (r == 6 && (c == 2 || c == 5) ? 4 : 0)), "4,0,6,");

        // After two idle seconds the 3x3 is dimmed because it fits nowhere, and the line of 5
        // shows as a ghost lying along the start of row 5; the rotate hint for slot 0 comes after
        // three more seconds.
        string screen = Run(host, "wait 2");
        Assert.Contains("[2] Square_3x3 (dimmed)", screen);
        Assert.Equal("ooooo...", Row(screen, 5));
        Assert.DoesNotContain("rotate hint", screen);

        Assert.Contains("rotate hint 0", Run(host, "wait 3"));
    }

    [Theory]
    [InlineData("click ControllerManager.OnClick_GameOverRestart")]
    [InlineData("key escape")]
    public void GameOverShowsThePanelAndRestarts(string restart)
    {
        // FullBoard leaves two holes four apart in each row and column, so only the Single fits.
        // Dropping it on hole 0,0 adds 3 to the saved 40, giving 43, and completes no line. The
        // 3x3 and the line of 5 then have no place, so the wait brings game over; the best stays
        // 100.
        Dictionary<string, object> prefs = Played();
        prefs[ConstantKey.CURRENT_GAME_GRID] = FullBoard;
        prefs[ConstantKey.CURRENT_BOTTOM_BLOCK] = "0,6,4,";
        prefs[ConstantKey.HIGH_SCORE] = 100;
        prefs[ConstantKey.CURRENT_SCORE] = 40;
        SavePrefs(prefs);
        GameHost host = Start();

        Run(host, "drag 0 0 0");
        string screen = Run(host, "wait 2");

        Assert.Contains("GAME OVER panel: score 43, best 100, rate button", screen);
        Assert.Contains("(board faded)", screen);
        Assert.Contains("score 43 for YOUR_LEADERBOARD_ID", screen);
        Assert.Contains("[Analytics] play_info score=43", screen);
        Assert.Contains("[AdMob] interstitial shown", screen);
        Assert.Equal(0, host.scene.game.scoreManager.Score);

        // The restart button and escape each leave the panel for an empty board and a full dock,
        // keeping best 100.
        screen = Run(host, restart);
        Assert.DoesNotContain("GAME OVER", screen);
        Assert.Contains("Score 0   Best 100", screen);
        Assert.Equal("........", Row(screen, 0));
        Assert.DoesNotContain("empty", screen);
    }

    [Fact]
    public void QuittingAndStartingAgainRestoresBoardDockAndBest()
    {
        GameHost host = StartWith(Board((c, r) => 0), "0,1,0,");
        // The Single placed at 3,3 scores 3, which also becomes the best since none was saved; the
        // next start restores the board, dock, scores and used slot 0 from prefs.
        Run(host, "drag 0 3 3");
        Run(host, "quit");

        host = Start();
        string screen = Run(host, "show");

        Assert.NotEqual('.', Row(screen, 3)[3]);
        Assert.NotEqual(0, host.scene.grid.GetGridValue(3, 3));
        Assert.Contains("[0] empty", screen);
        Assert.Contains("[1] Line_2", screen);
        Assert.Contains("Score 3   Best 3", screen);
        Assert.Equal(new List<int> { 0 }, host.scene.controller.listUsedBlockId);
    }

    [Fact]
    public void TutorialsLeadOneToTheNextThenToTheNormalGame()
    {
        GameHost host = Start();

        // Finishing tutorial one leads after the wait to tutorial two, whose row 0 has a gap at
        // columns 2 to 4 and whose dock holds a Line_3.
        Run(host, "drag 0 3 1");
        string screen = Run(host, "wait 3");
        Assert.Equal(2, host.scene.game.currentTutnum);
        Assert.Equal("33...333", Row(screen, 0));
        Assert.Contains("[0] Line_3", screen);

        // Tutorial two first asks for a tap to rotate, and after the tap the hand switches to
        // showing the move.
        Assert.Contains("tutorial hand (Touch) \"Tap the block to rotate it\"", screen);
        Assert.Contains("tutorial hand (Move)", Run(host, "tap 0"));
        Assert.Contains("[Analytics] tutorial_complete", Run(host, "drag 0 4 0"));
        screen = Run(host, "wait 3");

        Assert.False(host.scene.game.isTutorial);
        Assert.DoesNotContain("empty", screen);
        Assert.DoesNotContain("skip button", screen);
    }

    [Fact]
    public void SkipLeavesTheTutorialForTheNormalGame()
    {
        GameHost host = Start();

        // Skipping from step 1 marks tutorial two passed in prefs and, after the wait, opens the
        // normal game on an empty board.
        string screen = Run(host, "click GameManager.Skip") + Run(host, "wait 2");

        Assert.Contains("[Analytics] tutorial_skip step=1", screen);
        Assert.False(host.scene.game.isTutorial);
        Assert.Equal(1, PlayerPrefs.GetInt(ConstantKey.TUTORIAL_02_PASSED));
        Assert.Equal("........", Row(screen, 0));
    }
}
