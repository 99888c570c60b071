/*
 * Reads and writes emulated game memory through the PhoenixManager to offer two ad-gated cheats:
 * raising the life counter and swapping the played character. Each cheat first checks the
 * game-state word, then opens a yes/no dialog; a yes shows a rewarded video whose reward callback
 * does the memory write and clears itself. A separate coroutine polls the same state word once a
 * second and offers one interstitial per round end. Until Initialise supplies the managers, the
 * cheats and the poll do nothing.
 */
using System.Collections;
using MyClasses;
using UnityEngine;

public class StreetsOfRage2Cheat : Cheat
{
	/// <summary>
	/// The play check and the round-end poll both read this one word: STATE_GAME_PLAY means
	/// gameplay, and STATE_ROUND_END triggers the end-of-level interstitial.
	/// </summary>
	const uint GAME_STATE_ADDRESS = 0xFFFC02;
	const int STATE_GAME_LAUNCH = 0x0;
	const int STATE_GAME_PLAY = 0x8014;
	const int STATE_ROUND_END = 0x0;

	const uint NEXT_MODE_ADDRESS = 0xFFFC00; //16776192
	const int NEXT_MODE_GAME = 0x14;

	const uint CHARACTER_ADDRESS = 0xFFEF0C;

	const uint GAME_ROUND_ADDRESS = 0x000000;

	//What value stand for last round
	const int LAST_ROUND_VALUE = 0x0;

	const uint MORE_LIFE_ADDRESS = 0xFFEF82;

	//Refers to the variable in game controller that increases life count
	const int MORE_LIFE_CAP = 5; //0x5
	const int MORE_LIFE_INCREMENT = 1; //0x1

	/// <summary>
	/// _shouldShowAds is a one-shot request set by the poll; _IsAlreadyShowAdsForThisLevel latches
	/// after one attempt and resets only when the state word leaves the round-end value, so a long
	/// end screen gets a single ad.
	/// </summary>
	bool _shouldShowAds = false; 
	bool _IsAlreadyShowAdsForThisLevel;

	//Character Value, in HEX: 0x0000, 0x0002, 0x0004, 0x0006 for MAX, AXEL, BLAZE, SKATE
	int[] characterValues = new int[] { 0x0, 0x2, 0x4, 0x6 };
	/// <summary>
	/// Indexed in parallel with characterValues; the dialog's button id indexes both arrays.
	/// </summary>
	string[] characterNameKeys = new string[] { "_SOR2_CHEAT_CHARACTER_MAX", "_SOR2_CHEAT_CHARACTER_AXEL", "_SOR2_CHEAT_CHARACTER_BLAZE", "_SOR2_CHEAT_CHARACTER_SKATE" };

	public PhoenixManager _PhoenixManager;
	public AdsManager _AdsManager;

	public GameManager gameManager;
	public DialogCharacterSwitch dialogCharacterSwitch;

	Coroutine CoroutineShowInterstitialAdsOnEndLevel;
	Coroutine CoroutineEasyLevelOnLaunchGame;

	public CheatManager cheatManager;

	int currentNumberOfLives;
	int currentNumberOfSpecialAttacks;
	int currentNumberOfContinues;

	void OnEnable()
	{
		gameManager = GameObject.FindObjectOfType<GameManager>();
		// Registers this cheat with the scene so the scene can call back into it.
		gameManager.PlayGameScene.cheat = this;
	}

	public override void Initialise(AdsManager ads, PhoenixManager phoenixmanager)
	{
		_PhoenixManager = phoenixmanager;
		_AdsManager = ads;
	}

	void Update()
	{
	}

	//CORUTINES FOR SHOW INTERSTITIAL ADS

	public void StartEventShowInterstitialAdsOnEndLevel()
	{
		// The handle is kept so StopEventShowInterstitialAdsOnEndLevel can end the loop; only the
		// most recent handle is stored.
		CoroutineShowInterstitialAdsOnEndLevel = StartCoroutine(ShowInterstitialAdsOnEndLevel());
	}

	public void StopEventShowInterstitialAdsOnEndLevel()
	{
		StopCoroutine(CoroutineShowInterstitialAdsOnEndLevel);
	}

	IEnumerator ShowInterstitialAdsOnEndLevel()
	{
		// The first check waits three seconds, and later checks run once per second.
		yield return new WaitForSeconds(3);

		while (true)
		{
			if (_PhoenixManager != null)
			{
				if (_PhoenixManager.GetValueAtAddress(GAME_STATE_ADDRESS, true) == STATE_ROUND_END)
				{
					if (!_IsAlreadyShowAdsForThisLevel)
					{
						_shouldShowAds = true;
					}
				}
				else
				{
					_IsAlreadyShowAdsForThisLevel = false;
				}

				if (_shouldShowAds)
				{
					//CODE FOR SHOWING INTERSTITIAL
					if (NetworkManager.Instance.IsConnect && !AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
					{
						// The game is paused first; the dismissal handler clears itself, drops the
						// interrupted flag and resumes play.
						gameManager.PlayGameScene.InterruptGame();
						_AdsManager.onActionInterstitialDismissedEvent = delegate (string input)
						{
							_AdsManager.onActionInterstitialDismissedEvent = null;
							gameManager.PlayGameScene.isInterruptedByRewardVideo = false;
							gameManager.PlayGameScene.ReturnToGame(string.Empty);
						};

						if (_AdsManager.IsInterstitialLoaded)
						{
							PhoenixDebug.Log("ADS", "InGameAdsFeature INTERSTITIAL LOADED, START CALLING SHOW");
							_AdsManager.ShowInterstitial(null);
						}
						else
						{
							PhoenixDebug.Log("ADS", "InGameAdsFeature INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
							// With no cached interstitial, a load is requested instead of a show.
							_AdsManager.LoadInterstitial(true, true);
						}

						gameManager.PlayGameScene.isInterruptedByRewardVideo = true;
					}

					// The request is consumed and the round marked as handled even when no
					// connection or a no-ads purchase skipped the ad.
					_shouldShowAds = false;
					_IsAlreadyShowAdsForThisLevel = true;
				}
			}
			
			

			yield return new WaitForSeconds(1);
		}
	}

	public override bool IsAlreadyShowInterstitialAdsOnEndLevel()
	{
		return _IsAlreadyShowAdsForThisLevel;
	}

	#region Cheats

	public override void ApplyFirstCheat()
	{
		if (_PhoenixManager != null)
		{
			if (IsInGamePlayState(true))
			{
				// The raw counter is read, but the log and success text show it plus one, so a
				// stored 2 is reported as 3.
				currentNumberOfLives = _PhoenixManager.GetValueAtAddress(MORE_LIFE_ADDRESS, true);
				PhoenixDebug.Log("CURRENT LIVES: " + (currentNumberOfLives + MORE_LIFE_INCREMENT));

				if (currentNumberOfLives + MORE_LIFE_INCREMENT < MORE_LIFE_CAP)
				{
					// A yes leads to ShowRewardVideo with data "Life", which routes the reward to
					// AddLife.
					AskForAdWatchConfirmation("Life");
				}
				else
				{
					gameManager.CreateConfirmationDialog(string.Empty,
														 MyLocalizationManager.LoadKey("_DIALOG_REWARDS_ERROR"),
														 MyLocalizationManager.LoadKey("_DIALOG_REWARDS_REACHEDLIMIT"));
				}
			}
			else
			{
				gameManager.CreateConfirmationDialog(string.Empty,
													 MyLocalizationManager.LoadKey("_DIALOG_REWARDS_ERROR"),
													 MyLocalizationManager.LoadKey("_MORE_LIVES_ACTION_PHASE_REQUIRED"));
			}
		}
	}

	public override void ApplySecondCheat()
	{
		if (_PhoenixManager != null)
		{
			if (IsInGamePlayState(true))
			{
				ShowDialogCharacterSwitch();
			}
			else
			{
				// Outside gameplay the character cheat reuses the lives error message.
				gameManager.CreateConfirmationDialog(string.Empty,
													 MyLocalizationManager.LoadKey("_DIALOG_REWARDS_ERROR"),
													 MyLocalizationManager.LoadKey("_MORE_LIVES_ACTION_PHASE_REQUIRED"));
			}
		}
	}

	void AskForAdWatchConfirmation(string data = null)
	{
		string title = MyLocalizationManager.LoadKey("_DIALOG_IN_GAME_ADS_TITLE");
		string content = MyLocalizationManager.LoadKey("_DIALOG_IN_GAME_ADS_CONTENT");
		string yesText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
		string noText = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");

		// data is either "Life" or a character index as text; any other string reaches int.Parse,
		// and data must not be null.
		if (data.Equals("Life"))
		{
			content = MyLocalizationManager.LoadKey("_DIALOG_IN_GAME_ADS_CONTENT");
		}
		else
		{
			int id = int.Parse(data);
			content = string.Format(MyLocalizationManager.LoadKey("_SOR2_CHEAT_SWITCH_CHARACTER_CONFIRM"), MyLocalizationManager.LoadKey(characterNameKeys[id]));
		}
		

		// data travels through the dialog so ShowRewardVideo knows which cheat to reward.
		gameManager.CreateYesNoDialog(data, title, content, yesText, noText, ShowRewardVideo);
	}

	void ShowRewardVideo(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			// The no-internet dialog can retry by calling this method again with the same data.
			gameManager.CreateNoInternetDialog(data, ShowRewardVideo, null, this);
			return;
		}

		if (data.Equals("Life"))
		{
			// Each reward callback sets the event to null when it runs, so one video grants one
			// reward.
			_AdsManager.onActionRewardedVideoReceivedRewardEvent = AddLife;
		}
		else
		{
			_AdsManager.onActionRewardedVideoReceivedRewardEvent = SwitchToNextCharacter;
		}
		
		gameManager.PlayGameScene.isInterruptedByRewardVideo = true;

		_AdsManager.ShowRewardedVideoButtonClicked();
	}

	void AddLife(string data = null)
	{
		_AdsManager.onActionRewardedVideoReceivedRewardEvent = null;
		// Writes the value read in ApplyFirstCheat plus one rather than a fresh read, so the
		// counter ends at that earlier reading plus one.
		_PhoenixManager.SetValueAtAddress(MORE_LIFE_ADDRESS, (uint)(currentNumberOfLives + MORE_LIFE_INCREMENT), true);
		GameSave.Instance.CheatEnabled = true;
		string title = MyLocalizationManager.LoadKey("_DIALOG_REWARDS_SUCCESS");
		string content = string.Format(MyLocalizationManager.LoadKey("_DIALOG_REWARDS_MC_DONE"), _PhoenixManager.GetValueAtAddress(MORE_LIFE_ADDRESS, true) + MORE_LIFE_INCREMENT);
		gameManager.CreateConfirmationDialog(data, title, content);
	}

	//SOLUTION FOR CHARACTER SWITCH

	void ShowDialogCharacterSwitch()
	{
		// The current value is matched against characterValues to hide that character's button; if
		// no entry matches, every button stays visible.
		int currentValue = _PhoenixManager.GetValueAtAddress(CHARACTER_ADDRESS, true);
		DialogCharacterSwitch dialog = (DialogCharacterSwitch)gameManager.DIALOG_OPENER.OpenDialog(dialogCharacterSwitch);
		// Without this reference, button clicks could not reach SetNextSwitchedCharacter.
		dialog.cheat = this;

		for (int i = 0; i < characterValues.Length; i++)
		{
			if (characterValues[i] == currentValue)
			{
				dialog.SetCharacterButtonVisibility(i);
				break;
			}
		}
	}

	int nextCharacterID;
	public void SetNextSwitchedCharacter(int id)
	{
		// SwitchToNextCharacter reads the index from this field rather than from its argument.
		nextCharacterID = id;
		AskForAdWatchConfirmation(id.ToString());
	}

	void SwitchToNextCharacter(string data = null)
	{
		_AdsManager.onActionRewardedVideoReceivedRewardEvent = null;
		// Writes the table value for the stored index, so index 2 writes 0x4.
		_PhoenixManager.SetValueAtAddress(CHARACTER_ADDRESS, (uint)characterValues[nextCharacterID], true);
		GameSave.Instance.CheatEnabled = true;
		string title = MyLocalizationManager.LoadKey("_DIALOG_REWARDS_SUCCESS");
		string content = string.Format(MyLocalizationManager.LoadKey("_SOR2_CHEAT_SWITCH_CHARACTER_DONE"), MyLocalizationManager.LoadKey(characterNameKeys[nextCharacterID]));
		DialogConfirmation dialog = gameManager.CreateConfirmationDialog(data, title, content);
		dialog.ClosePreviousDialogs = true;
	}

	#endregion

	int lastFrameState;
	public bool IsInGamePlayState(bool log)
	{
		if (_PhoenixManager == null)
		{
			return false;
		}

		int value = _PhoenixManager.GetValueAtAddress(GAME_STATE_ADDRESS, true);
		bool isPlay = value == STATE_GAME_PLAY;
		// Logs when the word changed since the previous call or when log is true; lastFrameState
		// is updated on every call.
		if (value != lastFrameState || log)
		{
			PhoenixDebug.Log("Play State: " + isPlay + " val = " + _PhoenixManager.GetValueAtAddress(GAME_STATE_ADDRESS, true));
		}
		lastFrameState = value;
		return isPlay;
	}

	int lastFrameNextMode;
	public bool ShowNextMode()
	{
		if (_PhoenixManager == null)
		{
			return false;
		}

		int value = _PhoenixManager.GetValueAtAddress(NEXT_MODE_ADDRESS, true);
		bool isGame = value == NEXT_MODE_GAME;
		// Uses the same change-only logging with no forced log, and returns true only when the
		// word equals NEXT_MODE_GAME.
		if (value != lastFrameNextMode)
		{
			PhoenixDebug.Log("Next Mode is GAME?: " + isGame + " val = " + _PhoenixManager.GetValueAtAddress(NEXT_MODE_ADDRESS, true));
		}
		lastFrameNextMode = value;
		return isGame;
	}
}
