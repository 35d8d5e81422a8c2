/*
 * Builds tutorial board data and block shapes interactively. GenGridMap creates an 8x8 grid of
 * buttons whose labels carry their own coordinates, and OnClickGridButton toggles the matching
 * cell in gridArray. OnClickSaveTut packs the grid and two typed id lists into one string, stores
 * it in PlayerPrefs and appends a stored value to a text asset. GenBlock clones a sample block,
 * keeps its active children and derives the block's tile offsets from their names.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEditor : MonoBehaviour
{

    public GameObject sampleBlock;
    public GameObject gridButton;
    public InputField tutorialGridKey;
    public InputField bottomBlockString;
    public InputField listUsedBlockId;

    int[][] gridArray;

    int countBlock;
    // Use this for initialization
    void Start()
    {
        // Only the outer array is created here; GenGridMap creates each row and must run after
        // this.
        gridArray = new int[8][];

        GenGridMap();
    }

    public void OnClickButtonBlock(GameObject _go)
    {
        if (_go.activeSelf)
        {
            _go.SetActive(false);
        }
        else
        {
            _go.SetActive(true);
        }
    }

    public void GenBlock()
    {
        GameObject go = Instantiate(sampleBlock);

        int countInactive = 1;

        // DestroyImmediate shifts later children down one index, so a pass can skip the child just
        // after a removed one. Passes repeat until one removes nothing.
        while (countInactive > 0)
        {
            countInactive = 0;

            for (int i = 0; i < go.transform.childCount; i++)
            {
                if (!go.transform.GetChild(i).gameObject.activeSelf)
                {
                    countInactive++;
                    DestroyImmediate(go.transform.GetChild(i).gameObject);
                }

            }
        }

        Debug.Log("ChildCount: " + go.transform.childCount);

        go.transform.position = sampleBlock.transform.position + Vector3.right * 7 + Vector3.up * 3;
        go.transform.localScale = Vector3.one;

        Block blockScript = go.GetComponent<Block>();
        blockScript.localPosOfBlockElements = new Vector2[go.transform.childCount];

        for (int i = 0; i < go.transform.childCount; i++)
        {
            // Each child's name must be "x,y"; e.g. "1,-1" gives the offset (1,-1). Any other name
            // makes float.Parse throw.
            string localPos = go.transform.GetChild(i).name;
            string[] pos = localPos.Split(',');
            Vector2 temp = new Vector2(float.Parse(pos[0]), float.Parse(pos[1]));

            blockScript.localPosOfBlockElements[i] = temp;
        }
        countBlock++;
    }

    public void GenGridMap()
    {
        float gap = 80;

        for (int i = 0; i < 8; i++)
        {
            gridArray[i] = new int[8];
        }

        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                gridArray[i][j] = 0;

                GameObject cloneLowestGrid;

                cloneLowestGrid = Instantiate(gridButton);
                cloneLowestGrid.transform.SetParent(transform.GetChild(0));

                // Buttons sit 81 pixels apart (i + i*80), starting at half the screen width and a
                // fifth of its height; e.g. i=2 is placed 162 pixels right of the center.
                cloneLowestGrid.transform.position = new Vector3(i + i * gap + Screen.width * 0.5f, j + j * gap + Screen.height * 0.2f, 4);
                cloneLowestGrid.transform.localScale = Vector3.one;

                // The "i-j" label is the only link back to the cell, and OnClickGridButton parses
                // it.
                cloneLowestGrid.GetComponentInChildren<Text>().text = i + "-" + j;
                // A per-iteration copy, so each listener captures its own button.
                GameObject go = cloneLowestGrid;

                cloneLowestGrid.GetComponent<Button>().onClick.AddListener(() => OnClickGridButton(go));
                cloneLowestGrid.SetActive(true);
            }
        }
    }

    public void OnClickGridButton(GameObject _go)
    {
        // A label without "-" or with non-digits makes int.Parse throw.
        string[] pos = _go.GetComponentInChildren<Text>().text.Split('-');

        int x = int.Parse(pos[0]);
        int y = int.Parse(pos[1]);

        if (gridArray[x][y] == 0)
        {
            gridArray[x][y] = 1;
            _go.GetComponent<Image>().color = Color.red;
        }
        else
        {
            gridArray[x][y] = 0;
            _go.GetComponent<Image>().color = Color.white;
        }

    }

    public void OnClickSaveTut()
    {
        string gridValue = string.Empty;

        string result = string.Empty;

        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                // Writes 64 values row by row, each followed by a comma, including the last.
                result += gridArray[i][j].ToString() + ",";
            }
        }

        gridValue += result;

        string bottomBlock = string.Empty;
        // Input "3-5" becomes "3,5,", and empty input still yields a single ",".
        var bottomBlockArray = bottomBlockString.text.Split('-');

        for (int i = 0; i < bottomBlockArray.Length; i++)
        {
            bottomBlock += bottomBlockArray[i].ToString() + ",";
        }

        gridValue = gridValue + "|" + bottomBlock;

        string listUsedBlock = string.Empty;
        var listUsedBlockArray = listUsedBlockId.text.Split('-');

        for (int i = 0; i < listUsedBlockArray.Length; i++)
        {
            listUsedBlock += listUsedBlockArray[i].ToString() + ",";
        }

        gridValue = gridValue + "|" + listUsedBlock;

        // Saves under whatever key was typed. The string has the form grid|bottom|used, with each
        // part comma-terminated.
        PlayerPrefs.SetString(tutorialGridKey.text, gridValue);
        PlayerPrefs.Save();

        var nameToWrite = "Assets/Resources/Tutorial_02.txt"; //This is the text file you are going to write.

        var sr = new System.IO.StreamWriter(nameToWrite, true);

        // Appends the value stored under TUTORIAL_02_DATA, which is the string just saved only if
        // that key was typed. The path is resolved from the current working directory.
        sr.WriteLine(PlayerPrefs.GetString(ConstantKey.TUTORIAL_02_DATA, string.Empty));
        sr.Close();
    }

}
