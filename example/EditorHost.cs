/*
 * Builds the GameEditor object tree by hand: a root with a Board child, a button prefab, three
 * input fields and a 3x3 sample block. It then lets the player loop load the tree and start its
 * scripts. The "button" and "type" commands press a button found by its visible label or fill one
 * of the three fields, and every other command goes to the base Host. Each change runs 0.1 s of
 * loop time so the scripts can react, then prints the board, the fields, the sample and the
 * generated blocks.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the tutorial editor scene (GameEditor), built in code in place of the engine's scene, and takes typed
/// commands: button, type, click, wait, show, quit.
/// </summary>
public class EditorHost : Host
{
    /// <summary>
    /// The GameEditor on the scene root; the constructor fills its prefab and field references
    /// before the scene loads.
    /// </summary>
    public readonly GameEditor editor;

    public EditorHost()
    {
        // Reset empties the loop's object list, and clearing GameManager.instance leaves no
        // earlier scene reachable through that static.
        PlayerLoop.Reset();
        GameManager.instance = null;
        GameObject root = GameScene.Make("GameEditor", null, 0, 0);
        editor = root.AddComponent<GameEditor>();
        // Board is the first child created under the root, so it is child 0, which Print reads
        // through GetChild(0).
        GameScene.Make("Board", root.transform, 0, 0);

        // The board button prefab: a Button with an Image and a child Text.
        editor.gridButton = GameScene.Make("GridButton", null, 0, 0);
        editor.gridButton.AddComponent<Image>();
        editor.gridButton.AddComponent<Button>();
        // The label sits on a child, where GetComponentInChildren<Text> in the button command
        // finds it.
        GameScene.Make("Text", editor.gridButton.transform, 0, 0).AddComponent<Text>();

        // These names must match the Fields array, because type and Print read the fields back by
        // name through reflection.
        editor.tutorialGridKey = GameScene.Make("TutorialGridKey", root.transform, 0, 0).AddComponent<InputField>();
        editor.bottomBlockString = GameScene.Make("BottomBlockString", root.transform, 0, 0).AddComponent<InputField>();
        editor.listUsedBlockId = GameScene.Make("ListUsedBlockId", root.transform, 0, 0).AddComponent<InputField>();

        // A 3x3 sample of tiles named "x,y"; the inactive ones are left out of the blocks that GenBlock makes.
        editor.sampleBlock = GameScene.Make("SampleBlock", null, -6, 0);
        Block sample = editor.sampleBlock.AddComponent<Block>();
        sample.localPosOfBlockElements = new Vector2[9];
        for (int i = 0; i < 9; i++)
        {
            // The index walks the grid row by row, for example i = 5 gives x = 2, y = 1.
            int x = i % 3, y = i / 3;
            sample.localPosOfBlockElements[i] = new Vector2(x, y);
            // The last argument is true for the whole middle row and for (1,0), so four tiles
            // start active: (0,1), (1,1), (2,1) and (1,0); the 1.285 spacing matches MakeBlock in
            // GameScene.
            GameObject tile = GameScene.Make(x + "," + y, editor.sampleBlock.transform, 1.285f * x, 1.285f * y, y == 1 || (x == 1 && y == 0));
            tile.AddComponent<SpriteRenderer>().sprite = new Sprite("Block_1");
            tile.AddComponent<BlockElement>();
        }

        // Loading and then running 0.1 s lets the first frames build the board before Print reads
        // its 64 children.
        PlayerLoop.LoadScene();
        Run(0.1f);
        Print();
    }

    static readonly string[] Fields = { "tutorialGridKey", "bottomBlockString", "listUsedBlockId" };

    protected override bool Command(string[] words)
    {
        switch (words[0])
        {
            case "button":
                // The rest of the line is rejoined, so a label containing spaces can still be
                // matched exactly.
                string label = string.Join(" ", words.Skip(1));
                // Only active objects count, and the first match in PlayerLoop.Objects order wins
                // when two buttons share a label.
                Button button = PlayerLoop.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Button>())
                    .FirstOrDefault(b => b != null && b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == label);
                if (button == null) throw new ArgumentException("no button reads " + label);
                // Invoke prints an exception raised by the click rather than letting it end the
                // command.
                Invoke(() => button.onClick.Invoke());
                break;
            case "type":
                // A missing field name throws IndexOutOfRangeException, which Execute reports as a
                // bad command.
                if (!Fields.Contains(words[1])) throw new ArgumentException("fields are " + string.Join(", ", Fields));
                ((InputField)GameScene.GetField(editor, words[1])).text = string.Join(" ", words.Skip(2));
                break;
            default:
                return base.Command(words);
        }
        // Both handled cases fall through to this run and print; the default case has already
        // returned.
        Run(0.1f);
        Print();
        return true;
    }

    /// <summary>The 8x8 board of buttons, top row first ('#' red: set), the fields, the sample and each generated block.</summary>
    public override void Print()
    {
        StringBuilder sb = new StringBuilder("=== GameEditor ===\n");
        Transform board = editor.transform.GetChild(0);
        // Rows are printed from 7 down to 0, so the top of the board appears first.
        for (int j = 7; j >= 0; j--)
        {
            sb.Append("  " + j + " ");
            for (int i = 0; i < 8; i++)
            {
                // Cells are stored column by column, eight per column, so column 2, row 5 is child
                // 21.
                Transform cell = board.GetChild(i * 8 + j);
                sb.Append(cell.GetComponent<Image>().color == Color.red ? "# " : ". ");
            }
            sb.AppendLine();
        }
        sb.AppendLine("    0 1 2 3 4 5 6 7   (button \"i-j\" is column i, row j)");
        foreach (string field in Fields) sb.AppendLine(field + ": \"" + ((InputField)GameScene.GetField(editor, field)).text + "\"");
        // Lists the names of the sample tiles that are active, which are the tiles GenBlock keeps.
        sb.AppendLine("Sample tiles on: " + string.Join(" ", editor.sampleBlock.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        foreach (GameObject go in PlayerLoop.Objects)
        {
            Block block = go.GetComponent<Block>();
            // Every other object carrying a Block is a generated block, so only the sample itself
            // is skipped.
            if (block == null || go == editor.sampleBlock) continue;
            sb.AppendLine("Block " + go.name + ": localPosOfBlockElements " + string.Join(" ", block.localPosOfBlockElements.Select(v => "(" + v.x + "," + v.y + ")")));
        }
        Console.Write(sb.ToString());
    }
}
