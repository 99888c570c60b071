/*
 * Tests drive the multiplayer menu from the main menu through the mode-selection dialog, then
 * check buttons, info text, lobby errors, connection events and room opening for local and online
 * play. Most tests begin with Open, which returns the dialog left on top for the chosen mode.
 * Network replies come later, so those tests poll with WaitUntil before asserting. One test adds a
 * second MultiplayerManager to act as the player who matches the first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CaldeZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : GameTest
{
    /// <summary>
    /// Clicks Multiplayer on the main menu, picks online or local in the type-selection dialog, and
    /// returns the DialogMultiplayer found on top afterwards.
    /// </summary>
    DialogMultiplayer Open(bool online)
    {
        game.MainMenuScene.OnMultiplayerClicked();
        var selection = Top<DialogMutiplayerTypeSelection>();
        if (online) selection.OnOnlineMultiplayerClicked();
        else selection.OnLocalMultiplayerClicked();
        // Lets one Wait(0) pass so the dialog for the chosen mode is in place before Top reads it.
        Wait(0);
        return Top<DialogMultiplayer>();
    }

    /// <summary>
    /// Polls up to 100 times with a 20 ms sleep and a Wait(0) each, so about 2 seconds at most; on
    /// timeout it returns quietly and the next assertion reports the failure.
    /// </summary>
    static void WaitUntil(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
        {
            Thread.Sleep(20);
            Wait(0);
        }
    }

    [Fact]
    public void EachModeStylesItsButtonsAndOnlyOnlineShowsQuickJoin()
    {
        DialogMultiplayer local = Open(false);
        Assert.Equal("LOCAL", local.data);
        // The quick-match button is hidden in local mode and shown online, as the two checks show.
        Assert.False(local.QuickButton.activeSelf);
        Assert.Equal("Multiplayer|Host|Join", Texts(local));

        DialogMultiplayer online = Open(true);
        Assert.True(online.QuickButton.activeSelf);
        Assert.Equal("Multiplayer|Quick match|Create room|Join room", Texts(online));
        // The online quick button's image is expected to use the sprite named for online quick
        // play.
        GameObject quick = online.QuickButton.transform.Find("BtnQuick").gameObject;
        Assert.Equal("ONLINEQUICKImage", quick.transform.Find("Image").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void InfoExplainsEachMode()
    {
        Open(false).OnInfoClick();
        Assert.Contains("one player hosts", Texts(Top()));
        Open(true).OnInfoClick();
        Assert.Contains("pairs you with a player", Texts(Top()));
    }

    [Fact]
    public void QuickJoinWaitsInARoomUntilASecondPlayerMatchesThenPlaysOnline()
    {
        Open(true).OnQuickJoinClicked();
        WaitUntil(() => Top() is not DialogMultiplayer);
        // With no other player, quick join leaves a room on top whose data is "OnlineHost:" plus
        // six digits.
        Assert.Matches("^OnlineHost:[0-9]{6}$", Top().data);

        var first = MultiplayerManager.Instance;
        var second = new GameObject("SecondPlayer").AddComponent<MultiplayerManager>();
        // Instance is set back to first after the second manager is added, so the shared Instance
        // still means the first player.
        MultiplayerManager.Instance = first;
        // The second manager quick-joins through the same service with its own lobby callback,
        // then logs in, which matches it with the waiting room.
        sdk.QuickJoinMachineRequest(GameConfigs.GameCode, "1", second.onLoobyResult, null);
        second.sendLogin(GameConfigs.GameCode, 1);
        WaitUntil(() => game.PlayGameScene.gameObject.activeSelf);

        Assert.Equal(GameManager.PlayingMode.Multiplayer_Online, game.ModePlay);
        Assert.True(Emulator.IsInMultiplayerMode());
        Assert.Null(Top());
    }

    [Fact]
    public void LobbyErrorsShowTheirMessageAndStopLoading()
    {
        Online(false);
        DialogMultiplayer dialog = Open(true);
        dialog.OnQuickJoinClicked();
        // Offline, quick join shows the connection message and the loading indicator is turned off
        // again.
        Assert.Equal("Connection|Connect to the internet and retry.|OK", Texts(Top()));
        Assert.False(dialog.LoadingObject.activeSelf);

        Online(true);
        // An unresolvable machine host makes creating a room fail with the server-unavailable
        // message.
        sdk.machineHost = "no host";
        dialog.OnCreateHostClicked();
        Assert.Equal("Connection|The server is not available.|OK", Texts(Top()));
    }

    [Fact]
    public void ConnectionFailedLostAndLoginFailedShowTheirMessages()
    {
        DialogMultiplayer dialog = Open(true);
        MultiplayerManager.Instance.addListeners(new EventDelegate(dialog.OnMultiEvent), MultiEvent.CONNECTION_FAILED, MultiEvent.CONNECTION_SUCCESS, MultiEvent.LOGIN_FAILED);
        // A lobby result pointing at a loopback port from FreePort, where nothing listens, makes
        // the connection fail.
        MultiplayerManager.Instance.onLoobyResult(new LoobyDataResult { host = "127.0.0.1", port = FreePort() });
        Assert.Equal("Could not connect.", Top<DialogConfirmation>().content.text);

        sdk.CreateMachineRequest(GameConfigs.GameCode, "2", result =>
        {
            // Listeners are added again inside the callback, before its result is handed to
            // onLoobyResult; the login on that room then fails with the wrong-game message.
            MultiplayerManager.Instance.addListeners(new EventDelegate(dialog.OnMultiEvent), MultiEvent.CONNECTION_SUCCESS, MultiEvent.LOGIN_FAILED);
            MultiplayerManager.Instance.onLoobyResult(result);
        }, null);
        WaitUntil(() => Top<DialogConfirmation>().content.text.Contains("another game"));
        Assert.Equal("This room is for another game or version.", Top<DialogConfirmation>().content.text);

        // A local listener takes the machine port; each accepted connection is closed at once,
        // which the dialog reports as lost.
        var server = new TcpListener(IPAddress.Loopback, sdk.machinePort = FreePort());
        server.Start();
        dialog.OnQuickJoinClicked();
        server.AcceptTcpClient().Close();
        server.AcceptTcpClient().Close();
        WaitUntil(() => Top<DialogConfirmation>().content.text.Contains("lost"));
        Assert.Equal("The connection was lost.", Top<DialogConfirmation>().content.text);
        server.Stop();

        dialog.OnCreateHostClicked();
        WaitUntil(() => Top() is not DialogConfirmation);
        // Once the server is reachable again, creating a host gets past the error dialogs to the
        // create/join dialog.
        Assert.Equal("DialogCreateJoin(Clone)", Top().gameObject.name);
    }

    [Fact]
    public void OnlineCreateHostOpensTheRoomWithItsAccessCodeOncePerLogin()
    {
        DialogMultiplayer dialog = Open(true);
        dialog.OnCreateHostClicked();
        WaitUntil(() => Top() is not DialogMultiplayer);
        Assert.IsType<BaseGameDialog>(Top());
        Assert.Matches("^OnlineHost:[0-9]{6}$", Top().data);

        dialog.OnCreateHostClicked();
        // A second create-host click is expected to add a dialog, leaving four open.
        WaitUntil(() => game.DIALOG_OPENER.openDialogs.Count > 3);
        Assert.Equal(4, game.DIALOG_OPENER.openDialogs.Count);
    }

    [Fact]
    public void LocalCreateHostOpensAServerOnThisMachine()
    {
        // A port from FreePort is used so the local host can open its server.
        GameConfigs.Port = (uint)FreePort();
        DialogMultiplayer dialog = Open(false);
        dialog.OnCreateHostClicked();
        Assert.Equal("LocalHost:0", Top().data);
        // A second local create-host yields different room data from the first, as asserted.
        dialog.OnCreateHostClicked();
        Assert.Equal("LocalHost:98", Top().data);
    }

    [Fact]
    public void JoinHostOpensTheJoinRoom()
    {
        // Join opens the join room, with data "LocalJoin" locally and "OnlineJoin" online.
        Open(false).OnJoinHostClicked();
        Assert.Equal("LocalJoin", Top().data);
        Open(true).OnJoinHostClicked();
        Assert.Equal("OnlineJoin", Top().data);
    }
}
