/*
 * Keeps a column-by-row board as a numeric array and mirrors it in three stacked layers of
 * sprites, all cloned from one prefab: a lowest layer of GridElements, a mid layer that shows
 * placed blocks, and a slightly smaller top layer whose transforms are handed to GhostManager.
 * Init must run before anything else, because it allocates every array the other methods index and
 * then restores the saved board. BlockPosIsRight and CheckAvailbleSlotForBlock read the array to
 * test placements. The setters write it and refresh the sprites. CheckAllGrid finds full rows and
 * columns, clears them with tweens, scores them and advances the tutorial. SaveGrid and LoadData
 * carry the array through PlayerPrefs as a comma-separated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GridManager : MonoBehaviour
{
    public GameObject gridPrefab;

    public GhostManager grid_Highest_Manager;

    public Transform gridMidTrans;

    public int column = 8;

    public int row = 8;

    public float scaleCellSize = 0.28f;

    /// <summary>
    /// Cell values indexed [column][row]. 0 means empty, and a positive value is passed to
    /// SetSpriteId as the cell's sprite id.
    /// </summary>
    private int[][] gridArray;

    /// <summary>
    /// Lowest-layer element per cell. Its IsEmpty flag is kept in step with gridArray by both
    /// setters and by CheckAllGrid.
    /// </summary>
    private GridElement[][] grid_Lowest_LayerArray;

    /// <summary>
    /// Mid-layer renderers that show placed blocks. They are scaled and faded to animate placing,
    /// clearing and the end-of-game fade.
    /// </summary>
    private SpriteRenderer[][] grid_Mid_LayerArray;

    /// <summary>
    /// Set true when CheckAllGrid starts a clear. ShowTextEffect sets it back to false, but that
    /// coroutine only starts when CalculateBonusScore gets a positive line count.
    /// </summary>
    public bool isClearEffect;

    /// <summary>
    /// Spawns three prefab copies per cell at depths 4, 3 and 2, one per layer, all at the same x
    /// and y, then loads any saved board.
    /// </summary>
    public void Init()
    {
        float offsetY = 1f;
        // Both parents are moved onto this object so that all three layers share one origin.
        grid_Highest_Manager.transform.position = base.transform.position;
        gridMidTrans.transform.position = base.transform.position;
        gridArray = new int[column][];
        grid_Highest_Manager.gridTransforms = new Transform[column][];
        grid_Lowest_LayerArray = new GridElement[column][];
        grid_Mid_LayerArray = new SpriteRenderer[column][];
        for (int i = 0; i < column; i++)
        {
            gridArray[i] = new int[row];
            grid_Highest_Manager.gridTransforms[i] = new Transform[row];
            grid_Lowest_LayerArray[i] = new GridElement[row];
            grid_Mid_LayerArray[i] = new SpriteRenderer[row];
            gridArray[i] = new int[row];
        }
        float cellScale = 1.055f;
        for (int j = 0; j < column; j++)
        {
            for (int k = 0; k < row; k++)
            {
                gridArray[j][k] = 0;
                GameObject lowestCell = UnityEngine.Object.Instantiate(gridPrefab);
                lowestCell.transform.SetParent(base.transform);
                // Cell pitch is 1 + scaleCellSize world units, so with 0.28 column 3 sits at x =
                // 3.84. The whole board is shifted down by offsetY.
                lowestCell.transform.position = new Vector3(j + j * scaleCellSize, k + k * scaleCellSize - offsetY, 4f);
                lowestCell.transform.localScale = Vector3.one * cellScale;
                lowestCell.GetComponent<GridElement>().Id = new Vector2(j, k);
                // The delay shrinks as j and k grow. On the default 8 by 8 board, cell (7,7) waits
                // 0.05 * (1 + 1) = 0.1 s and cell (0,0) waits 0.05 * 16 = 0.8 s, so the board
                // fades in starting from the far corner.
                lowestCell.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).SetDelay(0.05f * (8 - j + (8 - k)));
                lowestCell.SetActive(value: true);
                grid_Lowest_LayerArray[j][k] = lowestCell.GetComponent<GridElement>();
                GameObject midCell = UnityEngine.Object.Instantiate(gridPrefab);
                // The mid copy only displays sprites, so its GridElement is disabled, and it
                // starts inactive.
                midCell.GetComponent<GridElement>().enabled = false;
                midCell.transform.SetParent(gridMidTrans);
                midCell.transform.position = new Vector3(j + j * scaleCellSize, k + k * scaleCellSize - offsetY, 3f);
                midCell.transform.localScale = Vector3.one * cellScale;
                grid_Mid_LayerArray[j][k] = midCell.GetComponent<SpriteRenderer>();
                midCell.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                midCell.SetActive(value: false);
                GameObject ghostCell = UnityEngine.Object.Instantiate(gridPrefab);
                ghostCell.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.4f);
                ghostCell.transform.SetParent(grid_Highest_Manager.transform);
                ghostCell.transform.position = new Vector3(j + j * scaleCellSize, k + k * scaleCellSize - offsetY, 2f);
                // The ghost scale is 1.055 * 0.95, about 1.0, a little smaller than the other two
                // layers.
                ghostCell.transform.localScale = Vector3.one * cellScale * 0.95f;
                ghostCell.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                ghostCell.GetComponent<GridElement>().Id = new Vector2(j, k);
                // GhostManager gets the ghost transforms indexed [column][row], the same way as
                // gridArray.
                grid_Highest_Manager.gridTransforms[j][k] = ghostCell.transform;
            }
        }
        // This has to come after the loops, because SetGridValueAndFade indexes every array filled
        // above.
        LoadData();
    }

    /// <summary>
    /// Reads the column-major values written by SaveGrid. Saved text ends with a comma, so Split
    /// yields column * row + 1 entries and the last, empty one is never read. An empty or short
    /// string fails the length check and leaves every cell at 0. A non-numeric entry makes
    /// int.Parse throw.
    /// </summary>
    public void LoadData()
    {
        string[] values = PlayerPrefs.GetString(ConstantKey.CURRENT_GAME_GRID, string.Empty).Split(',');
        if (values.Length < column * row)
        {
            return;
        }
        int index = 0;
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                // Index equals i * row + j. For example, with 8 rows, cell (1,2) reads entry 10.
                SetGridValueAndFade(i, j, int.Parse(values[index]));
                index++;
            }
        }
    }

    public int GetGridCount()
    {
        return column * row;
    }

    /// <summary>
    /// Returns the array itself, so writing into it changes the board without updating IsEmpty or
    /// any sprite.
    /// </summary>
    public int[][] GetAllGrid()
    {
        return gridArray;
    }

    public int GetGridValue(int _column, int _row)
    {
        return gridArray[_column][_row];
    }

    /// <summary>
    /// Sets a cell's value, empty flag and sprite. For a positive value, the mid sprite pops in: it
    /// jumps to 0.9 at 0.09 s, shrinks to 0.8 between 0.18 s and 0.27 s, and grows to full size by
    /// 0.47 s.
    /// </summary>
    public void SetGridValueAt(int _column, int _row, int _value)
    {
        gridArray[_column][_row] = _value;
        if (_value > 0)
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = false;
        }
        else
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = true;
        }
        grid_Lowest_LayerArray[_column][_row].SetSpriteId(_value, grid_Mid_LayerArray[_column][_row]);
        if (_value > 0)
        {
            // Scale is zeroed first so the sprite stays invisible until the first tween's delay
            // ends.
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.zero;
            grid_Mid_LayerArray[_column][_row].transform.DOScale(Vector3.one * 0.9f, 0.001f).SetDelay(0.09f);
            grid_Mid_LayerArray[_column][_row].transform.DOScale(Vector3.one * 0.8f, 0.09f).SetDelay(0.18f);
            grid_Mid_LayerArray[_column][_row].transform.DOScale(Vector3.one * 1f, 0.2f).SetDelay(0.27f);
        }
        else
        {
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Makes the same state changes as SetGridValueAt, but fades a filled cell in at full scale
    /// instead of popping it. LoadData uses this when restoring a saved board.
    /// </summary>
    public void SetGridValueAndFade(int _column, int _row, int _value)
    {
        gridArray[_column][_row] = _value;
        if (_value > 0)
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = false;
        }
        else
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = true;
        }
        grid_Lowest_LayerArray[_column][_row].SetSpriteId(_value, grid_Mid_LayerArray[_column][_row]);
        if (_value > 0)
        {
            // Alpha is set to 0 first so the fade always runs from fully transparent, with the
            // same corner-based delay as Init.
            grid_Mid_LayerArray[_column][_row].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.one;
            grid_Mid_LayerArray[_column][_row].GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).SetDelay(0.05f * (8 - _column + (8 - _row)));
        }
        else
        {
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Returns the [column, row] pairs of every column with no zero in it. Cells collected before a
    /// zero is met are dropped when lineCells is cleared.
    /// </summary>
    public List<int[]> CheckGridColumn(int[][] _grid)
    {
        // Cells come out column by column with rows ascending. For example, a full column 2 on an
        // 8-row board yields [2,0] through [2,7].
        List<int[]> fullCells = new List<int[]>();
        List<int[]> lineCells = new List<int[]>();
        for (int i = 0; i < column; i++)
        {
            bool isFull = true;
            for (int j = 0; j < row; j++)
            {
                if (_grid[i][j] == 0)
                {
                    isFull = false;
                    break;
                }
                lineCells.Add(new int[2]
                {
                    i,
                    j
                });
            }
            if (isFull)
            {
                foreach (int[] item in lineCells)
                {
                    fullCells.Add(item);
                }
            }
            lineCells.Clear();
        }
        return fullCells;
    }

    /// <summary>
    /// Row counterpart of CheckGridColumn. It returns [column,row] pairs for every row with no
    /// zero, so a full row 3 on an 8-column board yields [0,3] through [7,3].
    /// </summary>
    public List<int[]> CheckGridRow(int[][] _grid)
    {
        List<int[]> fullCells = new List<int[]>();
        List<int[]> lineCells = new List<int[]>();
        for (int i = 0; i < row; i++)
        {
            bool isFull = true;
            for (int j = 0; j < column; j++)
            {
                if (_grid[j][i] == 0)
                {
                    isFull = false;
                    break;
                }
                lineCells.Add(new int[2]
                {
                    j,
                    i
                });
            }
            if (isFull)
            {
                foreach (int[] item in lineCells)
                {
                    fullCells.Add(item);
                }
            }
            lineCells.Clear();
        }
        return fullCells;
    }

    /// <summary>
    /// Clears every full row and column on the live board. The score is 2 points per cleared cell
    /// plus a bonus for the number of lines, and the total is sent to GameManager with _blockPos.
    /// Returns true when anything was cleared and false otherwise. _spriteId picks the sprite the
    /// clearing cells switch to.
    /// </summary>
    public bool CheckAllGrid(int _spriteId, Vector3 _blockPos)
    {
        int score = 0;
        // Both counts are taken before any cell is zeroed, so they still hold the full lines.
        int rowCellCount = CheckGridRow(gridArray).Count;
        int columnCellCount = CheckGridColumn(gridArray).Count;
        List<Vector2> clearCells = CheckGrid(gridArray);
        if (clearCells.Count > 0)
        {
            isClearEffect = true;
            GameManager.instance.soundManager.PlayCollectLineSound();
            for (int i = 0; i < clearCells.Count; i++)
            {
                // Only the final cell's ResetCell callback asks GameManager to recheck free slots.
                // All shrink tweens run for 0.2 s, so that callback comes after the board is fully
                // cleared.
                bool _isLastCell = false;
                if (i == clearCells.Count - 1)
                {
                    _isLastCell = true;
                }
                // These are declared inside the loop, so each OnComplete closure captures its own
                // cell rather than the last one.
                int cellColumn = (int)clearCells[i].x;
                int cellRow = (int)clearCells[i].y;
                // Data and IsEmpty are cleared at once, so later checks already see the cell as
                // free. The sprite stays visible until its shrink ends and ResetCell hides it.
                gridArray[cellColumn][cellRow] = 0;
                grid_Lowest_LayerArray[cellColumn][cellRow].IsEmpty = true;
                score += 2;
                // The cleared cells take the placed block's sprite, and that sprite's name selects
                // the pooled effect "Block_Effect_" plus the name.
                grid_Mid_LayerArray[cellColumn][cellRow].sprite = GameManager.instance.spawnManager.spriteArray[_spriteId];
                StartCoroutine(ShowEffectAfter(grid_Mid_LayerArray[cellColumn][cellRow].sprite.name, grid_Mid_LayerArray[cellColumn][cellRow].transform.position, 0f));
                grid_Mid_LayerArray[cellColumn][cellRow].transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).OnComplete(delegate
                {
                    ResetCell(cellColumn, cellRow, _isLastCell);
                });
            }
            // Dividing by 8 turns cell counts into line counts. For example, one full row plus one
            // full column gives 8 / 8 + 8 / 8 = 2 lines. clearCells then holds 15 cells, because
            // the shared cell appears once, so the score is 15 * 2 + 25 = 55.
            int lineCount = (rowCellCount / 8) + (columnCellCount / 8);
            score += CalculateBonusScore(lineCount);
            GameManager.instance.AddScore(score, _blockPos);
            // In tutorial mode, any clear marks the current step as passed and starts the next
            // step after 1.5 s. Step 2 also logs a Firebase tutorial_complete event.
            if (GameManager.instance.isTutorial)
            {
                if (GameManager.instance.currentTutnum == 1)
                {
                    PlayerPrefs.SetInt(ConstantKey.TUTORIAL_01_PASSED, 1);
                }
                else if (GameManager.instance.currentTutnum == 2)
                {
                    PlayerPrefs.SetInt(ConstantKey.TUTORIAL_02_PASSED, 1);
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("tutorial_complete");
                }
                else if (GameManager.instance.currentTutnum == 3)
                {
                    PlayerPrefs.SetInt(ConstantKey.TUTORIAL_03_PASSED, 1);
                }
                PlayerPrefs.Save();
                StartCoroutine(GameManager.instance.NextTutorial(1.5f));
            }
            clearCells.Clear();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the number of lines cleared at once to a bonus. Counts 1 to 9 give 10 + 15 * (n - 1),
    /// that is 10, 25, 40 and so on up to 130, and more than 9 gives 150. Any positive count also
    /// vibrates and shows a pooled praise text.
    /// </summary>
    private int CalculateBonusScore(int _resultRowCol)
    {
        if (_resultRowCol >= 1)
        {
            VibrationManager.Vibrate(GameManager.instance.viberateTime);
        }
        int bonus = 0;
        GameObject praiseText = null;
        switch (_resultRowCol)
        {
            case 1:
                bonus += 10;
                praiseText = GameManager.instance.objectPool.GetTextUIObject("great", GameManager.instance.uiManager.textUiPool);
                break;
            case 2:
                bonus += 25;
                praiseText = GameManager.instance.objectPool.GetTextUIObject("perfect", GameManager.instance.uiManager.textUiPool);
                break;
            case 3:
                bonus += 40;
                praiseText = GameManager.instance.objectPool.GetTextUIObject("amazing", GameManager.instance.uiManager.textUiPool);
                break;
            case 4:
                bonus += 55;
                praiseText = GameManager.instance.objectPool.GetTextUIObject("awesome", GameManager.instance.uiManager.textUiPool);
                break;
            case 5:
                bonus += 70;
                praiseText = GameManager.instance.objectPool.GetTextUIObject("wonderful", GameManager.instance.uiManager.textUiPool);
                break;
            case 6:
                bonus += 85;
                break;
            case 7:
                bonus += 100;
                break;
            case 8:
                bonus += 115;
                break;
            case 9:
                bonus += 130;
                break;
        }
        // Six or more lines share one praise text, and this includes counts above 9, which no
        // switch case covers.
        if (_resultRowCol >= 6)
        {
            praiseText = GameManager.instance.objectPool.GetTextUIObject("fantastic", GameManager.instance.uiManager.textUiPool);
        }
        // AutoHide removes the text after textEffectTime. ShowTextEffect waits the same time
        // before clearing isClearEffect.
        if (_resultRowCol > 0)
        {
            praiseText.GetComponent<AutoHide>().AutoHideAfter(GameManager.instance.textEffectTime);
            praiseText.transform.localScale = Vector3.one;
            praiseText.transform.position = GameManager.instance.uiManager.textUiPool.position;
            praiseText.SetActive(value: true);
            praiseText.GetComponent<TextFx.TextFxUGUI>().AnimationManager.PlayAnimation(0f, 0);
            StartCoroutine(ShowTextEffect(praiseText.transform, GameManager.instance.textEffectTime));
        }
        if (_resultRowCol > 9)
        {
            bonus += 150;
        }
        return bonus;
    }

    /// <summary>
    /// Waits _time seconds, then sets isClearEffect back to false.
    /// </summary>
    private IEnumerator ShowTextEffect(Transform _text, float _time)
    {
        yield return new WaitForSeconds(_time);
        isClearEffect = false;
    }

    /// <summary>
    /// Takes the pooled effect named "Block_Effect_" plus the sprite name, places it at the cell
    /// with z 1 and lets AutoHide hide it after 2 s. CheckAllGrid calls this with a delay of 0.
    /// </summary>
    private IEnumerator ShowEffectAfter(string _name, Vector3 _pos, float _t)
    {
        yield return new WaitForSeconds(_t);
        GameObject _effectClone = GameManager.instance.objectPool.GetObject("Block_Effect_" + _name);
        _effectClone.transform.position = new Vector3(_pos.x, _pos.y, 1f);
        _effectClone.SetActive(value: true);
        _effectClone.GetComponent<AutoHide>().AutoHideAfter(2f);
    }

    /// <summary>
    /// Merges full-column and full-row cells into one list of Vector2 with no repeated coordinates,
    /// so a cell where a full row crosses a full column is cleared and scored once. When only one
    /// list is non-empty, that list is used as it is. When neither is, the result is empty.
    /// </summary>
    public List<Vector2> CheckGrid(int[][] _grid)
    {
        List<int[]> columnCells = CheckGridColumn(_grid);
        List<int[]> rowCells = CheckGridRow(_grid);
        List<int[]> cells = new List<int[]>();
        if (columnCells.Count > 0 && rowCells.Count > 0)
        {
            for (int i = 0; i < columnCells.Count; i++)
            {
                int[] cell = columnCells[i];
                // Exists compares contents because int[] equality is by reference. For example,
                // [2,3] from full column 2 is skipped when row 3 is also full.
                if (!rowCells.Exists(p => p[0] == cell[0] && p[1] == cell[1]))
                {
                    rowCells.Add(cell);
                }
            }
            // After the merge rowCells is non-empty, so neither of the two checks below replaces
            // this result.
            cells = rowCells;
        }
        if (columnCells.Count > 0 && rowCells.Count <= 0)
        {
            cells = columnCells;
        }
        if (columnCells.Count <= 0 && rowCells.Count > 0)
        {
            cells = rowCells;
        }
        List<Vector2> positions = new List<Vector2>();
        for (int j = 0; j < cells.Count; j++)
        {
            positions.Add(new Vector2(cells[j][0], cells[j][1]));
        }
        return positions;
    }

    /// <summary>
    /// Hides the mid sprite, restores the scale left at zero by the shrink tween and sets the
    /// lowest cell's sprite id to 0. gridArray is not changed here. When _isLastCell is true,
    /// GameManager rechecks the available slots.
    /// </summary>
    public void ResetCell(int _col, int _ro, bool _isLastCell = false)
    {
        grid_Mid_LayerArray[_col][_ro].gameObject.SetActive(value: false);
        grid_Mid_LayerArray[_col][_ro].transform.localScale = Vector3.one;
        grid_Lowest_LayerArray[_col][_ro].SetSpriteId(0, grid_Mid_LayerArray[_col][_ro]);
        if (_isLastCell)
        {
            GameManager.instance.CheckAvailbleSlot(false);
        }
    }

    /// <summary>
    /// Zeros every cell through SetGridValueAt, hides it through ResetCell and makes the mid
    /// renderer opaque white again, which undoes the mid-layer fade of FadeColorEndGame.
    /// </summary>
    public void ResetAllGrid()
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                SetGridValueAt(i, j, 0);
                ResetCell(i, j);
                grid_Mid_LayerArray[i][j].color = Color.white;
            }
        }
    }

    /// <summary>
    /// Fades both layers to transparent in a wave from (0,0), where cell (i,j) starts at 0.05 * (i
    /// + j) s. After 1 s it shows the game over screen if asked.
    /// </summary>
    public IEnumerator FadeColorEndGame(bool _isShowGameOver = true)
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                grid_Mid_LayerArray[i][j].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.05f * (i + j));
                grid_Lowest_LayerArray[i][j].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.05f * (i + j));
            }
        }
        yield return new WaitForSeconds(1f);
        if (_isShowGameOver)
        {
            GameManager.instance.ShowGameOver();
        }
    }

    /// <summary>
    /// Fades both layers back to opaque in the same wave Init uses, so (7,7) starts at 0.1 s and
    /// (0,0) starts at 0.8 s.
    /// </summary>
    public void FadeColorRestart()
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                grid_Mid_LayerArray[i][j].GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).SetDelay(0.05f * (8 - i + 8 - j));
                grid_Lowest_LayerArray[i][j].GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).SetDelay(0.05f * (8 - i + 8 - j));
            }
        }
    }

    /// <summary>
    /// Looks for an empty cell where the block fits in one of four quarter-turn orientations. The
    /// block's first offset is anchored on that cell. On success, _listAvailble holds the covered
    /// cells and needRotate is true when an orientation other than the first was used.
    /// </summary>
    public bool CheckAvailbleSlotForBlock(Block _block, List<Vector2> _listAvailble)
    {
        bool result = false;
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (GetGridValue(i, j) != 0 || result)
                {
                    continue;
                }
                // Offsets are copied so that rotating them leaves the block's own positions
                // unchanged.
                Vector2[] offsets = new Vector2[_block.localPosOfBlockElements.Length];
                for (int k = 0; k < _block.localPosOfBlockElements.Length; k++)
                {
                    offsets[k] = _block.localPosOfBlockElements[k];
                }
                for (int l = 0; l < 4; l++)
                {
                    if (result)
                    {
                        break;
                    }
                    bool isFree = true;
                    int freeCount = 0;
                    for (int m = 0; m < offsets.Length; m++)
                    {
                        if (result)
                        {
                            break;
                        }
                        // Offsets are taken relative to the first element. For example, offsets
                        // (0,0) and (1,0) anchored at (3,5) put the second element at (4,5).
                        int x = i + (int)offsets[m].x - (int)offsets[0].x;
                        int y = j + (int)offsets[m].y - (int)offsets[0].y;
                        // Off-board cells are skipped without counting, so freeCount can then
                        // never reach the element count and this orientation fails.
                        if (x >= column || y >= row || x < 0 || y < 0)
                        {
                            continue;
                        }
                        if (GetGridValue(x, y) == 0 && isFree)
                        {
                            freeCount++;
                            _listAvailble.Add(new Vector2(x, y));
                        }
                        if (GetGridValue(x, y) != 0)
                        {
                            isFree = false;
                            _listAvailble.Clear();
                            break;
                        }
                        if (freeCount == offsets.Length)
                        {
                            if (l == 0)
                            {
                                _block.needRotate = false;
                            }
                            else
                            {
                                _block.needRotate = true;
                            }
                            result = true;
                            break;
                        }
                    }
                    if (freeCount != offsets.Length)
                    {
                        _listAvailble.Clear();
                    }
                    for (int n = 0; n < offsets.Length; n++)
                    {
                        // Turns each offset a quarter turn, from (x,y) to (y,-x), so (1,0) becomes
                        // (0,-1).
                        offsets[n] = new Vector2(offsets[n].y, offsets[n].x * -1f);
                    }
                }
                if (result)
                {
                    break;
                }
            }
            if (result)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Requires the first element's Id to be on the board, marked IsRightPos and empty. Every other
    /// element, at its localPosOfBlockElements offset from the first, must land on a distinct,
    /// empty, on-board cell. On success those cells are written into the Ids of elements 1 onward.
    /// No Id is written when a check fails.
    /// </summary>
    public bool BlockPosIsRight(Block _block)
    {
        int freeCount = 0;
        Vector2 id = _block.GetBlockElements()[0].Id;
        List<Vector2> cells = new List<Vector2>();
        if (!VerifyPosOnGrid(id))
        {
            return false;
        }
        if (!_block.GetBlockElements()[0].IsRightPos)
        {
            return false;
        }
        if (GetGridValue((int)id.x, (int)id.y) == 0)
        {
            for (int i = 0; i < _block.localPosOfBlockElements.Length; i++)
            {
                Vector2 cell = new Vector2(id.x + _block.localPosOfBlockElements[i].x - _block.localPosOfBlockElements[0].x, id.y + _block.localPosOfBlockElements[i].y - _block.localPosOfBlockElements[0].y);
                // IndexOf drops repeated coordinates, so two elements mapping to one cell make the
                // count check below fail.
                if (cells.IndexOf(cell) < 0)
                {
                    cells.Add(cell);
                }
            }
            if (cells.Count == _block.GetBlockElements().Length)
            {
                foreach (Vector2 cell in cells)
                {
                    if (!VerifyPosOnGrid(cell))
                    {
                        return false;
                    }
                    if (GetGridValue((int)cell.x, (int)cell.y) == 0)
                    {
                        freeCount++;
                    }
                }
            }
            else
            {
                return false;
            }
        }
        // If the first cell was occupied, the block above was skipped and freeCount stayed 0, so
        // this branch rejects the placement.
        if (freeCount == _block.GetBlockElements().Length)
        {
            for (int j = 1; j < cells.Count; j++)
            {
                Vector2 cell = new Vector2(cells[j].x, cells[j].y);
                if (VerifyPosOnGrid(cell))
                {
                    _block.GetBlockElements()[j].Id = cell;
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Lower bounds are inclusive and upper bounds exclusive, so on 8 columns x = 7.9 passes and x
    /// = 8 fails.
    /// </summary>
    public bool VerifyPosOnGrid(Vector2 _vt)
    {
        if (_vt.x >= 0f && _vt.x < column && _vt.y >= 0f && _vt.y < row)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Casts truncate, so (2.7, 3.2) reads cell (2,3). The position must be on the board, or the
    /// index throws.
    /// </summary>
    public GameObject GetLowestGridObj(Vector2 _vt)
    {
        return grid_Lowest_LayerArray[(int)_vt.x][(int)_vt.y].gameObject;
    }

    /// <summary>
    /// Writes column-major values, each followed by a comma. For example, a 2 by 2 board
    /// [[1,0],[0,3]] saves "1,0,0,3,", the layout LoadData reads back.
    /// </summary>
    public void SaveGrid()
    {
        string text = string.Empty;
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                text = text + GetGridValue(i, j) + ",";
            }
        }
        PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, text);
        PlayerPrefs.Save();
    }
}
