using UnityEngine;
using Xunit;

public class CheatTests : GameTest
{
    const uint STATE = 0xFFFC02, LIVES = 0xFFEF82, CHARACTER = 0xFFEF0C;

    DialogRewards Rewards()
    {
        Pause().OnRewardButtonClicked();
        return Top<DialogRewards>();
    }

    [Fact]
    public void AnExtraLifeIsGivenAfterTheConfirmationAndTheVideo()
    {
        Play();
        Emulator.SetValueAtAddress(LIVES, 2, true);
        Rewards().OnFirstCheatClicked();
        Assert.Equal("Life", Top().data);
        Top<DialogYesNo>().OnYesClicked();
        Assert.True(Ads.rewardedVideo.activeSelf);
        Wait(3);

        Assert.Equal(3, Emulator.GetValueAtAddress(LIVES, true));
        Assert.True(GameSave.Instance.CheatEnabled);
        Assert.Equal("You now have 4 lives.", Top<DialogConfirmation>().content.text);
    }

    [Fact]
    public void AnExtraLifeNeedsRoomUnderTheCapThePlayStateAndTheInternet()
    {
        Play();
        // A stored 4 is refused as the maximum; a stored 3 passes that check, but STATE 0 is then
        // refused as outside the action.
        Emulator.SetValueAtAddress(LIVES, 4, true);
        DialogRewards rewards = Rewards();
        rewards.OnFirstCheatClicked();
        Assert.Equal("You have the most lives.", Top<DialogConfirmation>().content.text);

        Emulator.SetValueAtAddress(LIVES, 3, true);
        Emulator.SetValueAtAddress(STATE, 0, true);
        rewards.OnFirstCheatClicked();
        Assert.Equal("Only during the action.", Top<DialogConfirmation>().content.text);

        Emulator.SetValueAtAddress(STATE, 0x8014, true);
        rewards.OnFirstCheatClicked();
        // Offline, Yes does not grant the life, and a DialogYesNo with "Life" stays on top; back
        // online, one Yes on it takes the lives from 3 to 4.
        Online(false);
        Top<DialogYesNo>().OnYesClicked();
        Assert.Equal("Life", Top<DialogYesNo>().data);
        Online(true);
        Top<DialogYesNo>().OnYesClicked();
        Wait(3);
        Assert.Equal(4, Emulator.GetValueAtAddress(LIVES, true));
    }

    [Fact]
    public void TheCharacterSwitchWritesTheChosenCharacterAndClosesTheDialogs()
    {
        Play();
        Emulator.SetValueAtAddress(CHARACTER, 4, true);
        Rewards().OnSecondCheatClicked();
        DialogCharacterSwitch dialog = Top<DialogCharacterSwitch>();
        Assert.Equal("Switch character|Max|Axel|Skate", Texts(dialog));

        // With character 4 stored, the list is Max, Axel, Skate; choosing entry 3, Skate, and
        // confirming the video must store 6.
        dialog.OnCharacterSelected(3);
        Assert.Equal("Watch a video to play as Skate?", Top<DialogYesNo>().content.text);
        Top<DialogYesNo>().OnYesClicked();
        Wait(3);
        Assert.Equal(6, Emulator.GetValueAtAddress(CHARACTER, true));
        Assert.Equal("You now play as Skate.", Top<DialogConfirmation>().content.text);

        Top().OnCloseClicked(null);
        Assert.Null(Top());
        Assert.False(Emulator.isPaused);
    }

    [Fact]
    public void OneInterstitialShowsAtEachRoundEndWhileOnline()
    {
        // With STATE 0, the interstitial must appear between 2.9 and 3.1 seconds of game time,
        // pause the emulator, then close after its 3 seconds and resume it.
        Play(0);
        Wait(2.9f);
        Assert.False(Ads.interstitial.activeSelf);
        Wait(0.2f);
        Assert.True(Ads.interstitial.activeSelf);
        Assert.True(Emulator.isPaused);
        Assert.True(game.PlayGameScene.cheat.IsAlreadyShowInterstitialAdsOnEndLevel());
        Wait(3);
        Assert.False(Ads.interstitial.activeSelf);
        Assert.False(Emulator.isPaused);

        // It shows once: it does not come back while STATE stays 0, and the flag clears only after
        // STATE returns to 0x8014. Even then, none shows offline or once no-ads is paid for this
        // game.
        Wait(2);
        Assert.False(Ads.interstitial.activeSelf);
        Emulator.SetValueAtAddress(STATE, 0x8014, true);
        Wait(1);
        Assert.False(game.PlayGameScene.cheat.IsAlreadyShowInterstitialAdsOnEndLevel());
        Online(false);
        Emulator.SetValueAtAddress(STATE, 0, true);
        Wait(2);
        Assert.False(Ads.interstitial.activeSelf);

        Online(true);
        sdk.paidNoAds.Add(GameConfigs.indexGame);
        Emulator.SetValueAtAddress(STATE, 0x8014, true);
        Wait(1);
        Emulator.SetValueAtAddress(STATE, 0, true);
        Wait(2);
        Assert.False(Ads.interstitial.activeSelf);
        Assert.False(Emulator.isPaused);
    }

    [Fact]
    public void TheCheatReadsThePlayStateAndTheNextMode()
    {
        Play(0x8013);
        var cheat = (StreetsOfRage2Cheat)game.PlayGameScene.cheat;
        // STATE 0x8013 must read as not playing; 0x8014 with 0x14 in the word at 0xFFFC00 reads as
        // playing, and ShowNextMode flips with it.
        Assert.False(cheat.IsInGamePlayState(false));
        Assert.False(cheat.ShowNextMode());

        Emulator.SetValueAtAddress(STATE, 0x8014, true);
        Emulator.SetValueAtAddress(0xFFFC00, 0x14, true);
        Assert.True(cheat.IsInGamePlayState(false));
        Assert.True(cheat.ShowNextMode());
    }
}

public class FirstGameCheatTests : GameTest
{
    public FirstGameCheatTests() : base(0)
    {
    }

    [Fact]
    public void TheFirstGameHasTheBaseCheatsAndTheRewardsDialogRunsThem()
    {
        // Game index 0 gets StreetsOfRageCheat, whose second cheat only logs "no second cheat" and
        // leaves the rewards dialog on top.
        Play();
        Pause().OnRewardButtonClicked();
        Top<DialogRewards>().OnFirstCheatClicked();
        Top<DialogRewards>().OnSecondCheatClicked();

        Assert.IsType<StreetsOfRageCheat>(game.PlayGameScene.cheat);
        Assert.Contains("no second cheat", log.ToString());
        Assert.IsType<DialogRewards>(Top());
    }
}
