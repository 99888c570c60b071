/*
 * Runs the in-game pause menu: it resolves its managers, shows a countdown in online multiplayer,
 * keeps a native banner ad shown and refreshed, runs tutorial steps, and routes the menu buttons
 * to callback fields that owners subscribe to. For the banner, OnEnable queues ShowNativeBanner, a
 * coroutine reloads the banner every ten seconds while one is showing, the load callback shows it
 * again, and OnDisable and OnDestroy hide it. Save, resume and close share the isLock flag to
 * block repeated clicks for one second.
 */
using CaldeZa;
using MyClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

public class DialogPause : BaseGameDialog
{

    #region Inspector members

    /// <summary>
    /// Injected by Zenject; when injection left any of these null, Awake takes the component from
    /// the GameCore(Clone) object instead.
    /// </summary>
    [Inject]
    private AnalyticsManager _analyticsManager;

    [Inject]
    public AdsManager _adManager;

    [Inject]
    public GameManager _gameManager;

    /// <summary>
    /// Overwritten in Awake with the PlayGameScene's phoenixManager, so a PlayGameScene must exist
    /// when this dialog wakes.
    /// </summary>
    public PhoenixManager _phoenixManager;


    #endregion Inspector members

    #region Delegates
    public delegate void OnMainButtonClicked(GameObject sender);
    public delegate void OnSaveButtonClicked(GameObject sender);
    public delegate void OnResumeButtonClicked(GameObject sender);
    public delegate void OnShareButtonClicked(GameObject sender);
    public delegate void OnOptionsButtonClicked(GameObject sender);
    #endregion Delegates

    #region Interface callback methods
    /// <summary>
    /// OnMainClicked calls this with "MainMenu" before the dialog closes; the other callbacks
    /// receive this dialog's GameObject.
    /// </summary>
    public System.Action<string> onMainButtonClicked;
    public OnSaveButtonClicked onSaveButtonClicked;
    public OnResumeButtonClicked onResumeButtonClicked;
    public OnShareButtonClicked onShareButtonClicked;
    public OnOptionsButtonClicked onOptionsButtonClicked;
    #endregion Interface callback methods

    #region Public members


    public DialogSaveLoad prefabDialogSave;
    public DialogRewards prefabDialogRewards;
    public bool isShowingNativeBanner = false;

    private bool allowShowAds = true;

    /// <summary>
    /// Setting true shows the banner at once if the network and no-ads checks pass; setting false
    /// only blocks later ShowNativeBanner calls and leaves a banner that is already shown in place.
    /// </summary>
    public bool AllowShowAds
    {
        get
        {
            return allowShowAds;
        }
        set
        {
            allowShowAds = value;
            if (allowShowAds)
            {
                ShowNativeBanner();
            }
        }
    }
    #endregion Public members

    #region Private members
    private GameObject m_Buttons;
    public GameObject shareButton;
	public GameObject obSaveGame;
    public GameObject btnOption;
    public GameObject btnRewards;
    #endregion Private members

    // Use this for initialization
    void Awake()
    {
        if (_analyticsManager == null)
        {
            GameObject g = GameObject.Find("GameCore(Clone)");
            _analyticsManager = g.GetComponent<AnalyticsManager>();
        }

        if (_adManager == null)
        {
            GameObject g = GameObject.Find("GameCore(Clone)");
            _adManager = g.GetComponent<AdsManager>();
        }

        if (_gameManager == null)
        {
            GameObject g = GameObject.Find("GameCore(Clone)");
            _gameManager = g.GetComponent<GameManager>();
        }

        _phoenixManager = GameObject.FindObjectOfType<PlayGameScene>().phoenixManager;
        // In online multiplayer the countdown starts when the dialog wakes and lasts
        // MultiplayerManager's wattingSeconds; in other modes the countdown text is hidden.
        if (_gameManager.ModePlay == GameManager.PlayingMode.Multiplayer_Online)
        {
            txtTimeOut.SetActive(true);
            MaxTimeWaiting = MultiplayerManager.Instance.wattingSeconds;
            startTime = DateTime.Now.Ticks;
            timeSpent = 0;

            // Update fills {0} with the remaining whole seconds.
            formatTimeOut = MyLocalizationManager.LoadKey("_DIALOG_WAITING_MULTI_CONTENT_WAITING_2") + "<color=#3FA3F7FF>(-{0}s)</color>";
        }
        else
        {
            txtTimeOut.SetActive(false);
        }


    }
    public GameObject txtTimeOut;
    long timeSpent; long MaxTimeWaiting; long startTime;
    private string formatTimeOut = string.Empty;

    void Update()
    {

        if (_gameManager.ModePlay == GameManager.PlayingMode.Multiplayer_Online)
        {
            // DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole elapsed seconds.
            // Example: with MaxTimeWaiting 60 and 45 seconds passed, the text shows (-15s); once
            // timeSpent reaches 60, the text is no longer updated and keeps its last value.
            timeSpent = (DateTime.Now.Ticks - startTime) / 10000000;
            if (timeSpent < MaxTimeWaiting)
                txtTimeOut.GetComponent<Text>().text = String.Format(formatTimeOut, (MaxTimeWaiting - timeSpent).ToString());
        }
    }
    void Start()
    {
        _analyticsManager.PauseMenuOpen();

        // The banner refresh loop runs only for builds that are not the no-ads version of this
        // game.
        if (!AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
        {
            StartCoroutine(CRRefreshNativeAds());
        }

        // Only direct children are searched; the small-screen branch below needs a child named
        // Buttons.
        foreach (Transform t in transform)
        {
            if (t.gameObject.name == "Buttons")
            {
                m_Buttons = t.gameObject;
            }
        }

        // On screens under 700 pixels tall, the grid cells shrink to 80 percent (e.g. 200x100
        // becomes 160x80), the grid moves down 25 units, and each Text directly under a button
        // moves up 20 units.
        if (UnityEngine.Screen.currentResolution.height < 700)
        {
            Vector2 cellSize = m_Buttons.GetComponent<GridLayoutGroup>().cellSize;
            m_Buttons.GetComponent<GridLayoutGroup>().cellSize = new Vector2(cellSize.x * 0.8f, cellSize.y * 0.8f);

            Vector3 pos = m_Buttons.transform.localPosition;
            pos.y -= 25;
            pos.z = 0;
            m_Buttons.transform.localPosition = pos;


            List<GameObject> listTexts = new List<GameObject>();

            foreach (Transform b in m_Buttons.transform)
            {
                foreach (Transform t in b.transform)
                {
                    if (t.GetComponent<Text>())
                    {
                        listTexts.Add(t.gameObject);
                    }
                }
            }

            for(int i=0;i<listTexts.Count;i++)
            {
                GameObject text = listTexts[i];
                Vector3 textPos = text.transform.localPosition;
                textPos.y += 20;
                text.transform.localPosition = textPos;
            }


        }

        // During the tutorial, the banner queued by OnEnable is cancelled;
        // OnTutorialRewardsComplete queues it again once the option and rewards steps finish.
        if (TutorialFlow.Instance != null)
        {
            CancelInvoke("ShowNativeBanner");
            PhoenixDebug.Log("ShowNativeBanner TutorialFlow.Instance != null");
            TutorialFlow.Instance.PlayAction(TUTORIALACTION.OPTIONBUTTON, btnOption,
                                     new System.Action(OnTutorialOptionComplete));
        }

    }

    void OnTutorialOptionComplete()
    {

        // The rewards step is skipped when its button is hidden, as OnEnable does in multiplayer,
        // so the chain still reaches OnTutorialRewardsComplete.
        if (btnRewards.activeSelf)
        {
            TutorialFlow.Instance.PlayAction(TUTORIALACTION.REWARDSBUTTON, btnRewards,
                                         new System.Action(OnTutorialRewardsComplete));
            PhoenixDebug.Log("ShowNativeBanner btnRewards.activeSelf == true");

        }
        else
        {
            OnTutorialRewardsComplete();
            PhoenixDebug.Log("ShowNativeBanner OnTutorialRewardsComplete");
        }

    }

    void OnTutorialRewardsComplete()
    {
        ControlNavigationHandler.Instance.SetNewStateName(gameObject);
        PhoenixDebug.Log("ShowNativeBanner after REWARDSBUTTON tutorial");
        Invoke("ShowNativeBanner", 0.2f);
    }

    /// <summary>
    /// Polls once a second until a banner is showing, waits ten seconds, asks for a refresh, and
    /// repeats for as long as the coroutine runs. If the banner was hidden during the wait,
    /// RefreshNativeBanner does nothing and polling resumes.
    /// </summary>
    IEnumerator CRRefreshNativeAds()
    {
        while (true)
        {
            while (!isShowingNativeBanner)
            {
                yield return new WaitForSeconds(1);
            }
            yield return new WaitForSeconds(10);

            RefreshNativeBanner();
        }
    }

    void RefreshNativeBanner()
    {
        if (isShowingNativeBanner)
        {
            // Registers a one-shot load callback before loading so that the newly loaded banner
            // gets shown; onActionBannerLoadedEvent clears the callback first, so a later load
            // does not show it again.
            _adManager.onActionBannerLoadedEvent = new System.Action<string>(onActionBannerLoadedEvent);
            LoadNativeBanner();
        }
    }


    void onActionBannerLoadedEvent(string arg)
    {
        _adManager.onActionBannerLoadedEvent = null;
        ShowNativeBanner();
    }

    void LoadNativeBanner()
    {
        _adManager.LoadBanner(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
    }

    void ShowNativeBanner()
    {
        // Shows the banner only when online, in a build that is not no-ads, and when AllowShowAds
        // permits; otherwise isShowingNativeBanner is left unchanged.
        if (NetworkManager.Instance.IsConnect && !AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame) && allowShowAds)
        {
            isShowingNativeBanner = true;
            _adManager.ShowLoadedBanner(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
        }
    }

    void HideNativeBanner()
    {
        isShowingNativeBanner = false;
        _adManager.HideLoadedBanner(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
    }

    void OnEnable()
    {   
        // Delayed by 0.3 seconds; Start cancels this for the tutorial, and OnDisable cancels it if
        // the dialog closes first.
        Invoke("ShowNativeBanner", 0.3f);

        // The save and rewards buttons are hidden in multiplayer and shown again in other modes.
        if (_phoenixManager != null && _phoenixManager.IsInMultiplayerMode())
        {
            obSaveGame.SetActive(false);
            btnRewards.SetActive(false);
        }
        else
        {
            obSaveGame.SetActive(true);
            btnRewards.SetActive(true);
        }
    }

    void OnDisable()
    {
        // Clearing the load callback stops a banner load that finishes after closing from showing
        // the banner.
        _adManager.onActionBannerLoadedEvent = null;
        CancelInvoke("ShowNativeBanner");
        HideNativeBanner();
    }

    void OnDestroy()
    {
        // Re-resolves the analytics manager if needed; if GameCore(Clone) is already gone, it
        // returns before PauseMenuClose and the banner hide.
        if (_analyticsManager == null)
        {
            GameObject g = GameObject.Find("GameCore(Clone)");
            if (g == null)
            {
                return;
            }
            _analyticsManager = g.GetComponent<AnalyticsManager>();
        }
        _analyticsManager.PauseMenuClose();
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }
    }

    override public void OnOpen(string data)
    {
        base.OnOpen(data);

        // The score is reported only when the user is signed in, the score is above zero, and
        // cheats are off.
        int oldScore = gameManager.PlayGameScene.GetGenesisHighScore();
        PhoenixDebug.Log("PHX", "score on Pause = " + oldScore + "::Social.localUser.authenticated:::" + Social.localUser.authenticated);
        if (ServicesManager.Instance.IsUserSignIn() && oldScore > 0 && !GameSave.Instance.CheatEnabled)
        {
            PhoenixDebug.Log("PHX","score up on Pause = " + oldScore);
            ServicesManager.Instance.ReportScore(oldScore, SubmitScoreCallback);
        }
    }

    void SubmitScoreCallback(bool success)
    {
        PhoenixDebug.Log("SubmitScoreCallback " + success);
    }

    #region UI event handlers

    public void OnMainClicked()
    {       
        if (onMainButtonClicked != null)
        {
            onMainButtonClicked("MainMenu");
        }

        OnCloseClicked(NO_SFX);

    }

    /// <summary>
    /// Debounce shared by save, resume and close: each sets it, then clears it 1 second later (1000
    /// * 0.001f) through PlayGameScene.CallActionDelay.
    /// </summary>
    bool isLock = false;
    public void OnSaveClicked()
    {
        if (isLock)
        {
            return;
        }

        // While a save sync is running, any open loading dialogs are finished, the sync callbacks
        // are registered, and a loading dialog without buttons is shown; the save itself waits
        // until _OnSaveSyncSuccess calls this method again.
        if (AccountManager.Instance.IsSaveSyncing)
        {
            if (GameManager.mLoadingDialog != null)
            {
                GameManager.mLoadingDialog.FinishedLoading(String.Empty);
                GameManager.mLoadingDialog = null;
            }

            if (dialogLoading != null)
            {
                dialogLoading.FinishedLoading(String.Empty);
            }

            AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail, 15);
            dialogLoading = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING"), null);
            dialogLoading.SetActiveButton(false);
            return;
        }

        isLock = true;
        if (onSaveButtonClicked != null)
        {
            onSaveButtonClicked(this.gameObject);
        }

        gameManager.PlayGameScene.SaveAndCloseWhenCompleted();

        gameManager.PlayGameScene.CallActionDelay(() =>
            {
                isLock = false;
            }, 1000 * 0.001f);
    }

    public void OnResumeClicked()
    {
        // The banner is hidden before the lock check, so it goes away even when the click is
        // ignored.
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }
        if (isLock)
        {
            return;
        }

        isLock = true;
        OnCloseClicked("false");
        if (onResumeButtonClicked != null)
        {
            onResumeButtonClicked(this.gameObject);
        }

        gameManager.PlayGameScene.CallActionDelay(() =>
            {
                isLock = false;
            }, 1000 * 0.001f);


    }

    public void CloseDialog()
    {
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }
        if (isLock)
        {
            return;
        }

        isLock = true;
        OnCloseClicked("false");

        gameManager.PlayGameScene.CallActionDelay(() =>
            {
                isLock = false;
            }, 1000 * 0.001f);
    }
    public void OnShareClicked(bool isConnected)
    {
        // When offline, this stores itself as NetworkManager's retry callback and shows the
        // sign-in-required dialog; the open sound plays whether or not the share ran.
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnShareClicked;
            gameManager.CreateNoInternetSignInRequiredDialog(new System.Action<string>(NetworkManager.Instance.OnConnectionRetry), null, "SignInFB", true);
        }
        else if (onShareButtonClicked != null)
        {
            onShareButtonClicked(this.gameObject);
        }

        if (gameManager.SOUND_ENABLE)
        {
            this.AudioController.PlaySfx(SFX_ID.OPEN);
        }
    }

    public void OnOptionsClicked()
    {
        if (onOptionsButtonClicked != null)
        {
            onOptionsButtonClicked(this.gameObject);
        }
    }

    public void OnRewardButtonClicked(string data = null)
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            // The no-internet dialog gets this method as its retry action; the string parameter
            // lets it fit Action<string>.
            gameManager.CreateNoInternetDialog(string.Empty, new System.Action<string>(OnRewardButtonClicked));
        }
        else
        {
            this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogRewards, string.Empty);
        }
    }

    private void _OnClickTryAgainSync(string data)
    {
        OnSaveClicked();
    }

    private void _ShowDialogSave(string data)
    {
        // Clearing IsSaveSyncing first means a later OnSaveClicked skips the syncing wait; the
        // opened save dialog cannot be closed indirectly.
        AccountManager.Instance.IsSaveSyncing = false;
        DialogSaveLoad dialog = (DialogSaveLoad)this.gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSave, "save");
        dialog.CanBeClosedIndirectly = false;
    }

    DialogLoading dialogLoading;
    private void _OnSaveSyncSuccess()
    {
        // Finishes the syncing dialog, then re-runs OnSaveClicked, which saves once IsSaveSyncing
        // reads false.
        PhoenixDebug.Log("SAVELOAD", "_OnSaveSyncSuccess " + dialogLoading);

        dialogLoading.FinishedLoading(null);
        dialogLoading = null;

        OnSaveClicked();
    }
    private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
    {
        PhoenixDebug.Log("SAVELOAD", "_OnSaveSyncFail " + dialogLoading);
        dialogLoading.FinishedLoading(null);
        dialogLoading = null;

        string messageButton1 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");
        string messageButton2 = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CONTINUE");

        // Both error kinds offer the same choice: Try Again re-runs OnSaveClicked and Continue
        // opens the save dialog. Only the title and content keys differ.
        if (error == AccountManager.ESaveSyncingError.TIMEOUT)
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");
            gameManager.CreateYesNoDialog(string.Empty, title, content, messageButton1, messageButton2, _OnClickTryAgainSync, _ShowDialogSave);
        }
        else
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");
            gameManager.CreateYesNoDialog(string.Empty, title, content, messageButton1, messageButton2, _OnClickTryAgainSync, _ShowDialogSave);
        }
    }
    #endregion UI event handlers
}
