/*
 * Tests start a game with Play, open the pause dialog with Pause and check what each of its
 * buttons leads to: leaderboard reporting, resume, cloud-save syncing with its error and timeout
 * dialogs, main menu, share, options and rewards. Other tests cover the banner ad, the online
 * multiplayer countdown, small-screen layout and the tutorial on the first pause. Time is advanced
 * with Wait and the connection is switched with Online, so each case can set up offline or
 * slow-service states before clicking.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseMenuTests : GameTest
{
    [Fact]
    public void StartsAndOpensThePauseMenuFromThePlayScene()
    {
        Play();
        DialogPause pause = Pause(false);

        // Opening the pause dialog pauses the emulator.
        Assert.True(Emulator.isPaused);
        Assert.Equal("Paused|Resume|Save|Main menu|Share|Options|Rewards", Texts(pause));
    }

    [Fact]
    public void ReportsTheHighScoreOnlyWhenSignedInAboveZeroAndWithoutCheats()
    {
        Play();
        var leaderboard = game.GetComponent<ServicesManager>().leaderboard;
        // Neither this pause, before the score is set, nor the next one with cheats on may add a
        // leaderboard entry.
        Pause().CloseDialog();
        Emulator.SetValueAtAddress(GameConfigs.HIGH_SCORE_ADDRESS, 700, true);
        GameSave.Instance.CheatEnabled = true;
        Pause().CloseDialog();
        Assert.Empty(leaderboard);

        GameSave.Instance.CheatEnabled = false;
        Pause().CloseDialog();
        // With cheats off the next pause reports the stored 700 as the single entry, and opening
        // and closing log analytics events.
        Assert.Equal(700, leaderboard.Values.Single());
        Assert.Contains("Analytics: PauseMenuOpen", log.ToString());
        Assert.Contains("Analytics: PauseMenuClose", log.ToString());
    }

    [Fact]
    public void ResumeClosesTheMenuAndRunsTheGameOnceWithinASecond()
    {
        Play();
        DialogPause pause = Pause();
        int resumed = 0;
        pause.onResumeButtonClicked += sender => resumed++;

        pause.OnResumeClicked();
        // The second click comes right after the first and must not fire the resume event again,
        // so the counter stays at 1.
        pause.OnResumeClicked();

        Assert.Equal(1, resumed);
        Assert.Null(Top());
        Assert.False(Emulator.isPaused);
    }

    [Fact]
    public void SaveSyncsTheStateAndWaitsForARunningSync()
    {
        Play();
        // With no sync running, save closes the menu and the game runs again.
        Pause().OnSaveClicked();
        Assert.Null(Top());
        Assert.False(Emulator.isPaused);

        // The first save's sync is still running, so a loading dialog waits; after Wait(2) it
        // closes, the cloud save matches the emulator state and a new sync is in progress.
        Pause().OnSaveClicked();
        Assert.Equal("Your last save is syncing...", Texts(Top<DialogLoading>()));
        Wait(2);
        Assert.Null(Top());
        Assert.Equal(Emulator.saveState, sdk.cloudSave);
        Assert.True(AccountManager.Instance.IsSaveSyncing);
    }

    [Fact]
    public void ASyncErrorOffersTryAgainAndContinueToTheSaveDialog()
    {
        Play();
        Online(false);
        Pause().OnSaveClicked();
        // Offline, the second save waits on a sync that fails, which after Wait(2) shows a dialog
        // with Try again and Continue.
        Pause().OnSaveClicked();
        Wait(2);

        Assert.StartsWith("Sync failed|Your last save could not sync.|Try again|Continue", Texts(Top()));
        // Try again closes the dialog and starts another sync.
        Top<DialogYesNo>().OnYesClicked();
        Assert.Null(Top());
        Assert.True(AccountManager.Instance.IsSaveSyncing);
        Pause().OnSaveClicked();
        Wait(2);
        // Continue opens the save dialog in "save" mode, which cannot be closed indirectly.
        Top<DialogYesNo>().OnNoClicked();
        DialogSaveLoad save = Top<DialogSaveLoad>();
        Assert.Equal("save", save.data);
        Assert.False(save.CanBeClosedIndirectly);

        Online(true);
        // Back online, saving from that dialog closes it and resumes the game.
        save.OnSaveClicked();
        Assert.Null(Top());
        Assert.False(Emulator.isPaused);
    }

    [Fact]
    public void ASyncStillRunningAfter15SecondsTimesOut()
    {
        // A 20-second upload outlasts the 15-second limit: at 14.9 s the loading dialog remains,
        // and at 15.1 s it gives way to the slow-sync dialog.
        sdk.uploadSeconds = 20;
        Play();
        Pause().OnSaveClicked();
        Pause().OnSaveClicked();
        Wait(14.9f);
        Assert.IsType<DialogLoading>(Top());

        Wait(0.2f);
        Assert.StartsWith("Sync is slow|", Texts(Top<DialogYesNo>()));
    }

    [Fact]
    public void MainMenuStopsTheGame()
    {
        Play();
        Pause().OnMainClicked();

        Assert.Null(Top());
        Assert.True(game.MainMenuScene.gameObject.activeSelf);
        Assert.False(game.PlayGameScene.gameObject.activeSelf);
        // Main menu closes every dialog, swaps the scenes back and stops the emulator.
        Assert.False(Emulator.isRunning);
    }

    [Fact]
    public void ShareNeedsTheInternetAndRetriesUntilOnline()
    {
        Play();
        Emulator.SetValueAtAddress(GameConfigs.HIGH_SCORE_ADDRESS, 42, true);
        DialogPause pause = Pause();
        Online(false);
        // Offline, share asks to sign in; accepting leads to a dialog saying the internet is
        // needed.
        pause.OnShareClicked(false);
        Top<DialogYesNo>().OnYesClicked();
        Assert.Equal("Signing in needs the internet.", Top<DialogYesNo>().content.text);

        Online(true);
        // Online, the retry shares the stored score 42, logs the sound opening and leaves the same
        // pause dialog on top.
        Top<DialogYesNo>().OnYesClicked();
        Assert.Contains("Share: high score 42", log.ToString());
        Assert.Contains("Sound: OPEN", log.ToString());
        Assert.Same(pause, Top());
    }

    [Fact]
    public void OptionsOpenTheSoundSetting()
    {
        Play();
        Pause().OnOptionsClicked();
        Top<DialogOptions>().OnSoundClicked();
        // After sound is turned off, sharing must not log the sound opening, and the options
        // dialog's label shows the new setting.
        Pause().OnShareClicked(true);

        Assert.False(game.SOUND_ENABLE);
        Assert.Equal("Options|Sound: off", Texts(game.DIALOG_OPENER.openDialogs[1]));
        Assert.DoesNotContain("Sound: OPEN", log.ToString());
    }

    [Fact]
    public void RewardsNeedTheInternetAndRetry()
    {
        Play();
        Online(false);
        Pause().OnRewardButtonClicked();
        Top<DialogYesNo>().OnYesClicked();
        // Offline, Yes on the rewards prompt leaves a prompt on top; online, it opens the rewards
        // dialog.
        Assert.IsType<DialogYesNo>(Top());

        Online(true);
        Top<DialogYesNo>().OnYesClicked();
        Assert.IsType<DialogRewards>(Top());
    }

    [Fact]
    public void TheBannerShowsOnlineWithAdsRefreshesEveryTenSecondsAndHidesOnResume()
    {
        Play();
        // The first pause is closed at once, so the timing below is measured on the second one.
        Pause().CloseDialog();
        DialogPause pause = Pause();
        Wait(0.2f);
        // The banner is still hidden at 0.2 s and shown by 0.4 s; after 11 s more the log must
        // show a banner load.
        Assert.False(Ads.banner.activeSelf);
        Wait(0.2f);
        Assert.True(Ads.banner.activeSelf);
        Wait(11);
        Assert.Contains("Ads: banner 0 loading", log.ToString());

        pause.OnResumeClicked();
        Assert.False(Ads.banner.activeSelf);
        // Resume hides the banner; when offline, or with the game in the no-ads list, a new pause
        // shows none within a second.
        Online(false);
        Pause();
        Wait(1);
        Assert.False(Ads.banner.activeSelf);

        Online(true);
        sdk.paidNoAds.Add(GameConfigs.indexGame);
        Top().OnCloseClicked(null);
        Pause();
        Wait(1);
        Assert.False(Ads.banner.activeSelf);
    }

    [Fact]
    public void OnlineMultiplayerCountsDownAndHidesSaveAndRewards()
    {
        game.ModePlay = GameManager.PlayingMode.Multiplayer_Online;
        Play();
        DialogPause pause = Pause(false);
        TutorialFlow.Instance.OnHintClicked();
        // The tutorial is dismissed first; the Unity object's bool test is false once it is gone.
        Assert.False(TutorialFlow.Instance);

        Assert.False(pause.obSaveGame.activeSelf);
        Assert.False(pause.btnRewards.activeSelf);
        // The countdown starts at 60 s; a real 1.1 s sleep plus one Wait(0) moves it to 59 s.
        Assert.EndsWith("(-60s)</color>", pause.txtTimeOut.GetComponent<Text>().text);
        System.Threading.Thread.Sleep(1100);
        Wait(0);
        Assert.EndsWith("(-59s)</color>", pause.txtTimeOut.GetComponent<Text>().text);
    }

    [Fact]
    public void ASmallDisplayShrinksTheButtons()
    {
        // A 600-pixel-high display gives 192-wide grid cells, the grid at y -25 and each label at
        // y 20.
        Screen.currentResolution.height = 600;
        Play();
        Transform buttons = Pause().transform.Find("Buttons");

        Assert.Equal(192, buttons.GetComponent<GridLayoutGroup>().cellSize.x, 3);
        Assert.Equal(-25, buttons.localPosition.y);
        Assert.All(buttons, b => Assert.Equal(20, b.Find("Label").localPosition.y));
    }

    [Fact]
    public void TheFirstPauseRunsTheTutorialThenShowsTheBanner()
    {
        Play();
        Pause(false);
        Text hint = TutorialFlow.Instance.hint;
        Assert.Equal("btnOption: Change the sound here.", hint.text);
        TutorialFlow.Instance.OnHintClicked();
        Assert.Equal("btnRewards: Get rewards here.", hint.text);
        // While the tutorial is still showing hints, the banner stays hidden even after a second.
        Wait(1);
        Assert.False(Ads.banner.activeSelf);

        TutorialFlow.Instance.OnHintClicked();
        // The last hint returns navigation to the pause dialog and removes the tutorial; the
        // banner appears 0.3 s later.
        Assert.Equal("DialogPause(Clone)", ControlNavigationHandler.Instance.stateName);
        Wait(0.3f);
        Assert.True(Ads.banner.activeSelf);
        Assert.False(TutorialFlow.Instance);
    }
}
