// The example host: plays the engine's and the device's part (see README for the commands). After
// each line of standard input a frame runs and the screen prints.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// Drives the game built by GameCore.Create from standard input. Each nonblank line is echoed and
// run as one command, then a zero-length frame is stepped and the screen is printed. Commands
// click objects by reflection, advance time, read or write the emulator's memory, and change the
// reachability and screen height that game code reads. An optional first argument replaces
// GameConfigs.indexGame before the game is created.
if (args.Length > 0)
{
    // A non-numeric argument throws here, outside the loop's error handling, and ends the program.
    GameConfigs.indexGame = int.Parse(args[0]);
}
GameManager game = GameCore.Create();
PhoenixManager emulator = game.PlayGameScene.phoenixManager;
AdsManager ads = game.GetComponent<AdsManager>();
string line;
while ((line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries keeps repeated spaces from making empty words. A blank line is skipped
    // with no echo and no frame.
    string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (word.Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + line);
    try
    {
        switch (word[0])
        {
            case "click":
                Click(word[1], word[2], word.Length > 3 ? word[3] : null);
                break;
            case "wait":
                // Time runs in frames of 0.1 s, each also slept for real so background threads
                // such as the multiplayer reader can deliver. "wait 1.25" gives Math.Round(12.5) =
                // 12 frames, since ties round to even.
                for (int frame = 0; frame < Math.Round(double.Parse(word[1]) * 10); frame++)
                {
                    Thread.Sleep(100);
                    PlayerLoop.Step(0.1f);
                }
                break;
            case "poke":
                emulator.SetValueAtAddress(Convert.ToUInt32(word[1], 16), Convert.ToUInt32(word[2], 16), true);
                break;
            case "peek":
                Console.WriteLine($"{word[1]} = {emulator.GetValueAtAddress(Convert.ToUInt32(word[1], 16), true):X4}");
                break;
            case "net":
                // Any word other than "on" makes the network unreachable.
                Application.internetReachability = word[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            case "screen":
                Screen.currentResolution.height = int.Parse(word[1]);
                break;
            default:
                Console.WriteLine("unknown command");
                break;
        }
    }
    catch (Exception e)
    {
        // Reflection's Invoke wraps the called method's exception, so its inner message is the
        // useful one. The frame and the screen print still follow.
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
    }
    PlayerLoop.Step(0);
    PrintScreen();
}

// Finds the object by its name, or by the "(Clone)" name that an instantiated copy gets. It then
// calls the first public method with that name on the object's scripts. Every parameter gets the
// same argument converted to its type, or its default, zero or null when no argument is given. A
// missing object and a missing method both end in the exception below.
void Click(string objectName, string method, string arg)
{
    GameObject target = GameObject.Find(objectName) ?? GameObject.Find(objectName + "(Clone)");
    foreach (MonoBehaviour component in target?.GetComponents<MonoBehaviour>() ?? new MonoBehaviour[0])
    {
        MethodInfo m = component.GetType().GetMethod(method);
        if (m != null)
        {
            m.Invoke(component, m.GetParameters().Select(p => arg != null ? Convert.ChangeType(arg, p.ParameterType)
                : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            return;
        }
    }
    throw new Exception("nothing to click: " + objectName + " " + method);
}

void PrintScreen()
{
    Console.WriteLine("screen: " + (game.PlayGameScene.gameObject.activeSelf ? "PlayGame, " + (emulator.isPaused ? "paused" : "running") : "MainMenu"));
    foreach (BaseGameDialog dialog in game.DIALOG_OPENER.openDialogs)
    {
        Console.WriteLine($"  [{dialog.gameObject.name}] {dialog.data}");
        PrintTexts(dialog.transform, 0);
    }
    Text hint = GameObject.Find("Hint")?.GetComponent<Text>();
    if (hint)
    {
        Console.WriteLine("  hint: " + hint.text);
    }
    foreach (GameObject ad in new[] { ads.banner, ads.interstitial, ads.rewardedVideo }.Where(ad => ad.activeSelf))
    {
        Console.WriteLine("  ad: " + ad.name);
    }
}

// Prints active Text labels depth-first and skips inactive objects together with their children.
// The y value adds up local y positions from the dialog down and is shown only when nonzero. A
// button's "Label" child is printed under the button's name.
void PrintTexts(Transform parent, float y)
{
    foreach (Transform child in parent)
    {
        if (!child.gameObject.activeSelf)
        {
            continue;
        }
        float childY = y + child.localPosition.y;
        Text text = child.GetComponent<Text>();
        if (text)
        {
            string name = child.gameObject.name == "Label" ? parent.gameObject.name : child.gameObject.name;
            Console.WriteLine($"    {name}{(childY != 0 ? $" (y {childY})" : "")}: {text.text}");
        }
        PrintTexts(child, childY);
    }
}
