// Stand-in for the native emulator core: the console's 64 KiB work RAM at 0xFF0000-0xFFFFFF,
// start, pause, resume and a save state (a copy of the RAM). No game code runs.
using System;
using UnityEngine;

public class PhoenixManager : MonoBehaviour
{
    const uint RAM_START = 0xFF0000;
    readonly byte[] ram = new byte[0x10000];
    public byte[] saveState;
    public bool isRunning;
    public bool isPaused;
    bool multiplayer;

    /// <summary>A big-endian 16-bit word when word is true, else a byte; addresses outside the RAM read 0.</summary>
    public int GetValueAtAddress(uint address, bool word)
    {
        if (address < RAM_START || address > 0xFFFFFF) return 0;
        int i = (int)(address - RAM_START);
        return word ? ram[i] << 8 | ram[(i + 1) & 0xFFFF] : ram[i];
    }

    public void SetValueAtAddress(uint address, uint value, bool word)
    {
        if (address < RAM_START || address > 0xFFFFFF) return;
        int i = (int)(address - RAM_START);
        if (word)
        {
            ram[i] = (byte)(value >> 8);
            ram[(i + 1) & 0xFFFF] = (byte)value;
        }
        else ram[i] = (byte)value;
    }

    public bool IsInMultiplayerMode() => multiplayer;

    public void StartGame(bool multiplayerMode)
    {
        Array.Clear(ram);
        multiplayer = multiplayerMode;
        isRunning = true;
        isPaused = false;
        Debug.Log("Emulator: game started" + (multiplayer ? " (multiplayer)" : ""));
    }

    public void StopGame()
    {
        isRunning = multiplayer = false;
        Debug.Log("Emulator: game stopped");
    }

    public void Pause() => isPaused = true;

    public void Resume() => isPaused = false;

    public byte[] SaveState() => saveState = (byte[])ram.Clone();
}
