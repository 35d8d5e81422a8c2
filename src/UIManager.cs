/*
 * Drives the game's on-screen UI with DOTween animations. This covers the loading bar, the top
 * bar, the quit, pause and game-over panels, the rotate hints, the tutorial hand, the score
 * labels, the gate effects and the sound and music toggles. Popups follow one pattern: the panel
 * is activated, running tweens on its first child are killed, and that child is scaled up from
 * zero. Hiding scales it back to zero and deactivates it in OnComplete. The quit, pause and
 * game-over panels also ask GameManager.instance for a full-screen ad. Toggle icons are set from
 * PlayerPrefs at Start, and each click reads the current sprite name to decide the new state.
 */
using DG.Tweening;
using TextFx;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Transform topBar;
    public Text[] testLabel;
    public GameObject[] gate_Effects;
    public GameObject[] rotateBtns;
    public GameObject[] bottomButtons;
    public GameObject soundButton;
    public Sprite[] soundSprites;
    public Transform topAnchor;
    public GameObject musicButton;
    public Sprite[] musicSprites;
    public Transform textUiPool;
    public Transform handTut;
    public Transform[] rotateHints;
    public GameObject skipButton;
    public GameObject restartButton;
    public GameObject pauseButton;
    public Sprite[] pauseSprites;
    public GameObject quitPopup;
    public GameObject pausePanel;
    public Text hightScore;
    public Text score;

    [Space(20)]
    [Header("GameOver UI")]
    public Transform gameOverPanel;
    public Text gameOver_Score;
    public GameObject gameOver_effect;
    public Text gameOver_HighScore;
    /// <summary>
    /// Set when ShowGameOver runs and cleared only in OnCompleteHideGO, after the hide animation,
    /// so repeated game-over calls in between do nothing.
    /// </summary>
    private bool _isShowedGO;

    [Header("LOADING")]
    public Transform loadingBar;
    public Transform loadingParticle;

    [Space(20)]
    private Vector3 firstPos_souBtn;
    private Vector3 firstPos_ResBtn;
    private Vector3 firstPos_hightScore;
    private Vector3 firstPos_score;

    public float timeEffect_Gate_Open = 0.5f;
    public float timeEffect_Gate_Close = 0.5f;

    private bool _isPaused;

    private void Start()
    {

        // Starts the top bar one world unit above its placed position, so that Init can later
        // slide it down to topAnchor's height.
        topBar.transform.position = topBar.transform.position + Vector3.up * 1f;

        // The default of 1 means sound counts as on when nothing has been saved yet. Index 0 of
        // each sprite array is the "on" icon.
        int tempSound = PlayerPrefs.GetInt(ConstantKey.SOUND_STATUS, 1);

        if (tempSound == 1)
        {
            soundButton.transform.GetChild(0).GetComponent<Image>().sprite = soundSprites[0];
        }
        else
        {
            soundButton.transform.GetChild(0).GetComponent<Image>().sprite = soundSprites[1];
        }

        int tempMusic = PlayerPrefs.GetInt(ConstantKey.MUSIC_STATUS, 1);

        if (tempMusic == 1)
        {
            musicButton.transform.GetChild(0).GetComponent<Image>().sprite = musicSprites[0];
        }
        else
        {
            musicButton.transform.GetChild(0).GetComponent<Image>().sprite = musicSprites[1];
        }
    }

    public void LoadingEffect(float _time)
    {
        // The fill goes from its current value to 1 over _time, and each tween step moves the
        // particle to follow the current fill.
        loadingBar.GetComponent<Image>().DOFillAmount(1, _time).OnUpdate(() =>
        {
            SetLoadingParticlePos(loadingBar.GetComponent<Image>().fillAmount);
        });
    }


    public void SetLoadingParticlePos(float _value)
    {
        // Maps a fill from 0 to 1 onto a local x from -236 to 233. For example, a fill of 0.5
        // gives -236 + 234.5 = -1.5.
        Vector3 toPos = new Vector3(-236 + _value * 469, -1, 0);
        loadingParticle.localPosition = toPos;
    }

    public void FadeLoading(float _time)
    {
        loadingBar.parent.GetComponent<Image>().DOFade(0, _time);
        // Destroys loadingBar's parent, and the bar with it, once the fade ends. After that,
        // LoadingEffect and FadeLoading must not be called again.
        loadingBar.GetComponent<Image>().DOFade(0, _time).OnComplete(() =>
            {
                DestroyImmediate(loadingBar.parent.gameObject);
            });
        // The particle is hidden at once rather than faded with the bar.
        loadingParticle.gameObject.SetActive(false);
    }

    public void Init()
    {
        // Only the y coordinate is tweened, over 0.5 seconds, so the bar keeps its x and z.
        topBar.transform.DOMoveY(topAnchor.position.y, 0.5f);
    }

    public void HideTopBar() {
        // The target is three units above wherever the bar sits when this is called.
        topBar.transform.DOMove(topBar.transform.position + Vector3.up * 3, 1f);
    }

    //------------------ For Quit UI ------------------//
    public void ShowQuitPopup()
    {
        quitPopup.SetActive(true);
        Transform temp_Trans = quitPopup.transform.GetChild(0);
        // Killing tweens stops a hide tween that is still running, whose OnComplete would
        // otherwise deactivate the popup that was just shown.
        temp_Trans.DOKill();
        temp_Trans.localScale = Vector3.zero;
        temp_Trans.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutExpo);
        GameManager.instance.ShowFullScreenAds();
    }

    public void HideQuitPopup()
    {
        Transform temp_Trans = quitPopup.transform.GetChild(0);
        temp_Trans.DOKill();
        temp_Trans.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            quitPopup.SetActive(false);
        });
    }


    //------------------ For Pause UI ------------------//

    public void ShowPausePanel()
    {
        pausePanel.SetActive(true);
        Transform temp_Trans = pausePanel.transform.GetChild(0);
        // The same kill-then-grow order as the quit popup, for the same reason.
        temp_Trans.DOKill();
        temp_Trans.localScale = Vector3.zero;
        temp_Trans.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutExpo);
        GameManager.instance.ShowFullScreenAds();
    }

    public void ChangePauseStatus(bool _isP)
    {
        _isPaused = _isP;
    }

    public void HidePausePanel()
    {
        Transform temp_Trans = pausePanel.transform.GetChild(0);
        temp_Trans.DOKill();
        // When the shrink finishes, the pause flag is cleared and the panel is deactivated.
        // HidePauseButtonOfPause does the same without any animation.
        temp_Trans.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InExpo).OnComplete(() => {

            HidePauseButtonOfPause();

        });
    }

    public void HidePauseButtonOfPause()
    {
        ChangePauseStatus(false);
        pausePanel.SetActive(false);
    }



    public void FadeRotateHint(int _num, bool _isAutoHide = true)
    {

        // Both children start fully transparent, then fade in after a 0.5 second delay once the
        // hint is active.
        rotateHints[_num].GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 0);
        rotateHints[_num].GetChild(1).GetComponent<Text>().color = new Color(1, 1, 1, 0);

        rotateHints[_num].GetComponent<AutoHide>().AutoHideAfter(5);
        // Passing false disables the hint's AutoHide component. HideRotateHint turns it back on.
        if (!_isAutoHide)
        {
            rotateHints[_num].GetComponent<AutoHide>().enabled = false;
        }

        rotateHints[_num].gameObject.SetActive(true);

        rotateHints[_num].GetChild(0).GetComponent<Image>().DOFade(1, 0.5f).SetDelay(0.5f);
        rotateHints[_num].GetChild(1).GetComponent<Text>().DOFade(1, 0.5f).SetDelay(0.5f);
    }

    public void HideRotateHint()
    {
        // The loop covers exactly three hints, so rotateHints needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            rotateHints[i].GetComponent<AutoHide>().enabled = true;
            rotateHints[i].GetComponent<AutoHide>().AutoHideAfter(0);
        }
    }

    public void ShowTutoritalHand(int _tutNum)
    {
        // Killing tweens first stops a pending HideTutorialHand scale, whose OnComplete would
        // otherwise deactivate the hand being shown.
        handTut.DOKill();

        // Tutorial 1 shows the hand without its label child and plays "Move". Any other number
        // shows the TextFx label, centres the hand and plays "Touch". The skip button is shown in
        // both cases.
        if (_tutNum == 1)
        {
            skipButton.SetActive(true);
            handTut.GetChild(0).gameObject.SetActive(false);
            handTut.transform.localScale = Vector3.zero;
            handTut.gameObject.SetActive(true);
            handTut.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                handTut.GetComponent<Animator>().Play("Move");
            });
        }
        else
        {
            skipButton.SetActive(true);
            handTut.transform.localScale = Vector3.zero;
            handTut.GetChild(0).gameObject.SetActive(true);
            handTut.GetChild(0).GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);
            handTut.localPosition = Vector3.zero;
            handTut.gameObject.SetActive(true);
            handTut.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                handTut.GetComponent<Animator>().Play("Touch");
            });
        }
    }

    public void HideTutorialHand()
    {
        // Only the hand is hidden here. The skip button stays in whatever state it is in.
        handTut.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
        {
            handTut.gameObject.SetActive(false);
        });
    }

    public void Update_Score(int _score)
    {
        // Negative scores are ignored, so the label keeps its previous text. Update_HighScore has
        // no such check.
        if (_score < 0)
        {
            return;
        }

        score.text = _score.ToString();
    }

    public void Update_HighScore(int _highScore)
    {
        hightScore.text = _highScore.ToString();
    }

    public void SetGameOverScore(int _score)
    {
        if (_score < 0)
        {
            return;
        }

        gameOver_Score.text = _score.ToString();
    }

    private void SetGameOverHighScore(int _score)
    {
        if (_score < 0)
        {
            return;
        }

        gameOver_HighScore.text = _score.ToString();
    }

    public void ShowGate(int _gateNum)
    {
        gate_Effects[_gateNum].SetActive(true);
    }

    public void ShowAllGate()
    {
        // Gate indices 0 to 2 are fixed, so gate_Effects needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            ShowGate(i);
        }
    }

    public void HideAllGate()
    {
        for (int i = 0; i < 3; i++)
        {
            HideGate(i);
        }
    }

    public void HideGate(int _gateNum)
    {
        gate_Effects[_gateNum].SetActive(false);
    }

    //----------------- For Game Over UI -------------------//
    public void ShowGameOver()
    {
        if (_isShowedGO)
            return;
        _isShowedGO = true;
        SetGameOverHighScore(GameManager.instance.scoreManager.High_Score);
        gameOverPanel.gameObject.SetActive(true);
        HideAllGate();
        Transform gameOverPanel_Trans = gameOverPanel.Find("Main_Panel");

        // The rate button is shown only when an app URL string has been saved in PlayerPrefs.
        string temp_AppUrl = PlayerPrefs.GetString(ConstantKey.APP_URL, string.Empty);
        if(string.IsNullOrEmpty(temp_AppUrl))
        {
            gameOverPanel_Trans.Find("RateButton").gameObject.SetActive(false);
        }
        else
        {
            gameOverPanel_Trans.Find("RateButton").gameObject.SetActive(true);
        }
        gameOverPanel_Trans.DOKill();
        gameOverPanel_Trans.localScale = Vector3.zero;
        // The effect and the full-screen ad in OnCompleteGO start only after the panel has
        // finished growing.
        gameOverPanel_Trans.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            OnCompleteGO();
        });
    }

    public void OnCompleteGO()
    {
        gameOver_effect.SetActive(true);
        GameManager.instance.ShowFullScreenAds();
    }

    public void HideGameOver()
    {
        gameOver_effect.SetActive(false);
        gameOverPanel.Find("Main_Panel").DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            OnCompleteHideGO();
        });
    }

    public void OnCompleteHideGO()
    {
        // Both flags are reset only after the hide animation, so the next ShowGameOver is not
        // skipped.
        GameManager.instance.controllerManager.isRestartGameOverClicked = false;
        _isShowedGO = false;
        gameOverPanel.gameObject.SetActive(false);
    }

    public void OnClickSound()
    {
        // The current state is read from the sprite name, so soundSprites[0] must be named
        // "volume_on". If it is not, every click takes the branch that turns sound on.
        if (soundButton.transform.GetChild(0).GetComponent<Image>().sprite.name.Equals("volume_on"))
        {
            GameManager.instance.soundManager.TurnOnSound(false);
            soundButton.transform.GetChild(0).GetComponent<Image>().sprite = soundSprites[1];
        }
        else
        {
            GameManager.instance.soundManager.TurnOnSound(true);
            soundButton.transform.GetChild(0).GetComponent<Image>().sprite = soundSprites[0];
        }
    }

    public void OnClickMusic()
    {
        // Likewise, musicSprites[0] must be named "music_on" for the toggle to switch off.
        if (musicButton.transform.GetChild(0).GetComponent<Image>().sprite.name.Equals("music_on"))
        {
            GameManager.instance.soundManager.TurnOnOffMusic(false);
            musicButton.transform.GetChild(0).GetComponent<Image>().sprite = musicSprites[1];
        }
        else
        {
            GameManager.instance.soundManager.TurnOnOffMusic(true);
            musicButton.transform.GetChild(0).GetComponent<Image>().sprite = musicSprites[0];
        }
    }

}
