/*
 * Turns pointer input on the bottom dock slots into drag, drop and rotate actions, and also
 * handles the pause, quit, restart, share, rate and leaderboard buttons. OnBeginTouch_Select_Block
 * records the slot and the press position. Update starts a drag through BeginTouch once the
 * pointer has moved past DistanceOfFinger, then pulls the picked block toward the pointer each
 * frame. OnEndTouch either runs OnEndTouchIE to place the block or send it back, or treats a
 * release with no drag as a tap that rotates the block. The flags _isTouchDown, _isOnBeginTouched
 * and _isOnEndTouched, together with pickedBlock and pickedBlockId, track the touch phase, and
 * ResetController clears them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Once set, OnClick_GameOverRestart returns early on later calls; nothing in this class sets
    /// it back to false.
    /// </summary>
    [HideInInspector]
    public bool isRestartGameOverClicked = false;

    [HideInInspector]
    public int countBlockDrop = 0;

    [HideInInspector]
    public bool rateOnClicked = false;

    [HideInInspector]
    public bool shareOnClicked = false;

    [HideInInspector]
    public bool isRotateActive = false;

    /// <summary>
    /// Slot indices already dropped while spawn-all mode is active. BeginTouch and
    /// OnClickRotateBlock ignore these slots, and once the list holds 3 entries the dock is
    /// refilled and the list cleared.
    /// </summary>
    [HideInInspector]
    public List<int> listUsedBlockId = new List<int>();

    /// <summary>
    /// Incremented for each drag started and reset by a rotation, a restart or showing the rotate
    /// hints. It is compared with _countBlockToShowRot to decide when the hints appear.
    /// </summary>
    [HideInInspector]
    public int countDropBlock = 0;

    private Transform pickedBlock;

    /// <summary>
    /// -1 means no block is picked.
    /// </summary>
    private int pickedBlockId = -1;

    /// <summary>
    /// Dock position saved at pick time, so ReturnBlock and a rejected drop can send the block back
    /// to it.
    /// </summary>
    private Vector3 firstPosOfpickedBlock;

    /// <summary>
    /// True while a drag is in progress. _isOnEndTouched is set when that drag's release is
    /// accepted, so a second OnEndTouch can't start another coroutine before the first clears both
    /// flags.
    /// </summary>
    public bool _isOnBeginTouched = false;

    public bool _isOnEndTouched = false;

    [SerializeField]
    private bool _isTouchDown = false;

    [SerializeField]
    private int _currentBlockPosSelected;

    /// <summary>
    /// Compared against a distance between Input.mousePosition values, so it is in screen pixels.
    /// </summary>
    public float DistanceOfFinger = 0.5f;

    private Vector3 _firstTouchPos = new Vector3();

    int _countBlockToShowRot;

    [HideInInspector]
    public float DelayOnMoveBlock = 0.5f;

    /// <summary>
    /// World-space height added to the pointer position while dragging, so the block sits above the
    /// finger.
    /// </summary>
    [SerializeField]
    float padding = 5f;

    bool isCloseQuitClicked = false;

    bool isPauseClicked = false;

    Vector3 _begin_MousePos = Vector3.zero;

    [HideInInspector]
    public string subject = string.Empty;

    [HideInInspector]
    public string body = string.Empty;

    // Use this for initialization
    void Start ()
    {
		// The threshold is stored as a string that defaults to "3", and a stored empty string also
		// falls back to 3.
		string strCountBlRot = PlayerPrefs.GetString(ConstantKey.COUNT_BL_ROT, "3");
		if (!string.IsNullOrEmpty(strCountBlRot))
		{
			_countBlockToShowRot = int.Parse(strCountBlRot);
		}
		else
		{
			_countBlockToShowRot = 3;
		}
		countBlockDrop = PlayerPrefs.GetInt(ConstantKey.COUNT_BL_DROPPED, 0);
	}

    public void OnBeginTouch_Select_Block(int _numOfPosLeftToRight)
    {
		if (GameManager.instance.spawnManager.IsSpawning)
		{
			return;
		}
        // The slot is recorded even if a touch is already down, so a later release or rotate
        // refers to the most recent slot.
        _currentBlockPosSelected = _numOfPosLeftToRight;
        if (!_isTouchDown)
        {
            // Update measures movement from this point to tell a drag from a tap.
            _begin_MousePos = Input.mousePosition;
            _isTouchDown = true;
			if (GameManager.instance.isTutorial)
			{
				GameManager.instance.uiManager.HideTutorialHand();
			}
		}   
    }

    void BeginTouch(int _numOfPosLeftToRight)
    {
		if (_isOnBeginTouched || GameManager.instance.spawnManager.IsSpawning)
		{
			return;
		}

		if (listUsedBlockId.IndexOf(_numOfPosLeftToRight) < 0 && GameManager.instance.gameState == GameManager.GameState.Playing)
		{
			// Change the block State.
			pickedBlock = GameManager.instance.spawnManager.PickBlockWithId(_numOfPosLeftToRight).transform;
            // A block that is not on the dock, such as one still tweening back after a rejected
            // drop, can't be picked.
            if (!pickedBlock.GetComponent<Block>().isOnDock)
            {
                pickedBlock = null;
                return;
            }

			countDropBlock++;

            _isOnBeginTouched = true;

            GameManager.instance.HideGhost();
            GameManager.instance.soundManager.PlaySelectBlockSound();
            _firstTouchPos = Input.mousePosition;
            pickedBlockId = _numOfPosLeftToRight;

			GameManager.instance.uiManager.HideRotateHint();
			pickedBlock.GetComponent<Block>().isOnDock = false;
			firstPosOfpickedBlock = pickedBlock.transform.position;
			pickedBlock.gameObject.SetActive(true);

			// The block pops to full scale over 0.05s, and its children shrink to 0.9 over 0.045s.
			float _animTime = 0.05f;

			pickedBlock.DOScale(Vector3.one, _animTime);

			pickedBlock.GetComponent<Block>().ScaleBlockChild(Vector3.one * 0.9f, _animTime * 0.9f);

			pickedBlock.GetComponent<Block>().isPicked = true;
		}
    }

    public GameObject GetPickedBlock()
    {
        return pickedBlock.gameObject;
    }

    /// <summary>
    /// Puts the picked block back on the dock at once, without the tween used in OnEndTouchIE.
    /// pickedBlock must be set before calling this.
    /// </summary>
    public void ReturnBlock()
    {
        _isOnBeginTouched = false;
        _isOnEndTouched = false;

		pickedBlock.GetComponent<Block>().isPicked = false;
		pickedBlock.GetComponent<Block>().isOnDock = true;
		pickedBlock.DOScale(Vector3.one * 0.35f, 0.075f);

		pickedBlock.transform.position = firstPosOfpickedBlock;

        _isTouchDown = false;

        pickedBlockId = -1;

		Debug.LogError("ReturnBlock");
    }

    public void ClearListUsedBlockId()
    {
        listUsedBlockId.Clear();

        PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, string.Empty);
        PlayerPrefs.Save();
    }

	public void OnEndTouch()
	{

		if (GameManager.instance.spawnManager.IsSpawning)
		{
			return;
		}

		_isTouchDown = false;
		// A release after a drag started goes to the drop coroutine. A release with no drag, where
		// BeginTouch never ran because the pointer stayed within DistanceOfFinger, counts as a tap
		// and rotates the block.
		if (_isOnBeginTouched && !_isOnEndTouched)
		{
			_isOnEndTouched = true;
			StartCoroutine(OnEndTouchIE(GameManager.instance.spawnManager.PickBlockWithId(_currentBlockPosSelected)));
		}
		else
		{
			// For click rotate.
			OnClickRotateBlock(_currentBlockPosSelected);
		}
	}

	IEnumerator OnEndTouchIE(GameObject _gameObj)
    {
        if (GameManager.instance.gameState == GameManager.GameState.Playing)
        {
			if (GameManager.instance.spawnManager.IsSpawning)
			{
				yield break;
			}
			Block _bl = _gameObj.GetComponent<Block>();
            // The drop is accepted only if the block reports a right position, its first element
            // has a non-negative x id, the pointer moved since the pick and the block is still
            // picked. Otherwise the block goes back to the dock.
            if (_bl.IsRightPos && _bl.GetBlockElements()[0].Id.x >= 0 && Input.mousePosition != _firstTouchPos 
                && _bl.isPicked)
            {
                _isOnEndTouched = false;
                _isOnBeginTouched = false;

                _bl.isPicked = false;

				GameManager.instance.uiManager.HideGate(pickedBlockId);

				// In spawn-all mode the slot is marked used and refilled later with the others. In
				// the other mode the single slot is respawned further down.
				if (GameManager.instance.spawnManager.isSpawAllActive)
				{
					listUsedBlockId.Add(pickedBlockId);
				}

				_bl.DropBlock();
				GameManager.instance.DropBlock(_bl.currentTruePos, _bl.GetBlockElements()[0].SpriteId, _bl);

				// The block is hidden 0.09s after the drop, and the grid is checked 0.30s after
				// that.
				yield return new WaitForSeconds(0.09f);

				_gameObj.gameObject.SetActive(false);

				yield return new WaitForSeconds(0.30f);

				// When CheckAllGrid returns false, coins for the block are added. In the tutorial
				// the controller is then reset and the next step and its dock are loaded.
				if (!GameManager.instance.gridManager.CheckAllGrid(_bl.GetBlockElements()[0].SpriteId, _gameObj.transform.position))
				{
					GameManager.instance.AddCoinOfBLock(_bl);

					if (GameManager.instance.isTutorial)
					{
						ResetController();
						GameManager.instance.LoadTutorial();

						GameManager.instance.spawnManager.LoadBottomBlock();
						GameManager.instance.uiManager.ShowTutoritalHand(GameManager.instance.currentTutnum);
					}
				}

				// The dock and the grid are saved after every accepted drop.
				GameManager.instance.spawnManager.SaveBottomBlock();
				GameManager.instance.gridManager.SaveGrid();
            }
            else
            {
                pickedBlock.DOKill();
                GameManager.instance.soundManager.PlayBlockWrongSound();

                _isOnEndTouched = false;
                _isOnBeginTouched = false;
                // A rejected block scales back to dock size 0.35 and moves home over 0.1s.
                // isOnDock returns only when the scale tween completes, so BeginTouch refuses the
                // block while it travels.
                _gameObj.transform.DOScale(Vector3.one * 0.35f, 0.1f).OnComplete(() =>
                {
                    _bl.isOnDock = true;
                });
                _gameObj.transform.DOMove(firstPosOfpickedBlock, 0.1f).OnComplete(() =>
                {
                    _bl.isPicked = false;
                });

                _bl.ScaleBlockChild(Vector3.one, 0.1f);

                pickedBlockId = -1;
            }

			GameManager.instance.HideGhost();

			// The tutorial loads its own dock, so the refill logic below is skipped.
			if (GameManager.instance.isTutorial)
			{
				yield break;
			}

			if (GameManager.instance.spawnManager.isSpawAllActive)
			{
				// Once 3 slots are used, all slots are refilled. If enough drags happened without
				// a rotation, every active block whose name lacks "square" gets a rotate hint.
				// With the default threshold of 3, a third drag since the last rotation triggers
				// this.
				if (listUsedBlockId.Count == 3)
				{
					GameManager.instance.SpawnBottomBlocks(0);

					if (countDropBlock >= _countBlockToShowRot)
					{
						for (int i = 0; i < GameManager.instance.spawnManager.GetBottomBlocksCount(); i++)
						{
							GameObject _gameObjFade = GameManager.instance.spawnManager.PickBlockWithId(i);
							if (_gameObjFade.activeSelf)
							{
								if (!_gameObjFade.name.ToLower().Contains("square"))
								{
									GameManager.instance.uiManager.FadeRotateHint(i, true);
								}
							}
						}
						countDropBlock = 0;
					}

					ClearListUsedBlockId();
				}
			}
			else
			{
				GameManager.instance.SpawnBottomBlocks(pickedBlockId);
			}

			// After 0.2s the game checks for available slots.
			yield return new WaitForSeconds(0.20f);

			GameManager.instance.CheckAvailbleSlot(false);
		}
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Each frame the block moves halfway toward the pointer at z = 1, raised by padding. If
        // the game leaves Playing mid-drag, the block is hidden.
        if (_isOnBeginTouched && !_isOnEndTouched)
        {
            if (GameManager.instance.gameState == GameManager.GameState.Playing)
            {
                // Get new positon of block.
                Vector3 getNewPickedBlockPos = new Vector3(GameManager.instance.mainCam.ScreenToWorldPoint(Input.mousePosition).x,
                              GameManager.instance.mainCam.ScreenToWorldPoint(Input.mousePosition).y, 1);
                pickedBlock.position = Vector3.Lerp(pickedBlock.position, new Vector3(getNewPickedBlockPos.x,
                    getNewPickedBlockPos.y + padding, getNewPickedBlockPos.z), 0.5f);
            }
            else
            {
                pickedBlock.gameObject.SetActive(false);
            }
        }

        // A drag starts only after the pointer moves past DistanceOfFinger. At the default 0.5
        // pixels, almost any motion counts as a drag.
        if (_isTouchDown)
        {
            float _distance = Vector3.Distance(Input.mousePosition, _begin_MousePos);
            if (_distance > DistanceOfFinger)
            {
                if (!_isOnBeginTouched)
                {
                    BeginTouch(_currentBlockPosSelected);
                }
            }
        }

        // In Playing or Pause, Escape closes an open pause panel or otherwise toggles the quit
        // popup. In any other state it runs the one-shot game-over restart.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameManager.instance.gameState == GameManager.GameState.Playing
                || GameManager.instance.gameState == GameManager.GameState.Pause)
            {
                if (isPauseClicked)
                {
                    isPauseClicked = false;
                    GameManager.instance.uiManager.HidePausePanel();
                }
                else
                {
                    OnClickQuit();
                }
            }
            else
            {
                OnClick_GameOverRestart();
            }
        }
    }

    #region ButtonClicks

    /// <summary>
    /// Toggles the pause panel and keeps isPauseClicked in step for the Escape handling.
    /// </summary>
    public void OnClickPause()
    {
        if (isPauseClicked)
        {
            Debug.LogError("HidePause");
            isPauseClicked = false;
            GameManager.instance.uiManager.HidePausePanel();
        }
        else
        {
            Debug.LogError("ShowPause");
            isPauseClicked = true;
            GameManager.instance.uiManager.ShowPausePanel();
        }
    }

    public void OnClickQuit()
    {
        if (isCloseQuitClicked)
        {
            isCloseQuitClicked = false;
            GameManager.instance.uiManager.HideQuitPopup();
        }
        else
        {
            isCloseQuitClicked = true;
            GameManager.instance.uiManager.ShowQuitPopup();

        }
    }

    public void OnClickQuitYes()
    {
        Application.Quit();
    }

    public void OnClickRestart()
    {
        GameManager.instance.ResetGame();

        countDropBlock = 0;
    }

    /// <summary>
    /// Runs only once per true value of isRestartGameOverClicked. It clears the drag state before
    /// the game resets.
    /// </summary>
    public void OnClick_GameOverRestart()
    {
        if (isRestartGameOverClicked)
        {
            return;
        }
        isRestartGameOverClicked = true;
        ResetController();

        OnClickRestart();

        GameManager.instance.uiManager.HideGameOver();
    }

    /// <summary>
    /// Clears all drag state but leaves the block where it is, unlike ReturnBlock.
    /// </summary>
    public void ResetController()
    {
        _isOnBeginTouched = false;
        _isOnEndTouched = false;
        _isTouchDown = false;
        pickedBlock = null;
        pickedBlockId = -1;
    }


    public void OnClickShareFB()
    {
        shareOnClicked = true;
        shareText();
    }

	public void shareText()
	{
        string[] bodyStrings = PlayerPrefs.GetString(ConstantKey.SHARE_BODY, string.Empty).Split('|');
        subject = PlayerPrefs.GetString(ConstantKey.SHARE_SUBJECT, string.Empty);
        body = bodyStrings[0] + GameManager.instance.scoreManager.High_Score + bodyStrings[1];

        // The subject is overwritten with the body, so both intent extras carry the same text.
        subject = body;

        // Builds an Android ACTION_SEND intent of type text/plain and starts it from the current
        // Unity activity. This works only on Android.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void OnClickRateGG()
    {
        rateOnClicked = true;
        string _rateUrl = PlayerPrefs.GetString(ConstantKey.APP_URL, string.Empty);
        // If no URL is stored, the button does nothing.
        if (!string.IsNullOrEmpty(_rateUrl))
        {
            Application.OpenURL(_rateUrl);
        }
    }

    public void OnClickRotateBlock(int _blockNum)
    {
        if (listUsedBlockId.IndexOf(_blockNum) < 0 && GameManager.instance.gameState == GameManager.GameState.Playing
			&& !GameManager.instance.spawnManager.IsSpawning)
        {
			Block _bl = GameManager.instance.spawnManager.PickBlockWithId(_blockNum).GetComponent<Block>();
			// In tutorial step 2, no rotation is allowed once the first element's local position
			// is (1, 0). Reaching that pose after a rotation shows the tutorial hand for step 1.
			if (GameManager.instance.isTutorial && GameManager.instance.currentTutnum == 2)
			{
				if (_bl.localPosOfBlockElements[0] == new Vector2(1, 0))
				{
					return;
				}
			}

			GameManager.instance.HideGhost();
			// Rotating resets the drag counter, so rotate hints appear only after enough drags
			// with no rotation.
			countDropBlock = 0;
			GameManager.instance.uiManager.HideRotateHint();
			_bl.RotateBlock(true);

            GameManager.instance.soundManager.PlayRotateSound();

			if (GameManager.instance.isTutorial && GameManager.instance.currentTutnum == 2)
			{
				if (_bl.localPosOfBlockElements[0] == new Vector2(1, 0))
				{
					GameManager.instance.uiManager.ShowTutoritalHand(1);
				}
			}
		}
    }
	#endregion

	//Open leaderboard
	  public void OnClickLeaderboard()
    {
      // An unauthenticated tap only starts sign-in, so the leaderboard opens on a later tap.
      if(!GameManager.instance.gameServiceManager.IsAuthenticated()){
          GameManager.instance.gameServiceManager.Init();
      } else {
          GameManager.instance.gameServiceManager.ShowLeaderBoard();
      }
    }
}
