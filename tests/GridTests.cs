/*
 * Builds a GameScene's GridManager on its own, without a host, and checks full-line detection and
 * the round trip of saving and loading the board.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GridTests : GameTest
{
    /// <summary>A GridManager set up as InitGame sets it up: GameManager.instance, then GridManager.Init.</summary>
    GridManager Grid()
    {
        SavePrefs(Played());
        GameScene scene = GameScene.Build();
        PlayerLoop.LoadScene();
        GameManager.instance = scene.game;
        scene.grid.Init();
        return scene.grid;
    }

    [Fact]
    public void FullRowsAndColumnsAreFoundAndACrossingCellCountsOnce()
    {
        GridManager grid = Grid();
        // Indexed board[c][r]: column 2 and row 5 are full, and cell 7,3 is a stray filled cell.
        int[][] board = Enumerable.Range(0, 8).Select(c => Enumerable.Range(0, 8).Select(r => c == 2 || r == 5 ? 1 : 0).ToArray()).ToArray();
        board[7][3] = 1;

        Assert.Equal(8, grid.CheckGridRow(board).Count);
        Assert.All(grid.CheckGridRow(board), cell => Assert.Equal(5, cell[1]));
        Assert.Equal(8, grid.CheckGridColumn(board).Count);
        Assert.All(grid.CheckGridColumn(board), cell => Assert.Equal(2, cell[0]));
        // CheckGrid joins the 8 row cells and the 8 column cells but counts the crossing cell 2,5
        // once, giving 15; the stray cell lies in no full line. Emptying 2,0 breaks the column and
        // leaves only the row's 8.
        List<Vector2> cleared = grid.CheckGrid(board);
        Assert.Equal(15, cleared.Count);
        Assert.Single(cleared, v => v == new Vector2(2, 5));
        Assert.DoesNotContain(new Vector2(7, 3), cleared);

        board[2][0] = 0;
        Assert.Equal(8, grid.CheckGrid(board).Count);
    }

    [Fact]
    public void SaveGridThenLoadDataRestoresTheBoard()
    {
        GridManager grid = Grid();
        grid.SetGridValueAt(0, 0, 3);
        grid.SetGridValueAt(7, 2, 1);
        grid.SetGridValueAt(4, 7, 5);
        grid.SaveGrid();
        // ResetAllGrid zeroes the board in between, so the values checked after LoadData come from
        // what SaveGrid stored; 61 is the 64 cells less the three that were set.
        grid.ResetAllGrid();
        Assert.Equal(0, grid.GetGridValue(0, 0));

        grid.LoadData();

        Assert.Equal(3, grid.GetGridValue(0, 0));
        Assert.Equal(1, grid.GetGridValue(7, 2));
        Assert.Equal(5, grid.GetGridValue(4, 7));
        Assert.Equal(61, Enumerable.Range(0, 64).Count(i => grid.GetGridValue(i / 8, i % 8) == 0));
    }
}
