/*
 * Seeds the random numbers, builds the scene with GameScene.Build, loads it and runs 1.0, 1.9 and
 * 2.6 s, printing after each run so the intro, the camera move and play each appear. Commands
 * become calls on ControllerManager's touch methods, with Input.mousePosition placed by projecting
 * world points through the orthographic camera, or become key and focus events; each then runs
 * Settle seconds and prints. Print reads every value back from the scene objects: the board from
 * the mid and ghost layers, the dock from the block tiles, and the UI from which objects are
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game scene and plays it from typed commands: drag, tap, click, key escape, focus, wait, show, quit.
/// </summary>
public class GameHost : Host
{
    /// <summary>
    /// The handles that GameScene.Build returns; every command and print reaches the game through
    /// them.
    /// </summary>
    public readonly GameScene scene;

    public GameHost(int seed)
    {
        PlayerLoop.Reset();
        // Seeding before Build means the same seed replays the same random draws from the first
        // frame on.
        UnityEngine.Random.InitState(seed);
        scene = GameScene.Build();
        PlayerLoop.LoadScene();
        // The loading intro, the camera move, then play.
        Run(1.0f);
        Print();
        Run(1.9f);
        Print();
        Run(2.6f);
        Print();
    }

    protected override bool Command(string[] words)
    {
        switch (words[0])
        {
            case "drag":
                // Drag runs and prints by itself, so it returns before the shared Run and Print
                // below.
                Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]));
                return true;
            case "tap":
                // A tap is a press, one frame, then a release with the pointer left over the slot.
                Press(int.Parse(words[1]));
                PlayerLoop.Step();
                Invoke(() => scene.controller.OnEndTouch());
                break;
            case "key":
                // Only escape is supported; any other key returns false, which Execute reports as
                // an unknown command.
                if (words[1] != "escape") return false;
                PlayerLoop.PressKey(KeyCode.Escape);
                break;
            case "focus":
                // Losing focus for one frame and then regaining it gives the game a focus change
                // to respond to.
                PlayerLoop.SendFocus(false);
                PlayerLoop.Step();
                PlayerLoop.SendFocus(true);
                break;
            default:
                return base.Command(words);
        }
        Run(Settle);
        Print();
        return true;
    }

    void Press(int slot)
    {
        // Checked before bottomAnchorObjects is indexed, so a bad slot gives a clear message.
        if (slot < 0 || slot > 2) throw new ArgumentException("slots are 0 to 2");
        // The pointer is placed on the slot before the touch begins, so the controller sees the
        // press at that slot.
        Input.mousePosition = WorldToScreen(scene.spawn.bottomAnchorObjects[slot].position);
        Invoke(() => scene.controller.OnBeginTouch_Select_Block(slot));
    }

    /// <summary>Presses a dock slot, moves the finger until the block's first tile lies over the cell, then releases.</summary>
    void Drag(int slot, int column, int row)
    {
        // Taken before Press, so the interpolation starts from the slot's screen point.
        Vector3 start = WorldToScreen(scene.spawn.bottomAnchorObjects[slot].position);
        Press(slot);
        // One frame after the press lets the selection take effect before the pointer moves.
        PlayerLoop.Step();
        Transform firstTile = scene.spawn.PickBlockWithId(slot).transform.GetChild(0);
        // padding is read through reflection from the controller's field.
        float padding = (float)GameScene.GetField(scene.controller, "padding");
        Vector3 cell = CellPosition(column, row);
        // Aiming by the first tile, the finger goes to the cell minus that tile's local offset and
        // lower by padding; for a cell at (4.48, 2.48), a tile at (-1.285, 0) and padding 2, the
        // point is (5.765, 0.48).
        Vector3 finger = WorldToScreen(new Vector3(cell.x - firstTile.localPosition.x, cell.y - firstTile.localPosition.y - padding, 0));
        // Ten steps of one frame each, at fractions 0.1 to 1.0, move the pointer gradually and end
        // exactly on the target.
        for (int i = 1; i <= 10; i++)
        {
            Input.mousePosition = Vector3.Lerp(start, finger, i / 10f);
            PlayerLoop.Step();
        }
        // Holding for half a second lets the ghost preview appear before the board is printed.
        PlayerLoop.Run(0.5f);
        Console.WriteLine("Holding the block over the board:");
        Console.Write(Board());
        Invoke(() => scene.controller.OnEndTouch());
        Run(Settle);
        Print();
    }

    Vector3 CellPosition(int column, int row)
    {
        // One cell plus scaleCellSize apart: with scaleCellSize 0.12 the pitch is 1.12, so column
        // 3 lies 3.36 to the right of cell (0,0).
        float pitch = 1 + scene.grid.scaleCellSize;
        Vector3 origin = scene.grid.GetLowestGridObj(Vector2.zero).transform.position;
        return new Vector3(origin.x + column * pitch, origin.y + row * pitch, 0);
    }

    Vector3 WorldToScreen(Vector3 world)
    {
        Camera cam = scene.camera;
        // The half width follows from the screen's aspect ratio, because orthographicSize gives
        // only the half height.
        float halfHeight = cam.orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
        Vector3 c = cam.transform.position;
        // Maps the view rectangle onto 0 to Screen size; a point at the camera's x lands at
        // Screen.width / 2, and one at c.x + halfWidth lands at Screen.width.
        return new Vector3(((world.x - c.x) / halfWidth + 1) / 2 * Screen.width, ((world.y - c.y) / halfHeight + 1) / 2 * Screen.height, 0);
    }

    /// <summary>
    /// The 8x8 board, top row first: '.' empty, a digit for a filled cell's colour, 'o' the ghost preview, '*' the
    /// cells that the drop would clear.
    /// </summary>
    string Board()
    {
        StringBuilder sb = new StringBuilder();
        GridManager grid = scene.grid;
        // Before the grid exists there is nothing to draw, so the result is empty.
        if (grid.GetAllGrid() == null) return "";
        Transform mid = grid.gridMidTrans;
        // Stays true only when no lowest cell has alpha above 0.5.
        bool faded = true;
        for (int r = grid.row - 1; r >= 0; r--)
        {
            sb.Append("  " + r + " ");
            for (int c = 0; c < grid.column; c++)
            {
                // The ghost layer is indexed [column][row], while the mid layer holds its children
                // column by column; with 8 rows, column 2, row 3 is child 19.
                Transform ghost = grid.grid_Highest_Manager.gridTransforms[c][r];
                SpriteRenderer filled = mid.GetChild(c * grid.row + r).GetComponent<SpriteRenderer>();
                if (grid.GetLowestGridObj(new Vector2(c, r)).GetComponent<SpriteRenderer>().color.a > 0.5f) faded = false;
                char mark = '.';
                // A ghost cell hides the filled cell beneath it; a filled cell counts only when it
                // is active, has a sprite and is not scaled down, and it shows the last character
                // of its sprite name, so Block_3 prints 3.
                if (ghost.gameObject.activeSelf) mark = ghost.GetComponent<SpriteRenderer>().color.a > 0.5f ? '*' : 'o';
                else if (filled.gameObject.activeSelf && filled.sprite != null && filled.transform.localScale.x > 0.01f) mark = filled.sprite.name.Last();
                sb.Append(mark).Append(' ');
            }
            sb.AppendLine();
        }
        sb.AppendLine("    0 1 2 3 4 5 6 7" + (faded ? "   (board faded)" : ""));
        return sb.ToString();
    }

    /// <summary>Each dock slot's block drawn from its tiles: '@' is the first tile, the one that 'drag' aims.</summary>
    string Dock()
    {
        SpawnManager spawn = scene.spawn;
        List<string[]> drawings = new List<string[]>();
        List<string> titles = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            // A slot past the dock's count, or one whose block is inactive, prints as empty.
            GameObject block = i < spawn.GetBottomBlocksCount() ? spawn.PickBlockWithId(i) : null;
            if (block == null || !block.activeSelf)
            {
                titles.Add("[" + i + "] empty");
                drawings.Add(new string[0]);
                continue;
            }
            List<Vector2> tiles = new List<Vector2>();
            // Tile positions are converted back to grid units, for example -1.285 rounds to -1.
            foreach (Transform t in block.transform) tiles.Add(new Vector2((float)Math.Round(t.localPosition.x / 1.285f), (float)Math.Round(t.localPosition.y / 1.285f)));
            // The block's dim state is judged from its first tile's alpha.
            bool dimmed = block.transform.GetChild(0).GetComponent<SpriteRenderer>().color.a < 0.5f;
            titles.Add("[" + i + "] " + block.name.Replace("(Clone)", "") + (dimmed ? " (dimmed)" : ""));
            // The bounding box of the tiles sets the size of the drawing.
            int minX = (int)tiles.Min(t => t.x), maxX = (int)tiles.Max(t => t.x), minY = (int)tiles.Min(t => t.y), maxY = (int)tiles.Max(t => t.y);
            List<string> rows = new List<string>();
            for (int y = maxY; y >= minY; y--)
            {
                StringBuilder row = new StringBuilder();
                for (int x = minX; x <= maxX; x++)
                {
                    int index = tiles.IndexOf(new Vector2(x, y));
                    // Child order fixes the marks: index 0 is '@', any later tile is '#', and a
                    // gap is '.'.
                    row.Append(index == 0 ? '@' : index > 0 ? '#' : '.');
                }
                rows.Add(row.ToString());
            }
            drawings.Add(rows.ToArray());
        }
        StringBuilder sb = new StringBuilder("Dock:");
        foreach (string title in titles) sb.Append("  " + title.PadRight(24));
        sb.AppendLine();
        // Each slot always adds one drawing, so Max has three entries; empty slots add zero lines.
        for (int line = 0; line < drawings.Max(d => d.Length); line++)
        {
            sb.Append("     ");
            foreach (string[] d in drawings) sb.Append("  " + (line < d.Length ? d[line] : "").PadRight(24));
            sb.AppendLine();
        }
        return sb.ToString();
    }

    public override void Print()
    {
        UIManager ui = scene.ui;
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("=== t=" + PlayerLoop.time.ToString("0.00") + "s ===");
        // fillAmount runs from 0 to 1 and is shown as a rounded percentage.
        if (scene.loadingBar != null) sb.AppendLine("Loading " + Math.Round(scene.loadingBar.fillAmount * 100) + "%");
        Vector3 cam = scene.camera.transform.position;
        sb.AppendLine("Camera at (" + cam.x.ToString("0.00") + ", " + cam.y.ToString("0.00") + "), size " + scene.camera.orthographicSize.ToString("0.00"));
        sb.AppendLine("Score " + ui.score.text + "   Best " + ui.hightScore.text);
        sb.Append(Board());
        // The dock and the rotate buttons are printed only once blocks have been dealt.
        if (scene.spawn.GetBottomBlocksCount() > 0)
        {
            sb.Append(Dock());
            sb.AppendLine("Rotate buttons: " + (ui.rotateBtns.All(b => b.activeSelf) ? "shown" : "hidden"));
        }
        List<string> showing = new List<string>();
        for (int i = 0; i < 3; i++) if (ui.gate_Effects[i].activeSelf) showing.Add("gate " + i);
        for (int i = 0; i < 3; i++) if (ui.rotateHints[i].gameObject.activeSelf) showing.Add("rotate hint " + i);
        // Score's parent is TopBar, which also holds an AutoHide "Text" sibling; it is listed
        // while that sibling is active.
        foreach (Transform t in scene.game.score_TextObj.transform.parent)
        {
            if (t.name.StartsWith("Text") && t.gameObject.activeSelf) showing.Add("\"" + t.GetComponent<Text>().text + "\"");
        }
        foreach (Transform t in ui.textUiPool) if (t.gameObject.activeSelf) showing.Add("praise \"" + t.GetComponent<Text>().text + "\"");
        int effects = 0;
        // Counts the active clear-effect objects in the pool by their Block_Effect_ prefix.
        foreach (Transform t in scene.pool.transform) if (t.name.StartsWith("Block_Effect_") && t.gameObject.activeSelf) effects++;
        if (effects > 0) showing.Add(effects + " clear effects");
        if (ui.handTut.gameObject.activeSelf)
        {
            // The hand's first child is its label, and it is quoted only while active.
            string label = ui.handTut.GetChild(0).gameObject.activeSelf ? " \"" + ui.handTut.GetChild(0).GetComponent<Text>().text + "\"" : "";
            showing.Add("tutorial hand (" + ui.handTut.GetComponent<Animator>().playingState + ")" + label);
        }
        if (ui.skipButton.activeSelf) showing.Add("skip button");
        if (ui.pausePanel.activeSelf) showing.Add("PAUSE panel");
        if (ui.quitPopup.activeSelf) showing.Add("QUIT popup (Yes / No)");
        if (ui.gameOverPanel.gameObject.activeSelf)
        {
            // This path must match the Main_Panel and RateButton objects that BuildUI creates.
            bool rate = ui.gameOverPanel.Find("Main_Panel/RateButton").gameObject.activeSelf;
            showing.Add("GAME OVER panel: score " + ui.gameOver_Score.text + ", best " + ui.gameOver_HighScore.text + (rate ? ", rate button" : ""));
        }
        if (showing.Count > 0) sb.AppendLine("Showing: " + string.Join(", ", showing));
        AudioSource music = scene.sound.GetComponent<AudioSource>();
        // On or off is read from the icon sprite name; music state comes from the AudioSource on
        // the Sound object.
        sb.AppendLine("Music " + (ui.musicButton.transform.GetChild(0).GetComponent<Image>().sprite.name == "music_on" ? "on" : "off")
            + (music.isPlaying ? (music.mute ? " (muted)" : " (playing " + music.clip.name + ")") : "")
            + ", sound " + (ui.soundButton.transform.GetChild(0).GetComponent<Image>().sprite.name == "volume_on" ? "on" : "off"));
        Console.Write(sb.ToString());
    }
}
