/*
 * Runs one block-puzzle session from loading, through play and game over, to the restart, and the
 * other managers reach it through the static instance. Awake picks any unfinished tutorial and
 * starts the Facebook SDK. Start plays a timed loading sequence, and its camera tween calls
 * InitGame, which sets the instance, loads Remote Config defaults and starts ads. While gameState
 * is Playing, FixedUpdate and single-block spawns re-check whether any bottom block still fits:
 * blocks that don't fit are dimmed, a fitting spot may be previewed as help, and GameOver starts
 * when nothing fits. PlayerPrefs carries tutorial flags and layouts, fetched config, the saved
 * grid and counters between these steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using Facebook;
using Facebook.Unity;
using Firebase.Analytics;
using System.Text;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// OnApplicationFocus shows an interstitial only in Normal, so AdOpening suppresses it.
    /// </summary>
    public enum ScreenStates
    {
        AdOpening,
        Normal
    }

    /// <summary>
    /// Assigned in InitGame rather than Awake, so it stays null until the loading camera tween
    /// ends, about 3.2 seconds after Start (2.2 s wait plus a 1 s tween); code that reads
    /// GameManager.instance before then gets null.
    /// </summary>
    public static GameManager instance;
    public ScreenStates screenState = ScreenStates.Normal;
    [Header("MANAGERS")]
    public GridManager gridManager;
    public ObjectPool objectPool;
    public SpawnManager spawnManager;
    public ControllerManager controllerManager;
    public UIManager uiManager;
    public SoundManager soundManager;
    public AdmobManager admobManager;
    public FBAdsManager fbAdsManager;
    public ScoreManager scoreManager;
    public PlayGameServiceManager gameServiceManager;
    [HideInInspector]
    public bool isTutorial = false;
    public GameObject score_TextObj;
    /// <summary>
    /// 1 or 2 for a bundled tutorial, 3 for a layout stored in PlayerPrefs; LoadTutorial leaves it
    /// unchanged when every tutorial is passed, and Skip uses it to decide which passed flags to
    /// set.
    /// </summary>
    public int currentTutnum = 0;

    /// <summary>
    /// Seconds spent in Playing, summed in Update, reported by GameOver and zeroed by GameOver and
    /// NextTutorial.
    /// </summary>
    private float _gameTime;

    [Space(20)]
    public Camera mainCam;
    public Transform cameraStartPos;
    public Transform cameraEndPos;

    [Space(20)]
    [Header("LOADING")]
    public Transform loadingText;

    /// <summary>
    /// _isHelpShown limits CheckAvailbleSlot to one help preview until HideGhost clears it.
    /// _rotateHintBlockId (-1 for none) names the previewed block when it needs rotating, and
    /// Update counts _helpTimeCount up to _rot_cap_time before showing the rotate hint for it.
    /// </summary>
    private bool _isHelpShown = false;
    private bool _isTutRotateShown = false;
    private float _helpTimeCount;
    private int _rotateHintBlockId;

    public enum GameState
    {
        Start,
        Playing,
        Pause,
        EndGame
    }
    public GameState gameState;
    private bool isRightPos_pickedBlock;
    public bool IsRightPos_PickedBlock { get { return isRightPos_pickedBlock; } }
    /// <summary>
    /// Seconds since the last drop or help check; FixedUpdate runs a help check each time it passes
    /// 3, and DropBlock sets it back to 0 so no hint appears right after a move.
    /// </summary>
    private float _thingkingTime = 0;
    public float textEffectTime = 3f;

    /// <summary>
    /// Scales a 9.6 base size by how much narrower the screen is than 9:16. At 1080x1920 the aspect
    /// is 0.5625, giving 9.6; at 1080x2340 the aspect is about 0.4615, giving 9.6 * 1.21875 = 11.7,
    /// which keeps the board's width on screen.
    /// </summary>
    private float _cameraSize = 9.6f * (0.5625f / ((float)Screen.width / Screen.height));
    [Space(20f)]
    [Header("VIBERATE")]
    public int viberateTime = 50;

    void Awake ()
    {
        Application.targetFrameRate = 60;

        // Marks the third tutorial as passed at every launch, so the LoadTutorial call below does
        // not pick the third tutorial.
        PlayerPrefs.SetInt(ConstantKey.TUTORIAL_03_PASSED, 1);
        PlayerPrefs.Save();

        // Writes a chosen tutorial's layout into the current-game PlayerPrefs keys before InitGame
        // and spawnManager.Init run.
        LoadTutorial();        

        spawnManager.ConfigRule();

        // If the SDK is already up, only the app activation event is sent; otherwise InitCallback
        // sends it once Init finishes.
        if (!FB.IsInitialized) {
            Debug.Log("FB SDK Initialized");
            FB.Init(InitCallback, null);
        } else {
            FB.ActivateApp();
        }
    }

	void Start ()
    {
        StartCoroutine(FakeLoading());
    }

    private float _rot_cap_time = 3f;

    /// <summary>
    /// Timeline: the loading effect runs for 2 s, and at 2.2 s the fade and both camera tweens
    /// start. At 3.2 s the tweens end and trigger InitGame and uiManager.Init. At 4.2 s the blocks
    /// spawn and the sound starts.
    /// </summary>
    IEnumerator FakeLoading()
    {
        uiManager.LoadingEffect(2f);
        yield return new WaitForSeconds(2.2f);
        uiManager.FadeLoading(1.5f);
        // The two 1-second tweens run side by side; the move's completion starts InitGame and the
        // zoom's starts uiManager.Init, and both finish on about the same frame.
        mainCam.transform.DOMove(cameraEndPos.position, 1.0f).OnComplete(delegate() {
            InitGame();
        });
        mainCam.DOOrthoSize(_cameraSize, 1.0f).OnComplete(delegate() {
            uiManager.Init();
        });
        // By then both 1-second tweens have completed, so InitGame has set up the grid before
        // spawnManager.Init runs.
        yield return new WaitForSeconds(2.0f);
        spawnManager.Init();
        soundManager.StartSound();
    }

    private void InitGame()
    {
        scoreManager.isHadHighScore = false;
        instance = this;

        // Single touch keeps a drag tied to one finger.
        Input.multiTouchEnabled = false;

        gridManager.Init();
        InitConfig();

        UpdateScore();

        uiManager.Update_HighScore(scoreManager.High_Score);
        // Set before AdsInit; from here FixedUpdate's checks, DropBlock and SpawnBottomBlocks take
        // effect.
        gameState = GameState.Playing;
        AdsInit();

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }
        

    void InitConfig()
    {
        Dictionary<string, object> defaultConfig = new Dictionary<string, object>();
        defaultConfig.Add("banner", AdsConfig.GetAdsConfig().banner);        
        defaultConfig.Add("fullscreen", AdsConfig.GetAdsConfig().fullscreen);
        defaultConfig.Add("video", AdsConfig.GetAdsConfig().video);
        defaultConfig.Add("interval_time", AdsConfig.GetAdsConfig().interval_time);
        defaultConfig.Add("block_rotation", 1);
        defaultConfig.Add(ConstantKey.APP_URL, "https://play.google.com/store/apps/details?id=" + Application.identifier);
        defaultConfig.Add(ConstantKey.SHARE_SUBJECT, "Let's play Block Puzzle Rotate amazing game");
        defaultConfig.Add(ConstantKey.SHARE_BODY, "Come to play Block Puzzle Rotate, I got |, Can you beat me? ");
        defaultConfig.Add(ConstantKey.SHOW_TUT_ROT_TIME, "3");

        FirebaseRemoteConfig.SetDefaults(defaultConfig);

        // TimeSpan.Zero asks for fresh values rather than cached ones; the continuation is posted
        // to the main-thread context captured here.
        Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());

        // FetchComplete for the fetch just started has not run yet, so this reads the value stored
        // by an earlier successful fetch, or "1" (rotation on) when none was stored.
        if (PlayerPrefs.GetString(ConstantKey.BLOCK_ROTATION, "1") == "1")
        {
            controllerManager.isRotateActive = true;
        } else
        {
            controllerManager.isRotateActive = false;
        }

        // With rotation off, every rotate button is hidden so the player can't request a rotation.
        if (!this.controllerManager.isRotateActive)
        {
            for (int k = 0; k < uiManager.rotateBtns.Length; k++)
            {
                uiManager.rotateBtns[k].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs on the main thread, through the scheduler that InitConfig hands to ContinueWith, since
    /// PlayerPrefs can only be used there.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        // These logs only report the task outcome; what gets applied depends on LastFetchStatus
        // below.
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        ConfigInfo info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activating first makes GetValue below return the fetched values instead of the
                // defaults.
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                               info.FetchTime));

                // Values are cached in PlayerPrefs, so they apply on later reads: rotation at the
                // next InitConfig, the rotate-hint delay at the next ResetGame.
                PlayerPrefs.SetString(ConstantKey.BLOCK_ROTATION, FirebaseRemoteConfig.GetValue("block_rotation").StringValue);
                PlayerPrefs.SetString(ConstantKey.CONFIG_RULE_03, FirebaseRemoteConfig.GetValue("RuleConfig").StringValue);
                PlayerPrefs.SetString(ConstantKey.CONFIG_RULE_02, FirebaseRemoteConfig.GetValue("Rule_02").StringValue);
                PlayerPrefs.SetString(ConstantKey.CONFIG_RULE_01, FirebaseRemoteConfig.GetValue("Rule_01").StringValue);
                PlayerPrefs.SetString(ConstantKey.ROAD_MAP, FirebaseRemoteConfig.GetValue("RoadMap").StringValue);
                PlayerPrefs.SetString(ConstantKey.APP_URL, FirebaseRemoteConfig.GetValue(ConstantKey.APP_URL).StringValue);
                PlayerPrefs.SetString(ConstantKey.SHARE_BODY, FirebaseRemoteConfig.GetValue(ConstantKey.SHARE_BODY).StringValue);
                PlayerPrefs.SetString(ConstantKey.SHARE_SUBJECT, FirebaseRemoteConfig.GetValue(ConstantKey.SHARE_SUBJECT).StringValue);
                PlayerPrefs.SetString(ConstantKey.COUNT_BL_ROT, FirebaseRemoteConfig.GetValue(ConstantKey.COUNT_BL_ROT).StringValue);

                PlayerPrefs.SetString(ConstantKey.SHOW_TUT_ROT_TIME, FirebaseRemoteConfig.GetValue(ConstantKey.SHOW_TUT_ROT_TIME).StringValue);
                PlayerPrefs.Save();

                Debug.Log("-------Fetched Config--------------");
                break;
            // On failure nothing is stored, so the values from the last success, or each reader's
            // own default, stay in use.
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    void AdsInit()
    {
        admobManager.Init();
        ShowBannerAds();
    }

    void FixedUpdate()
    {
        // Help checks run only in Playing, and never during a tutorial; passing true lets a check
        // also preview where a block fits.
        if (gameState == GameState.Playing)
        {
            _thingkingTime += Time.fixedDeltaTime;
            if (_thingkingTime > 3f)
            {
                _thingkingTime = 0;

                if (!isTutorial)
                {
                    CheckAvailbleSlot(true);
                }
            }
        }
    }

    void OnApplicationFocus(bool _hasFocus)
    {
        // Regaining focus shows an interstitial unless the game is still in Start or the player is
        // returning from the rate or share page.
        if (_hasFocus && screenState == ScreenStates.Normal && gameState != GameState.Start && !controllerManager.rateOnClicked && !controllerManager.shareOnClicked)
        {
            ShowFullScreenAds();
        }

        // Cleared only after the ad check above has read it, so a return from the rate or share
        // page skips exactly one interstitial.
        if (_hasFocus && controllerManager.rateOnClicked)
        {
            controllerManager.rateOnClicked = false;
        }

        if (_hasFocus && controllerManager.shareOnClicked)
        {
            controllerManager.shareOnClicked = false;
        }

        // onReturn block
        if ((controllerManager._isOnBeginTouched && !controllerManager._isOnEndTouched) 
            && controllerManager.GetPickedBlock() != null && controllerManager.GetPickedBlock().activeSelf)
        {
            // Covers a drag cut off by losing focus, where the touch began but its end never
            // arrived.
            controllerManager.ReturnBlock();
        }
    }

    public void LoadTutorial()
    {
        isTutorial = false;
        // Picks the first tutorial whose passed flag is 0; with all three passed, Data stays
        // empty.
        int _passTut01 = PlayerPrefs.GetInt(ConstantKey.TUTORIAL_01_PASSED, 0);
        int _passTut02 = PlayerPrefs.GetInt(ConstantKey.TUTORIAL_02_PASSED, 0);
        int _passTut03 = PlayerPrefs.GetInt(ConstantKey.TUTORIAL_03_PASSED, 0);
        string Data = string.Empty;
        if (_passTut01 == 0)
        {
            Data = Resources.Load<TextAsset>("Tutorial_01").text;
            currentTutnum = 1;
        }
        else if (_passTut02 == 0)
        {
            Data = Resources.Load<TextAsset>("Tutorial_02").text;
            currentTutnum = 2;
        }
        else if (_passTut03 == 0)
        {
            Data = PlayerPrefs.GetString(ConstantKey.TUTORIAL_03_DATA, string.Empty);
            currentTutnum = 3;
        }
        // The layout is "grid|bottom blocks|used bottom blocks". An empty string splits into one
        // part, so isTutorial stays false and the saved game is left alone. Parts after the third
        // are ignored.
        string[] tut = Data.Split('|');
        if (tut.Length > 2)
        {
            isTutorial = true;
            PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, tut[0]);
            PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, tut[1]);
            PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, tut[2]);
            PlayerPrefs.Save();
        }
    }

    public void ShowFullScreenAds()
    {

        // When no interstitial has loaded, nothing is shown and nothing is queued for later.
        if (admobManager.interstitial.IsLoaded())
        {
            admobManager.ShowInterstitial();
        }

    }

    public void ShowBannerAds()
    {
        admobManager.ShowBanner();
    }

    public void AddScore(int _bonusScore, Vector3 _pos)
    {
        // Reuses a pooled text object, so every setting below has to overwrite whatever its
        // previous use left.
        GameObject _text = objectPool.GetTextUIObject("Text", score_TextObj.transform.parent);
        
        _text.transform.SetParent(score_TextObj.transform.parent);
        _text.transform.localScale = Vector3.one * 0.7f;
        _text.transform.position = new Vector3(_pos.x, _pos.y, 1f);
        _text.GetComponent<Text>().text = "+" + _bonusScore.ToString();
        _text.GetComponent<AutoHide>().AutoHideAfter(3f);
        _text.SetActive(true);

        // Kills transform tweens left over from the object's previous use so they don't fight the
        // new ones.
        _text.transform.DOKill();
        // Phase one (0 to 0.5 s) fades from clear to white, scales 0.7 to 1.4 and rises 1.5 units.
        // Phase two starts at 0.8 s, moving back to _pos.y over 0.7 s and shrinking and fading out
        // over 0.5 s, well before AutoHide's 3 s.
        _text.GetComponent<Text>().color = new Color(1, 1, 1, 0);
        _text.GetComponent<Text>().DOColor(Color.white, 0.5f);
        _text.transform.DOScale(Vector3.one * 1.4f, 0.5f);   
        _text.transform.DOMoveY(_pos.y + 1.5f, 0.5f);

        float delayTime = 0.8f;
        _text.transform.DOMoveY(_pos.y, 0.7f).SetDelay(delayTime);
        _text.transform.DOScale(Vector3.one * 0.7f, 0.5f).SetDelay(delayTime);
        _text.GetComponent<Text>().DOColor(new Color(1, 1, 1, 0), 0.5f).SetDelay(delayTime);

        scoreManager.Score += _bonusScore;
        UpdateScore();
    }

    public void UpdateScore()
    {
        uiManager.Update_Score(scoreManager.Score);
    }

    public void BlockOnRightPos(List<Vector2> _posArray, int _spriteId, bool _isCheckGrid = false)
    {
        // Fixed at 8 by 8 while the loops run to gridManager.column, so the grid must be square
        // with at most 8 columns; the copy leaves the real grid untouched.
        int[][] mergedGrid;
        mergedGrid = new int[8][];
        for (int i = 0; i < gridManager.column; i++)
        {
            mergedGrid[i] = new int[8];
            for (int j = 0; j < gridManager.column; j++)
            {
                mergedGrid[i][j] = gridManager.GetGridValue(i, j);
            }
        }
        // Candidate cells are marked 1 only when they lie on the grid. CheckGrid then lists the
        // cells that would clear if the block landed there, and ShowGhostAt highlights them only
        // when _isCheckGrid is true.
        foreach (Vector2 _pos in _posArray)
        {
            if (gridManager.VerifyPosOnGrid(_pos))
                mergedGrid[(int)_pos.x][(int)_pos.y] = 1;
        }

        List<Vector2> canClearCellpos = gridManager.CheckGrid(mergedGrid);

        gridManager.grid_Highest_Manager.ShowGhostAt(_posArray, canClearCellpos, _spriteId, _isCheckGrid);               
    }

    public void HideGhost()
    {
        // Resetting _isHelpShown lets the next help check preview again, and -1 stops Update's
        // rotate hint.
        this._isTutRotateShown = false;
        this._rotateHintBlockId = -1;
        this._isHelpShown = false;
        this._helpTimeCount = 0;
        this.isRightPos_pickedBlock = false;

        gridManager.grid_Highest_Manager.HideGhost();
    }

    public void SpawnBottomBlocks(int _num = 0)
    {
        if (gameState == GameState.Playing)
        {
            // Either the whole bottom row is spawned at once, or one slot is refilled and followed
            // by an availability check.
            if (spawnManager.isSpawAllActive)
            {
                spawnManager.SpawnBottomBlocks();
                uiManager.testLabel[0].text = "Spawn: " + spawnManager.spawnCount;
            }
            else
            {
                // Slots run from 0 to 2; other values spawn nothing but still re-check.
                if (_num >= 0 && _num < 3)
                {
                    spawnManager.Spawn_1_BottomBlock(_num);
                }

                CheckAvailbleSlot();
            }
        }
    }

    public void CheckAvailbleSlot(bool _isShowHelp = false)
    {
        int _cantPlaceBlockCount = 0;
        int _totalBlockCount = 0;

        // Orders slot ids by element count, largest first, with a swap sort. With counts 2, 5, 3
        // in slots 0, 1, 2 the order becomes 1, 2, 0, so help previews the biggest block that
        // fits.
        List<int> _listBlockId = new List<int>() { 0, 1, 2 };
        int tempId = 0;
        for (int i = 0; i < _listBlockId.Count - 1; i++)
        {
            for (int j = i + 1; j < _listBlockId.Count; j++)
            {                
                Block _block1 = spawnManager.PickBlockWithId(_listBlockId[i]).GetComponent<Block>();
                Block _block2 = spawnManager.PickBlockWithId(_listBlockId[j]).GetComponent<Block>();
                if (_block1.localPosOfBlockElements.Length < _block2.localPosOfBlockElements.Length)
                {                    
                    tempId = _listBlockId[j];
                    _listBlockId[j] = _listBlockId[i];
                    _listBlockId[i] = tempId;
                }
            }
        }
        for (int i = 0; i < _listBlockId.Count; i++)
        {
            Block _block = spawnManager.PickBlockWithId(_listBlockId[i]).GetComponent<Block>();

            // Resets opacity first so a block dimmed by an earlier check isn't left dimmed after
            // it becomes inactive or placeable.
            _block.ReduceBlockOpacity(1);

            if (_block.gameObject.activeSelf)
            {
                _totalBlockCount++;

                List<Vector2> _listPosArray = new List<Vector2>();

                // _listPosArray is passed on as the cells of the help preview when the block fits.
                bool _result = gridManager.CheckAvailbleSlotForBlock(_block, _listPosArray);
                
                if (_result == false)
                {
                    _block.ReduceBlockOpacity(0.3f);
                    _cantPlaceBlockCount++;

                } else
                {
                    _block.ReduceBlockOpacity(1);                    

                    // HELP RIGHT POSITION
                    if (_isShowHelp && !this._isHelpShown)
                    {
                        if(_block.needRotate)
                        {
                            this._rotateHintBlockId = _listBlockId[i];
                        } 

                        BlockOnRightPos(_listPosArray, _block.GetBlockElements()[0].SpriteId);
                        this._isHelpShown = true;
                    }
                }
            }
        }

        // _totalBlockCount > 0 keeps an empty bottom row from ending the game. With two active
        // blocks that both can't be placed, 2 >= 2 starts GameOver, whose first lines set EndGame
        // right away, so later checks don't start a second one.
        if (_cantPlaceBlockCount >= _totalBlockCount && _totalBlockCount > 0 && gameState == GameState.Playing)
        {
            StartCoroutine(GameOver());
        }
    }

    public void DropBlock(List<Vector2> _posArray, int _spriteId, Block _bl)
    {
        if (gameState != GameState.Playing)
        {
            return;
        }

        // The running drop count is persisted on every drop and reported and zeroed by GameOver.
        controllerManager.countBlockDrop++;
        PlayerPrefs.SetInt(ConstantKey.COUNT_BL_DROPPED, controllerManager.countBlockDrop);
        PlayerPrefs.Save();

        soundManager.PlayDropBlockSound();
        // Restarts the 3-second wait before FixedUpdate's next help check.
        _thingkingTime = 0;        

        // Add value to Grid and play animation
        for (int i = 0; i < _posArray.Count; i++)
        {
            // (-1,-1) marks an unused entry in the block's shape; index i must line up with the
            // block's element array, since the same i picks the element to animate.
            if (_posArray[i] != new Vector2(-1, -1))
            {
                // The grid value is set at once while each element tweens over 0.09 s to its
                // cell's lowest grid object, at z = 1.
                Vector3 toPos = new Vector3(gridManager.GetLowestGridObj(new Vector2(_posArray[i].x, _posArray[i].y)).transform.position.x,
                    gridManager.GetLowestGridObj(new Vector2(_posArray[i].x, _posArray[i].y)).transform.position.y,
                    1);

                gridManager.SetGridValueAt((int)_posArray[i].x, (int)_posArray[i].y, _spriteId);
                _bl.GetBlockElements()[i].transform.DOMove(toPos, 0.09f);
                 

            } else
            {
                continue;
            }
        }

        gridManager.SaveGrid();
    }

    public void AddCoinOfBLock(Block _block)
    {
        BlockElement[] _blockElements = _block.GetBlockElements();
        int _bonusScore = 0;
        // Adds 3 points per element whose Id isn't (-1,-1), so a 4-cell block earns 12.
        for(int i = 0; i < _blockElements.Length; i++)
        {
            if(_blockElements[i].Id != new Vector2(-1,-1))
            {
                _bonusScore += 3;
            }
        }

        AddScore(_bonusScore, _block.transform.position);
    }

    public void ResetGame()
    {
        // The stored delay must parse as a float; "3" means a 3-second wait before the rotate
        // hint.
        this._rot_cap_time = float.Parse(PlayerPrefs.GetString(ConstantKey.SHOW_TUT_ROT_TIME, "3"));

        this.uiManager.skipButton.SetActive(false);

        spawnManager.ConfigRule();

        soundManager.SetVolumeBgSound(1f);
        // Set to Playing before the spawn at the end, because SpawnBottomBlocks does nothing in
        // other states.
        this.gameState = GameState.Playing;
        scoreManager.isHadHighScore = false;

        // Clears any help preview and rotate-hint state left from the finished round.
        HideGhost();

        uiManager.HideAllGate();
        controllerManager.ClearListUsedBlockId();
        spawnManager.ClearBottomBlock();

        // clear lines
        gridManager.ResetAllGrid();
        gridManager.SaveGrid();
        // end

        uiManager.HidePausePanel();
        uiManager.ChangePauseStatus(false);

        uiManager.Update_Score(scoreManager.Score);
        uiManager.Update_HighScore(scoreManager.High_Score);

        gridManager.FadeColorRestart();

        uiManager.Init();

        // Runs after the board is cleared. If a tutorial is still unpassed, such as the next one
        // after Skip, its layout replaces the empty board: gridManager.LoadData and
        // spawnManager.Init run instead of a fresh spawn.
        this.LoadTutorial();

        if (!isTutorial)
            this.SpawnBottomBlocks(0);
        else
        {
            gridManager.LoadData();
            spawnManager.Init();
        }


    }

    public void Skip()
    {
        // Ignored while the end-of-game sequence is pending.
        if(gameState == GameState.EndGame)
        {
            return;
        }

        this.uiManager.handTut.gameObject.SetActive(false);

        this.uiManager.skipButton.SetActive(false);

        if (isTutorial)
        {

            // Skipping the first tutorial marks the second passed too, so both are skipped
            // together; the third only gets its flag set, with no analytics event.
            if (currentTutnum == 1)
            {
                FirebaseAnalytics.LogEvent("tutorial_skip", new Parameter[] {
                        new Parameter("step", "1")
                    });

                PlayerPrefs.SetInt(ConstantKey.TUTORIAL_01_PASSED, 1);
                PlayerPrefs.SetInt(ConstantKey.TUTORIAL_02_PASSED, 1);
                
            }
            else if(currentTutnum == 2)
            {
                FirebaseAnalytics.LogEvent("tutorial_skip", new Parameter[] {
                        new Parameter("step", "2")
                    });

                PlayerPrefs.SetInt(ConstantKey.TUTORIAL_02_PASSED, 1);
            }
            else if(currentTutnum == 3)
            {
                PlayerPrefs.SetInt(ConstantKey.TUTORIAL_03_PASSED, 1);
            }

            PlayerPrefs.Save();
        }

        // Also runs outside a tutorial, where it simply restarts the game through NextTutorial and
        // ResetGame.
        StartCoroutine(NextTutorial(0));
    }

    void Update()
    {       
        if (this.gameState == GameState.Playing)
        {
            _gameTime += Time.deltaTime;
        }
        // Waits for the grid's clear effect to end, then starts the end fade; switching to Start
        // makes this branch run once and keeps OnApplicationFocus from showing an ad.
        if(this.gameState == GameState.EndGame && !gridManager.isClearEffect)
        {            
            uiManager.HideTopBar();

            StartCoroutine(gridManager.FadeColorEndGame(true));
            gameState = GameState.Start;
        }

        // Counts time only after a help preview and until the rotate hint has appeared, and shows
        // the hint only if the block still needs rotating when _rot_cap_time is reached.
        if(_isHelpShown && !_isTutRotateShown)
        {
            this._helpTimeCount += Time.deltaTime;

            if (this._rotateHintBlockId >= 0 && this._helpTimeCount >= _rot_cap_time && spawnManager.PickBlockWithId(this._rotateHintBlockId).GetComponent<Block>().needRotate)
            {
                this._helpTimeCount = 0;

                GameObject _currentShowBlock = spawnManager.PickBlockWithId(this._rotateHintBlockId).gameObject;

                // Blocks whose name contains "square", in any letter case, get no rotate hint.
                if (_currentShowBlock.activeSelf && !_currentShowBlock.name.ToLower().Contains("square"))
                {
                    this._isTutRotateShown = true;
                    this.uiManager.FadeRotateHint(this._rotateHintBlockId);
                }

            }
        }
    }

    public IEnumerator GameOver()
    {
        // Read before zeroing so the game-over panel and leaderboard get the finished round's
        // score.
        int _currentScore = scoreManager.Score;
        uiManager.SetGameOverScore(_currentScore);

        scoreManager.Score = 0;
        // Set before the first yield, so it is already in effect when StartCoroutine returns.
        gameState = GameState.EndGame;

        uiManager.HideRotateHint();
        soundManager.SetVolumeBgSound(0f);

        // After a 1-second pause the saved grid is cleared, so a relaunch doesn't resume the lost
        // game.
        yield return new WaitForSeconds(1f);

        // remove cache
        PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, string.Empty);
        PlayerPrefs.Save();

        controllerManager.ClearListUsedBlockId();
        spawnManager.ClearBottomBlock();

        soundManager.PlayDieSound();

        // Read before the increment below, so each event of this round carries the count of rounds
        // finished before it.
        int _numPlayValue = PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0);

        if (scoreManager.isHadHighScore)
        {
            FirebaseAnalytics.LogEvent(ConstantKey.high_score_Analystic, new Parameter[] {
                                new Parameter(ConstantKey.high_score_Analystic, scoreManager.High_Score.ToString()),
                                new Parameter(ConstantKey.num_play_Analystic, _numPlayValue.ToString()),
                                new Parameter("blocks", controllerManager.countBlockDrop.ToString())
                            });
        }

        gameServiceManager.PostScoreToLeaderboard(_currentScore);

        FirebaseAnalytics.LogEvent(ConstantKey.num_play_Analystic, new Parameter[] {
                                new Parameter(ConstantKey.num_play_Analystic, _numPlayValue.ToString())
                            });
        {
                                FirebaseAnalytics.LogEvent("play_info", new Parameter[] {
                                new Parameter(ConstantKey.score_Analystic, _currentScore.ToString()),
                                new Parameter(ConstantKey.num_play_Analystic, _numPlayValue.ToString()),
                                new Parameter(ConstantKey.time_play_Analystic, _gameTime.ToString()),
                                new Parameter("blocks", controllerManager.countBlockDrop.ToString()),
                                new Parameter(ConstantKey.spawn_num_Analystic, spawnManager.spawnCount.ToString())
                            });
        }

        // Rounds are counted only after the second tutorial is passed.
        if (PlayerPrefs.GetInt(ConstantKey.TUTORIAL_02_PASSED, 0) == 1)
        {
            PlayerPrefs.SetInt(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0) + 1);
            PlayerPrefs.Save();

            uiManager.testLabel[1].text = "Play: " + PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0);
        }

        // Per-round counters are zeroed here, after every event above has reported them.
        controllerManager.countBlockDrop = 0;
        PlayerPrefs.SetInt(ConstantKey.COUNT_BL_DROPPED, controllerManager.countBlockDrop);
        PlayerPrefs.Save();

        this._gameTime = 0;
        this.spawnManager.spawnCount = 0;
    }

    /// <summary>
    /// Fades and clears the board and counters, waits 1.5 s, then ResetGame starts the next
    /// tutorial or a normal round.
    /// </summary>
    public IEnumerator NextTutorial(float _timeDelay)
    {
        yield return new WaitForSeconds(_timeDelay);

        StartCoroutine(gridManager.FadeColorEndGame(false));

        controllerManager.ClearListUsedBlockId();
        spawnManager.ClearBottomBlock();
        scoreManager.Score = 0;
        this._gameTime = 0;
        this.spawnManager.spawnCount = 0;

        yield return new WaitForSeconds(1.5f);


        controllerManager.ResetController();

        ResetGame();
    }
    public void ShowGameOver()
    {
        uiManager.ShowGameOver();
    }

    void InitCallback()
    {
        // Called after FB.Init from Awake; the activation event is sent only when initialisation
        // succeeded.
        if (FB.IsInitialized) {
            // Signal an app activation App Event
            Debug.Log("FB SDK Initialized");
            FB.ActivateApp();
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
}
