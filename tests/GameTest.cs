using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CaldeZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game anew through GameCore, online, on a tall display, with the log captured.</summary>
public abstract class GameTest
{
    protected readonly GameManager game;
    protected readonly StringWriter log = new StringWriter();
    protected readonly PhoenixSDK sdk;

    protected GameTest(int indexGame = 1)
    {
        PlayerLoop.Reset();
        Online(true);
        Screen.currentResolution.height = 1080;
        GameConfigs.indexGame = indexGame;
        Console.SetOut(log);
        game = GameCore.Create();
        sdk = game.GetComponent<PhoenixSDK>();
        sdk.machinePort = FreePort();
        // One frame lets every live behaviour run Start before the test acts.
        Wait(0);
    }

    protected PhoenixManager Emulator => game.PlayGameScene.phoenixManager;
    protected AdsManager Ads => game.GetComponent<AdsManager>();

    protected static void Online(bool on) =>
        Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

    /// <summary>
    /// Binding port 0 makes the OS choose an unused port, which is read and released for the SDK.
    /// </summary>
    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Game time passes in frames of 0.1 s; Wait(0) runs one frame.</summary>
    protected static void Wait(float seconds)
    {
        PlayerLoop.Step(0);
        // The number of 0.1 s frames is rounded: Wait(0.25f) gives Math.Round(2.5) = 2, so 0.2 s
        // passes.
        for (int i = 0; i < Math.Round(seconds * 10); i++) PlayerLoop.Step(0.1f);
    }

    protected T Top<T>() where T : BaseGameDialog => game.DIALOG_OPENER.openDialogs.OfType<T>().LastOrDefault();

    protected BaseGameDialog Top() => game.DIALOG_OPENER.openDialogs.LastOrDefault();

    protected static string Texts(BaseGameDialog dialog) =>
        string.Join("|", dialog.GetComponentsInChildren().Select(t => t.text));

    protected void Play(int state = 0x8014)
    {
        game.MainMenuScene.StartPhoenix(null);
        Emulator.SetValueAtAddress(0xFFFC02, (uint)state, true);
        Wait(0);
    }

    /// <summary>Opens the pause menu; unless told otherwise, taps through the first pause's tutorial.</summary>
    protected DialogPause Pause(bool tutorial = true)
    {
        game.PlayGameScene.OnPauseClicked();
        Wait(0);
        for (int tap = 0; tutorial && tap < 2; tap++) TutorialFlow.Instance.OnHintClicked();
        return Top<DialogPause>();
    }
}

static class TextSearch
{
    /// <summary>
    /// Walks the descendants of c depth first, skipping any inactive child with its subtree; each
    /// child's Text comes before its children's, and the filter drops children without one. The
    /// Text of c itself is not included.
    /// </summary>
    public static Text[] GetComponentsInChildren(this Component c) =>
        c.transform.SelectMany(t => t.gameObject.activeSelf ? t.GetComponentsInChildren().Prepend(t.GetComponent<Text>()) : new Text[0])
            .Where(t => t).ToArray();
}
