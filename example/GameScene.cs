/*
 * Build creates the scene objects in order: an inactive prefab holder, the camera and its start
 * and end markers, GameManager, the board with its grid and two layers, the spawner with anchors
 * and sprites, and the pool with eleven block templates and one effect per colour. It then calls
 * BuildUI and BuildServices, and last hands the managers to GameManager. Every object here comes
 * from Make, which names it, parents it with its local values kept, places it at local x, y on z 0
 * and can leave it inactive. SetField and GetField reach private fields through reflection, for
 * the references that a scene would otherwise set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TextFx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game scene in code, in place of the engine's scene file, and sets every field that the scripts read.
/// These are scene values only: the game's logic stays in src/.
/// </summary>
public class GameScene
{
    /// <summary>The block templates: name, then the "x,y" offset of each tile in child order.</summary>
    public static readonly string[][] Shapes =
    {
        new[] { "Single", "0,0" },
        new[] { "Line_2", "0,0", "1,0" },
        new[] { "Line_3", "-1,0", "0,0", "1,0" },
        new[] { "Line_4", "-1,0", "0,0", "1,0", "2,0" },
        new[] { "Line_5", "-2,0", "-1,0", "0,0", "1,0", "2,0" },
        new[] { "Square_2x2", "0,0", "1,0", "0,1", "1,1" },
        new[] { "Square_3x3", "-1,-1", "0,-1", "1,-1", "-1,0", "0,0", "1,0", "-1,1", "0,1", "1,1" },
        new[] { "L_Small", "0,0", "1,0", "0,1" },
        new[] { "L_Large", "0,0", "1,0", "2,0", "0,1", "0,2" },
        new[] { "T", "-1,0", "0,0", "1,0", "0,1" },
        new[] { "S", "-1,0", "0,0", "0,1", "1,1" }
    };

    /// <summary>
    /// Each word names a praise object under TextUiPool whose text is the word capitalised with an
    /// exclamation mark, so "great" becomes "Great!".
    /// </summary>
    public static readonly string[] Praise = { "great", "perfect", "amazing", "awesome", "wonderful", "fantastic" };

    /// <summary>
    /// Handles filled by Build, BuildUI and BuildServices; GameHost reads them to drive and print
    /// the game.
    /// </summary>
    public GameManager game;
    public GridManager grid;
    public SpawnManager spawn;
    public SaveConfigData config;
    public ControllerManager controller;
    public UIManager ui;
    public SoundManager sound;
    public ObjectPool pool;
    public Camera camera;
    /// <summary>
    /// Kept as the Image so fillAmount can be read, while UIManager receives only the bar's
    /// transform.
    /// </summary>
    public Image loadingBar;

    public static GameScene Build()
    {
        GameScene s = new GameScene();
        // Cleared before a new GameManager is added, so the static holds nothing from an earlier
        // build.
        GameManager.instance = null;

        // Inactive, so prefabs stored under it, such as GridCell, stay hidden.
        GameObject prefabs = Make("Prefabs", null, 0, 0, false);
        // The board's cells span x 0 to 8.96 and y -1 to 7.96: the camera ends centred over it.
        GameObject cameraStart = Make("CameraStartPos", null, 4.48f, 23.48f);
        GameObject cameraEnd = Make("CameraEndPos", null, 4.48f, 3.48f);
        // Make leaves z at 0, so both markers are set again with z -10, off the plane the sprites
        // sit on.
        cameraStart.transform.position = new Vector3(4.48f, 23.48f, -10f);
        cameraEnd.transform.position = new Vector3(4.48f, 3.48f, -10f);
        GameObject cam = Make("Main Camera", null, 0, 0);
        cam.transform.position = cameraStart.transform.position;
        s.camera = cam.AddComponent<Camera>();
        // A half height of 12 world units, which GameHost's WorldToScreen also uses.
        s.camera.orthographicSize = 12f;

        GameObject managers = Make("GameManager", null, 0, 0);
        s.game = managers.AddComponent<GameManager>();

        // Board: the grid's children are its cells only, so the two other layers are its siblings.
        GameObject board = Make("Board", null, 0, 0);
        GameObject gridObj = Make("Grid", board.transform, 0, 0);
        s.grid = gridObj.AddComponent<GridManager>();
        GameObject cell = Make("GridCell", prefabs.transform, 0, 0, false);
        // The cell prefab starts fully transparent.
        cell.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        cell.GetComponent<SpriteRenderer>().sprite = new Sprite("Cell");
        cell.AddComponent<GridElement>();
        s.grid.gridPrefab = cell;
        // The layers are siblings of Grid rather than children, so Grid's children stay its cells.
        s.grid.gridMidTrans = Make("MidLayer", board.transform, 0, 0).transform;
        s.grid.grid_Highest_Manager = Make("GhostLayer", board.transform, 0, 0).AddComponent<GhostManager>();

        GameObject spawner = Make("Spawner", null, 0, 0);
        s.spawn = spawner.AddComponent<SpawnManager>();
        s.config = spawner.AddComponent<SaveConfigData>();
        s.spawn.loop = new SpawnManager.Loop { Loop_From_Turn = 10, Loop_To_Turn = 19, StartLoop_At_Turn = 20 };
        s.spawn.bottomAnchorObjects = new Transform[3];
        // The three anchors sit at x 1.0, 4.48 and 7.96, y -4.2; the middle one matches the
        // camera's x.
        for (int i = 0; i < 3; i++) s.spawn.bottomAnchorObjects[i] = Make("Anchor_" + i, board.transform, 1.0f + 3.48f * i, -4.2f).transform;
        // Index 0 is Blank and indices 1 to 5 are Block_1 to Block_5, so a colour's digit equals
        // its index.
        List<Sprite> sprites = new List<Sprite> { new Sprite("Blank") };
        for (int i = 1; i <= 5; i++) sprites.Add(new Sprite("Block_" + i));
        s.spawn.spriteArray = sprites.ToArray();

        GameObject poolObj = Make("ObjectPool", null, 0, 0);
        s.pool = poolObj.AddComponent<ObjectPool>();
        // Every template uses Block_1, and BlockArray keeps the order of Shapes.
        s.spawn.BlockArray = Shapes.Select(shape => MakeBlock(shape, poolObj.transform, sprites[1]).transform).ToArray();
        foreach (Sprite sprite in sprites.Skip(1))
        {
            // Names such as Block_Effect_Block_3, whose prefix GameHost counts to report clear
            // effects.
            GameObject effect = Make("Block_Effect_" + sprite.name, poolObj.transform, 0, 0, false);
            effect.AddComponent<AutoHide>();
        }

        // Both calls fill the ui, sound and controller fields that the wiring below reads, so they
        // run first.
        s.BuildUI(s.game);
        s.BuildServices(s.game);

        // Wired last, once every manager exists.
        s.game.gridManager = s.grid;
        s.game.objectPool = s.pool;
        s.game.spawnManager = s.spawn;
        s.game.uiManager = s.ui;
        s.game.mainCam = s.camera;
        s.game.cameraStartPos = cameraStart.transform;
        s.game.cameraEndPos = cameraEnd.transform;
        return s;
    }

    void BuildUI(GameManager gm)
    {
        GameObject canvas = Make("Canvas", null, 0, 0);
        ui = canvas.AddComponent<UIManager>();
        // TopAnchor and TopBar both sit at x 4.48, the board's centre, above the board at y 10.6.
        ui.topAnchor = Make("TopAnchor", canvas.transform, 4.48f, 10.6f).transform;
        ui.topBar = Make("TopBar", canvas.transform, 4.48f, 10.6f).transform;
        ui.score = MakeText("Score", ui.topBar, "0", true);
        ui.hightScore = MakeText("HighScore", ui.topBar, "0", true);
        // The score text doubles as GameManager's score object; GameHost reads the siblings under
        // its parent.
        gm.score_TextObj = ui.score.gameObject;
        // An inactive AutoHide text beside the scores, listed by GameHost whenever it is shown.
        MakeText("Text", ui.topBar, "", false).gameObject.AddComponent<AutoHide>();
        ui.testLabel = new[] { MakeText("SpawnLabel", canvas.transform, "", true), MakeText("PlayLabel", canvas.transform, "", true) };

        ui.gate_Effects = new GameObject[3];
        ui.rotateBtns = new GameObject[3];
        ui.rotateHints = new Transform[3];
        // One gate effect, rotate button and rotate hint per dock slot; gates and hints start
        // inactive, buttons active.
        for (int i = 0; i < 3; i++)
        {
            ui.gate_Effects[i] = Make("Gate_" + i, canvas.transform, 0, 0, false);
            ui.rotateBtns[i] = Make("RotateButton_" + i, canvas.transform, 0, 0);
            GameObject hint = Make("RotateHint_" + i, canvas.transform, 0, 0, false);
            hint.AddComponent<AutoHide>();
            Make("Arrow", hint.transform, 0, 0).AddComponent<Image>();
            MakeText("Label", hint.transform, "Tap to rotate", true);
            ui.rotateHints[i] = hint.transform;
        }

        // Index 0 is the on sprite and index 1 the off sprite; both icons start on, and GameHost
        // tells state by these names.
        ui.soundSprites = new[] { new Sprite("volume_on"), new Sprite("volume_off") };
        ui.musicSprites = new[] { new Sprite("music_on"), new Sprite("music_off") };
        ui.soundButton = Make("SoundButton", canvas.transform, 0, 0);
        Make("Icon", ui.soundButton.transform, 0, 0).AddComponent<Image>().sprite = ui.soundSprites[0];
        ui.musicButton = Make("MusicButton", canvas.transform, 0, 0);
        Make("Icon", ui.musicButton.transform, 0, 0).AddComponent<Image>().sprite = ui.musicSprites[0];

        ui.textUiPool = Make("TextUiPool", canvas.transform, 4.48f, 4f).transform;
        foreach (string word in Praise)
        {
            GameObject text = Make(word, ui.textUiPool, 0, 0, false);
            text.AddComponent<AutoHide>();
            text.AddComponent<TextFxUGUI>().text = char.ToUpper(word[0]) + word.Substring(1) + "!";
        }

        // Inactive until shown; GameHost prints its Animator state and its first child's label.
        GameObject hand = Make("HandTut", canvas.transform, 0, 0, false);
        hand.AddComponent<Animator>();
        Make("Label", hand.transform, 0, 0).AddComponent<TextFxUGUI>().text = "Tap the block to rotate it";
        ui.handTut = hand.transform;
        ui.skipButton = Make("SkipButton", canvas.transform, 0, 0, false);
        ui.quitPopup = Make("QuitPopup", canvas.transform, 0, 0, false);
        Make("Panel", ui.quitPopup.transform, 0, 0);
        ui.pausePanel = Make("PausePanel", canvas.transform, 0, 0, false);
        Make("Panel", ui.pausePanel.transform, 0, 0);

        // The panel starts hidden; its Main_Panel holds the rate button, both scores and an
        // inactive effect.
        ui.gameOverPanel = Make("GameOverPanel", canvas.transform, 0, 0, false).transform;
        GameObject main = Make("Main_Panel", ui.gameOverPanel, 0, 0);
        Make("RateButton", main.transform, 0, 0);
        ui.gameOver_Score = MakeText("GameOverScore", main.transform, "0", true);
        ui.gameOver_HighScore = MakeText("GameOverHighScore", main.transform, "0", true);
        ui.gameOver_effect = Make("GameOverEffect", main.transform, 0, 0, false);

        GameObject barBack = Make("LoadingBarBack", canvas.transform, 0, 0);
        barBack.AddComponent<Image>();
        GameObject bar = Make("LoadingBar", barBack.transform, 0, 0);
        loadingBar = bar.AddComponent<Image>();
        // The bar starts empty, so the first print reads 0%.
        loadingBar.fillAmount = 0;
        ui.loadingBar = bar.transform;
        ui.loadingParticle = Make("LoadingParticle", canvas.transform, 0, 0).transform;
        gm.loadingText = MakeText("LoadingText", canvas.transform, "Loading...", true).transform;
    }

    void BuildServices(GameManager gm)
    {
        GameObject soundObj = Make("Sound", null, 0, 0);
        // This AudioSource on the Sound object is the one GameHost reads for music; effects use
        // the SoundFx child.
        soundObj.AddComponent<AudioSource>();
        sound = soundObj.AddComponent<SoundManager>();
        sound.soundFxSource = Make("SoundFx", soundObj.transform, 0, 0).AddComponent<AudioSource>();
        sound.bg_Sounds = new[] { new AudioClip("Music_1"), new AudioClip("Music_2") };
        sound.buttonClick_Sfx = new AudioClip("Click");
        sound.die_Sfx = new AudioClip("Die");
        sound.collectLine_Sfx = new AudioClip("CollectLine");
        sound.selectBlock_Sfx = new AudioClip("Select");
        sound.dropBlock_Sfx = new AudioClip("Drop");
        sound.rotateBlock_Sfx = new AudioClip("Rotate");
        sound.blockWrong = new AudioClip("Wrong");
        gm.soundManager = sound;

        gm.admobManager = Make("AdmobManager", null, 0, 0).AddComponent<AdmobManager>();
        // The private id fields are filled through SetField, as a loaded scene would fill them.
        SetField(gm.admobManager, "android_bannerId", "admob-banner-unit");
        SetField(gm.admobManager, "android_InterstitialId", "admob-interstitial-unit");
        gm.fbAdsManager = Make("FBAdsManager", null, 0, 0).AddComponent<FBAdsManager>();
        SetField(gm.fbAdsManager, "android_InterstitialId", "fb-interstitial-placement");
        gm.gameServiceManager = Make("PlayGameServiceManager", null, 0, 0).AddComponent<PlayGameServiceManager>();
        gm.scoreManager = Make("ScoreManager", null, 0, 0).AddComponent<ScoreManager>();
        // Kept on the scene so GameHost can call its touch methods directly.
        controller = Make("ControllerManager", null, 0, 0).AddComponent<ControllerManager>();
        gm.controllerManager = controller;
    }

    static GameObject MakeBlock(string[] shape, Transform pool, Sprite sprite)
    {
        // The template is inactive under the pool while its tiles stay active; shape[0] is the
        // name and the rest are offsets.
        GameObject go = Make(shape[0], pool, 0, 0, false);
        Block block = go.AddComponent<Block>();
        block.localPosOfBlockElements = new Vector2[shape.Length - 1];
        for (int i = 1; i < shape.Length; i++)
        {
            // Each entry is "x,y", for example "-1,0" places a tile named -1,0 at local (-1.285,
            // 0).
            string[] xy = shape[i].Split(',');
            Vector2 offset = new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
            block.localPosOfBlockElements[i - 1] = offset;
            GameObject tile = Make(shape[i], go.transform, 1.285f * offset.x, 1.285f * offset.y);
            tile.AddComponent<SpriteRenderer>().sprite = sprite;
            tile.AddComponent<BlockElement>();
        }
        return go;
    }

    public static GameObject Make(string name, Transform parent, float x, float y, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With false the local values are kept; a null parent puts the object at the root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        // Activity is set last, after parenting and placement.
        go.SetActive(active);
        return go;
    }

    static Text MakeText(string name, Transform parent, string text, bool active)
    {
        // The text object is placed at local (0,0) under its parent.
        Text t = Make(name, parent, 0, 0, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>Sets a private [SerializeField] field, as the engine does when it loads a scene.</summary>
    public static void SetField(object target, string field, object value)
    {
        // An unknown name makes GetField return null, so the call throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static object GetField(object target, string field)
    {
        // Returns the value as object; callers cast it to the field's type, as Print does with
        // InputField.
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}
