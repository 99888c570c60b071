/*
 * Drives the multiplayer menu for either online or local play, with the mode chosen by the string
 * passed to OnOpen. ReLoadUI restyles the quick, create and join buttons from the inspector design
 * list for the current mode. Local create calls a native library and opens the create/join dialog.
 * Online quick join and create instead go through an SDK lobby request, then subscribe
 * OnMultiEvent to MultiplayerManager, which logs in after connecting and then opens the next
 * dialog or starts the match. IsQuickJoin is set in the lobby success callback and read on login
 * success to pick which dialog follows.
 */
using CaldeZa;
using MyClasses;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Zenject;
using MultiplayerMSG = proto;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
public class DialogMultiplayer : BaseGameDialog
{

	/// <summary>
	/// Injected by Zenject; Start looks it up in the scene when injection left it null, so the
	/// click handlers expect Start to have run.
	/// </summary>
	[Zenject.Inject]
	CaldeZa.PhoenixSDK Sdk;

    enum DialogMultiplayerType
    {
        ONLINE,
        LOCAL,
        NONE
    }
    #region Public members
    /// <summary>
    /// One inspector entry per button: BtnName must be BtnQuick, BtnCreate or BtnJoin to be
    /// applied, Textid is a localization key, and the two sprites go to the button itself and its
    /// Image child.
    /// </summary>
    [Serializable]
    public struct ButtonDesign
    {
        public string BtnName;
        public string Textid;
        public Sprite Background;
        public Sprite Image;
    }
    #endregion Public members
    #region Private members
    private GameObject mCanvas;

    public BaseGameDialog prefabDialogCreateJoin;
    public BaseGameDialog prefabDialogQuickJoinRoom;
    /// <summary>
    /// Stays NONE until OnOpen sets it; ReLoadUI treats NONE like LOCAL through its default case.
    /// </summary>
    private DialogMultiplayerType multiplayerType = DialogMultiplayerType.NONE;

    public GameObject QuickButton;
    public GameObject CreateButton;
    public GameObject JoinButton;
    public GameObject LoadingObject;

    public List < ButtonDesign > OnlineMultiplayerButtonDesignList;
    public List < ButtonDesign > LocalMultiplayerButtonDesignList;
    private string filePath;
    private DialogLoading dialogSyncing;
    /// <summary>
    /// True from a successful quick-join lobby result until login success, a connection or login
    /// failure, or a quick-join request error.
    /// </summary>
    private bool IsQuickJoin;
    #endregion Private members

    /// <summary>
    /// Native entry points imported from jEnesisDX; the create call takes a host and port, and its
    /// UInt32 result is forwarded in the dialog data by OnCreateHostClicked.
    /// </summary>
    [DllImport("jEnesisDX")]
    private static extern System.UInt32 CreateServerJenesis(string host, System.UInt32 port);

    [DllImport("jEnesisDX")]
    private static extern void DestroyedClientServerJenesis();

    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        // Any data other than exactly "ONLINE", null included, selects LOCAL. The LOCAL branch
        // does not touch QuickButton; OnEnable is where it is hidden.
        if (data == "ONLINE")
        {
            this.multiplayerType = DialogMultiplayerType.ONLINE;
            QuickButton.SetActive(true);
            ReLoadUI();
        }
        else
        {
            this.multiplayerType = DialogMultiplayerType.LOCAL;
            ReLoadUI();
        }
    }

    private void ReLoadUI()
    {
        // Picks the design list for the mode, then for each entry finds the matching button under
        // its holder object and sets its background sprite, its Image child's sprite and its Label
        // text. Example: an entry with BtnName "BtnJoin" restyles JoinButton/BtnJoin, while an
        // entry with any other name leaves btn null and is skipped.
        List < ButtonDesign > buttonList = null;
        switch (this.multiplayerType)
        {
            case DialogMultiplayerType.ONLINE:
                buttonList = OnlineMultiplayerButtonDesignList;
                break;
            case DialogMultiplayerType.LOCAL:
            default:
                buttonList = LocalMultiplayerButtonDesignList;
                break;
        }
        if (buttonList != null)
        {
            for (int i = 0; i < buttonList.Count; i++)
            {
                GameObject btn = null;
                // Transform.Find returns null for a missing child, so each holder must contain the
                // named button, and each button an Image and a Label child, or .gameObject throws.
                if (buttonList[i].BtnName == "BtnQuick")
                {
                    btn = QuickButton.transform.Find("BtnQuick").gameObject;
                }
                else if (buttonList[i].BtnName == "BtnCreate")
                {
                    btn = CreateButton.transform.Find("BtnCreate").gameObject;
                }
                else if (buttonList[i].BtnName == "BtnJoin")
                {
                    btn = JoinButton.transform.Find("BtnJoin").gameObject;
                }

                if (btn)
                {
                    btn.GetComponent<Image>().sprite = buttonList[i].Background;
                    GameObject btnImage = btn.transform.Find("Image").gameObject;
                    btnImage.GetComponent<Image>().sprite = buttonList[i].Image;
                    GameObject btnLable = btn.transform.Find("Label").gameObject;
                    btnLable.GetComponent<Text>().text = MyLocalizationManager.LoadKey(buttonList[i].Textid);
                }
            }
        }
    }

    void OnEnable()
    {
        // Restyles on every activation; while multiplayerType is still NONE this hides QuickButton
        // and applies the local designs.
        if (this.multiplayerType == DialogMultiplayerType.ONLINE)
        {
            QuickButton.SetActive(true);
            ReLoadUI();
        }
        else
        {
            QuickButton.SetActive(false);
            ReLoadUI();
        }
    }

	// Use this for initialization
	void Start ()
    {
		
        if (Sdk == null)
		{
			Sdk = UnityEngine.Object.FindObjectOfType<CaldeZa.PhoenixSDK>();
		}
    }

    #region Methods

    void onButtonDoneClicked(GameObject sender)
    {
    }

    public void OnInfoClick()
    {
        if (this.multiplayerType == DialogMultiplayerType.LOCAL)
        {
            this.GameManager.CreateConfirmationDialog(string.Empty,MyLocalizationManager.LoadKey("_DIALOG_WAITING_MULTI_TITLE_HOWTO"),"\n" + MyLocalizationManager.LoadKey("_DIALOG_WAITING_MULTI_CONTAIN_HOWTO")+"\n");
        }
        else if (this.multiplayerType == DialogMultiplayerType.ONLINE)
        {
            this.GameManager.CreateConfirmationDialog(string.Empty,MyLocalizationManager.LoadKey("_DIALOG_WAITING_MULTI_TITLE_HOWTO"),"\n" + MyLocalizationManager.LoadKey("_DIALOG_WAITING_MULTI_ONLINE_CONTAIN_HOWTO")+"\n");
        }
    }

    /// <summary>
    /// Raises the quickjoin button event.
    /// </summary>
    public void OnQuickJoinClicked()
	{
        // Ignores the click while the main menu has all buttons locked.
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }

        LoadingObject.SetActive(true);

		// Listeners are registered only after the lobby request succeeds, and this is the only
		// path that subscribes to STATUS_CHANGED, the event OnMultiEvent uses to start the match
		// on MATCHING_SUC.
		Sdk.QuickJoinMachineRequest(GameConfigs.GameCode,GameConfigs.GameClientVersion.ToString(),
			(LoobyDataResult result) => {

				MultiplayerManager.Instance.addListeners (new EventDelegate (OnMultiEvent), 
					MultiEvent.CONNECTING, MultiEvent.CONNECTION_SUCCESS, MultiEvent.CONNECTION_FAILED, MultiEvent.CONNECTION_LOST,
					MultiEvent.LOGIN_FAILED, MultiEvent.LOGIN_SUCCESS, MultiEvent.STATUS_CHANGED);
				
				
				// IsQuickJoin is set after onLoobyResult returns, so an event raised synchronously
				// inside that call would still see false.
				MultiplayerManager.Instance.onLoobyResult (result);
                IsQuickJoin = true;
			},
			
			(int code, string errmsg) => {
                // A null errmsg falls back to the generic server-error key; otherwise errmsg
                // itself is used as the localization key.
                gameManager.CreateConfirmationDialog(string.Empty,"Connection", MyLocalizationManager.LoadKey(errmsg == null ? "_MESSAGE_MULTI_SERVER_ERROR" : errmsg));
                LoadingObject.SetActive(false);
				IsQuickJoin = false;
			});
    }

    public void OnCreateHostClicked()
    {
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }

        // Local mode makes no SDK request: the native create call takes the device's IP and
        // GameConfigs.Port, and its result is appended to the dialog data, e.g. a result of 0
        // opens the create/join dialog with "LocalHost:0".
        if (this.multiplayerType == DialogMultiplayerType.LOCAL)
        {
            string host = Network.player.ipAddress;
            System.UInt32 error = CreateServerJenesis(host,GameConfigs.Port);
            this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogCreateJoin, "LocalHost:"+error);
        }
        else
        {
            LoadingObject.SetActive(true);
            // Unlike quick join, this subscribes six events without STATUS_CHANGED and leaves
            // IsQuickJoin unchanged, so login success opens the create/join dialog.
            Sdk.CreateMachineRequest(GameConfigs.GameCode,GameConfigs.GameClientVersion.ToString(),
                (LoobyDataResult result) =>
                {
                    MultiplayerManager.Instance.addListeners (new EventDelegate (OnMultiEvent),MultiEvent.CONNECTING, MultiEvent.CONNECTION_SUCCESS, MultiEvent.CONNECTION_FAILED, MultiEvent.CONNECTION_LOST,MultiEvent.LOGIN_FAILED, MultiEvent.LOGIN_SUCCESS);                    
                    MultiplayerManager.Instance.onLoobyResult (result);
                },
                    (int code, string errmsg) =>
                {
                gameManager.CreateConfirmationDialog(string.Empty,"Connection", MyLocalizationManager.LoadKey(errmsg==null?"_MESSAGE_MULTI_SERVER_ERROR":errmsg));
                    LoadingObject.SetActive(false);
                });
        }

        // Clears the main menu's button lock after 0.5 seconds (500 * 0.001f); this runs in both
        // modes, even while the online request is still pending.
        gameManager.MainMenuScene.CallActionDelay(() =>
            {
                gameManager.MainMenuScene.lockAllButtons = false;
            }, 500 * 0.001f);
    }

    void OnCancelCreateHost(string data = null)
    {
        DestroyedClientServerJenesis();
    }

    public void OnJoinHostClicked(string data = null)
    {
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }

        if (this.multiplayerType == DialogMultiplayerType.LOCAL)
        {
            this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogCreateJoin, "LocalJoin");
        }
        else
        {
            this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogCreateJoin, "OnlineJoin");
        }

        gameManager.MainMenuScene.CallActionDelay(() =>
            {
                gameManager.MainMenuScene.lockAllButtons = false;
            }, 500 * 0.001f);
		
    }

    public void OnConfirmButtonClicked()
    {
    }

    #endregion Methods

    #region Public methods

    /// <summary>
    /// Connection success triggers login; connection failure, connection loss and login failure
    /// each show a message, clear IsQuickJoin, unsubscribe and hide the loading indicator.
    /// </summary>
    public void OnMultiEvent(MultiEvent e,object data){
		switch (e) {
		case MultiEvent.CONNECTING : break;
		case MultiEvent.CONNECTION_SUCCESS:
			MultiplayerManager.Instance.sendLogin (GameConfigs.GameCode, GameConfigs.GameClientVersion);
			break;

		case MultiEvent.CONNECTION_FAILED:
            gameManager.CreateConfirmationDialog(string.Empty,"Connection", MyLocalizationManager.LoadKey("_MESSAGE_CONNECTION_FAILED"));
			IsQuickJoin = false;
			MultiplayerManager.Instance.removeListener (new EventDelegate (OnMultiEvent));
            LoadingObject.SetActive(false);
			break;

		case MultiEvent.CONNECTION_LOST:
            gameManager.CreateConfirmationDialog(string.Empty,"Connection", MyLocalizationManager.LoadKey("_MESSAGE_CONNECTION_LOST"));
			IsQuickJoin = false;
			MultiplayerManager.Instance.removeListener (new EventDelegate (OnMultiEvent));
            LoadingObject.SetActive(false);
			break;

		case MultiEvent.LOGIN_SUCCESS:
                LoadingObject.SetActive(false);
                // data is cast to LoginResponse, so LOGIN_SUCCESS must carry one; its accessCode
                // is appended to "OnlineHost:" to form the next dialog's data.
                MultiplayerMSG.msg_system.LoginResponse lr = (MultiplayerMSG.msg_system.LoginResponse)data;
                if (IsQuickJoin)
                {
                    // Clearing IsQuickJoin after opening makes the next login without quick join
                    // use the create/join dialog. The quick join keeps listening for its match.
                    this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogQuickJoinRoom, "OnlineHost:" + lr.accessCode);
                    IsQuickJoin = false;
                }
                else
                {
                    // The create path unsubscribes here, since it has no later event to wait for.
                    this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogCreateJoin, "OnlineHost:" + lr.accessCode);
                    MultiplayerManager.Instance.removeListener(new EventDelegate(OnMultiEvent));
                }
            break;

		case MultiEvent.LOGIN_FAILED:
            LoadingObject.SetActive(false);
			// When data is non-null, its string form is used as the localization key.
			gameManager.CreateConfirmationDialog(string.Empty,"Connection", MyLocalizationManager.LoadKey(data == null ? "_MESSAGE_MULTI_SERVER_ERROR" : data.ToString()));
			IsQuickJoin = false;
			MultiplayerManager.Instance.removeListener (new EventDelegate (OnMultiEvent));
                break;
            		
            case MultiEvent.STATUS_CHANGED:
			MultiplayerMSG.msg_system.MachineStatus machineStatus = (MultiplayerMSG.msg_system.MachineStatus)data;
	                // Other machine statuses are ignored and the listener stays subscribed; on
	                // MATCHING_SUC the game switches to online multiplayer mode, unsubscribes and
	                // starts the session through StartPhoenix(null).
	                if(machineStatus.status == MultiplayerMSG.msg_system.MachineStatusCode.MATCHING_SUC){
                        LoadingObject.SetActive(false);
	                    gameManager.ModePlay = GameManager.PlayingMode.Multiplayer_Online;
				        MultiplayerManager.Instance.removeListener (new EventDelegate (OnMultiEvent));
				        gameManager.MainMenuScene.StartPhoenix(null);
				    }
			break;
		}  
	}
    #endregion Public methods
}
