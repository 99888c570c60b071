/*
 * Builds the whole object graph in one call: a root core holding the managers, inactive dialog
 * templates, and the menu and play scenes. It activates the core and the menu last. The helpers
 * fix the object names and child layout that the scripts, and the example's clicking and screen
 * printing, look up, such as a button's "Label" child or a multiplayer button's inner "Btn"
 * object.
 */
using System.Collections.Generic;
using System.Linq;
using CaldeZa;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the game's scenes and prefabs in code and wires every field the scripts use.
/// Each dialog prefab is an inactive template; art and sounds are blank placeholders.
/// </summary>
public static class GameCore
{
    public static GameManager Create()
    {
        // The core starts inactive, so the Awake of each added component, which sets the static
        // Instance fields, waits until every field here is wired and the core is activated below.
        GameObject core = Child(null, "GameCore(Clone)", false);
        GameManager game = core.AddComponent<GameManager>();
        game.DIALOG_OPENER = core.AddComponent<DialogOpener>();
        game.DIALOG_OPENER.gameManager = game;
        AdsManager ads = core.AddComponent<AdsManager>();
        ads.banner = Child(core, "Banner", false);
        ads.interstitial = Child(core, "Interstitial", false);
        ads.rewardedVideo = Child(core, "RewardedVideo", false);
        core.AddComponent<AnalyticsManager>();
        core.AddComponent<ServicesManager>();
        core.AddComponent<AccountManager>().sdk = core.AddComponent<PhoenixSDK>();
        core.AddComponent<NetworkManager>();
        core.AddComponent<MultiplayerManager>();
        core.AddComponent<GameSave>();
        core.AddComponent<ControlNavigationHandler>();
        AudioController audio = core.AddComponent<AudioController>();
        audio.source = core.AddComponent<AudioSource>();
        // The clip order must follow SFX_ID, because PlaySfx indexes clips by the enum value: OPEN
        // is 0 and CLOSE is 1.
        audio.clips = new[] { new AudioClip { name = "OPEN" }, new AudioClip { name = "CLOSE" } };
        TutorialFlow tutorial = Child(core, "TutorialFlow").AddComponent<TutorialFlow>();
        tutorial.hint = Label(tutorial.gameObject, "Hint");
        // GameObject.Find skips inactive objects, so the example prints no hint line until the
        // hint is shown.
        tutorial.hint.gameObject.SetActive(false);

        // Each template stays inactive. OpenDialog instantiates a copy and activates only that
        // copy, so opened dialogs leave the template unchanged.
        DialogConfirmation confirmation = game.prefabDialogConfirmation = Dialog<DialogConfirmation>("DialogConfirmation");
        confirmation.title = Label(confirmation.gameObject, "Title");
        confirmation.content = Label(confirmation.gameObject, "Content");
        Button(confirmation.gameObject, "Ok", "_DIALOG_BUTTON_OK");

        DialogYesNo yesNo = game.prefabDialogYesNo = Dialog<DialogYesNo>("DialogYesNo");
        yesNo.title = Label(yesNo.gameObject, "Title");
        yesNo.content = Label(yesNo.gameObject, "Content");
        // The yes and no labels get no key because CreateYesNoDialog sets their text on each
        // opening.
        yesNo.yesLabel = LabelOf(Button(yesNo.gameObject, "Yes", null));
        yesNo.noLabel = LabelOf(Button(yesNo.gameObject, "No", null));

        DialogLoading loading = game.prefabDialogLoading = Dialog<DialogLoading>("DialogLoading");
        loading.message = Label(loading.gameObject, "Message");
        loading.cancelButton = Button(loading.gameObject, "Cancel", "_DIALOG_BUTTON_CANCEL");

        // The save and rewards templates are kept only in the pause template's fields, which are
        // set below.
        DialogSaveLoad save = Dialog<DialogSaveLoad>("DialogSaveLoad", "_DIALOG_SAVE_TITLE");
        Button(save.gameObject, "Save", "_DIALOG_SAVE_BUTTON");

        DialogRewards rewards = Dialog<DialogRewards>("DialogRewards", "_DIALOG_REWARDS_TITLE");
        Button(rewards.gameObject, "FirstCheat", "_DIALOG_REWARDS_FIRST");
        Button(rewards.gameObject, "SecondCheat", "_DIALOG_REWARDS_SECOND");

        DialogOptions options = Dialog<DialogOptions>("DialogOptions", "_DIALOG_OPTIONS_TITLE");
        options.soundLabel = LabelOf(Button(options.gameObject, "Sound", null));

        DialogCharacterSwitch characterSwitch = Dialog<DialogCharacterSwitch>("DialogCharacterSwitch", "_SOR2_CHEAT_SWITCH_CHARACTER_TITLE");
        // Each name gives a button object and its key, the fixed prefix plus the name, and the
        // array keeps the order of the names.
        characterSwitch.characterButtons = new[] { "MAX", "AXEL", "BLAZE", "SKATE" }
            .Select(c => Button(characterSwitch.gameObject, c, "_SOR2_CHEAT_CHARACTER_" + c).GetComponent<Button>()).ToArray();

        DialogPause pause = Dialog<DialogPause>("DialogPause", "_DIALOG_PAUSE_TITLE");
        pause.txtTimeOut = Label(pause.gameObject, "txtTimeOut").gameObject;
        GameObject buttons = Child(pause.gameObject, "Buttons");
        buttons.AddComponent<GridLayoutGroup>().cellSize = new Vector2(240, 100);
        Button(buttons, "Resume", "_DIALOG_PAUSE_RESUME");
        // Resume and Main are kept in no field and are reached only by name.
        pause.obSaveGame = Button(buttons, "obSaveGame", "_DIALOG_PAUSE_SAVE");
        Button(buttons, "Main", "_DIALOG_PAUSE_MAIN");
        pause.shareButton = Button(buttons, "shareButton", "_DIALOG_PAUSE_SHARE");
        pause.btnOption = Button(buttons, "btnOption", "_DIALOG_PAUSE_OPTIONS");
        pause.btnRewards = Button(buttons, "btnRewards", "_DIALOG_PAUSE_REWARDS");
        pause.prefabDialogSave = save;
        pause.prefabDialogRewards = rewards;

        DialogMultiplayer multiplayer = Dialog<DialogMultiplayer>("DialogMultiplayer", "_MULTI_TITLE");
        // These fields hold the outer holder, not the inner Btn object that the button designs
        // name.
        multiplayer.QuickButton = MultiplayerButton(multiplayer, "QuickButton", "BtnQuick");
        multiplayer.CreateButton = MultiplayerButton(multiplayer, "CreateButton", "BtnCreate");
        multiplayer.JoinButton = MultiplayerButton(multiplayer, "JoinButton", "BtnJoin");
        multiplayer.LoadingObject = Label(multiplayer.gameObject, "LoadingObject", "_MULTI_CONNECTING").gameObject;
        // The connecting label starts hidden.
        multiplayer.LoadingObject.SetActive(false);
        multiplayer.OnlineMultiplayerButtonDesignList = ButtonDesigns("ONLINE", "QUICK", "CREATE", "JOIN");
        multiplayer.LocalMultiplayerButtonDesignList = ButtonDesigns("LOCAL", "CREATE", "JOIN");
        // Create/join and quick-join are plain base dialogs, so they show only their title and
        // opening data.
        multiplayer.prefabDialogCreateJoin = Dialog<BaseGameDialog>("DialogCreateJoin", "_MULTI_CREATE_JOIN_TITLE");
        multiplayer.prefabDialogQuickJoinRoom = Dialog<BaseGameDialog>("DialogQuickJoinRoom", "_MULTI_QUICK_JOIN_TITLE");

        DialogMutiplayerTypeSelection typeSelection = Dialog<DialogMutiplayerTypeSelection>("DialogMutiplayerTypeSelection", "_MULTI_TYPE_TITLE");
        typeSelection.OnlineMulButton = Button(typeSelection.gameObject, "OnlineMulButton", "_MULTI_TYPE_ONLINE");
        typeSelection.LocalMulButton = Button(typeSelection.gameObject, "LocalMulButton", "_MULTI_TYPE_LOCAL");
        typeSelection.prefabDialogMultiplayer = multiplayer;

        GameObject menu = Child(null, "MainMenu", false);
        game.MainMenuScene = menu.AddComponent<MainMenuScene>();
        game.MainMenuScene.gameManager = game;
        game.MainMenuScene.prefabDialogMutiplayerTypeSelection = typeSelection;

        // PlayGame stays inactive until the menu's StartPhoenix activates it. Its PhoenixManager
        // is the emulator that the example reads and writes.
        PlayGameScene play = game.PlayGameScene = Child(null, "PlayGame", false).AddComponent<PlayGameScene>();
        play.gameManager = game;
        play.phoenixManager = play.gameObject.AddComponent<PhoenixManager>();
        play.prefabDialogPause = pause;
        play.prefabDialogOptions = options;
        play.cheatManager = play.gameObject.AddComponent<CheatManager>();
        play.cheatManager.adsManager = ads;
        play.cheatManager.playGameScene = play;
        play.cheatManager.prefabDialogCharacterSwitch = characterSwitch;

        // The core goes first, so its managers set their Instance fields before any menu script
        // runs.
        core.SetActive(true);
        menu.SetActive(true);
        return game;
    }

    /// <summary>
    /// A null parent makes a scene root. The active argument sets only the object's own flag, so a
    /// child of an inactive template stays hidden until the template itself is activated.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.SetActive(active);
        child.transform.parent = parent?.transform;
        return child;
    }

    /// <summary>
    /// A null key leaves the text null. Otherwise the text is the localized string, or the key
    /// itself when no string is defined for it.
    /// </summary>
    static Text Label(GameObject parent, string name, string key = null)
    {
        Text label = Child(parent, name).AddComponent<Text>();
        label.text = key == null ? null : MyLocalizationManager.LoadKey(key);
        return label;
    }

    /// <summary>
    /// Depends on Button naming its text child "Label"; if that child is missing, this line throws.
    /// </summary>
    static Text LabelOf(GameObject button) => button.transform.Find("Label").GetComponent<Text>();

    static GameObject Button(GameObject parent, string name, string key)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Button>();
        Label(button, "Label", key);
        return button;
    }

    static T Dialog<T>(string name, string titleKey = null) where T : BaseGameDialog, new()
    {
        T dialog = Child(null, name, false).AddComponent<T>();
        if (titleKey != null)
        {
            Label(dialog.gameObject, "Title", titleKey);
        }
        return dialog;
    }

    /// <summary>
    /// Shapes the holder, then under it the Btn object with an Image, an inner "Image" child and an
    /// empty "Label".
    /// </summary>
    static GameObject MultiplayerButton(DialogMultiplayer dialog, string name, string buttonName)
    {
        GameObject holder = Child(dialog.gameObject, name);
        GameObject button = Child(holder, buttonName);
        button.AddComponent<Image>();
        Child(button, "Image").AddComponent<Image>();
        Label(button, "Label");
        return holder;
    }

    /// <summary>
    /// Turns each button word into a design. Mode "ONLINE" with "QUICK" gives BtnName "BtnQuick",
    /// which matches the inner object from MultiplayerButton, Textid "_MULTI_ONLINE_QUICK", and
    /// sprites "ONLINEQUICKBackground" and "ONLINEQUICKImage".
    /// </summary>
    static List<DialogMultiplayer.ButtonDesign> ButtonDesigns(string mode, params string[] buttons) =>
        buttons.Select(b => new DialogMultiplayer.ButtonDesign
        {
            BtnName = "Btn" + b[0] + b.Substring(1).ToLower(),
            Textid = "_MULTI_" + mode + "_" + b,
            Background = new Sprite { name = mode + b + "Background" },
            Image = new Sprite { name = mode + b + "Image" }
        }).ToList();
}
