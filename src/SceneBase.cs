/*
 * Delays an action by a number of seconds of game time, using a coroutine on this behaviour;
 * deactivating its object drops the call.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneBase : MonoBehaviour
{
    public void CallActionDelay(Action action, float seconds)
    {
        StartCoroutine(CallActionAfter(action, seconds));
    }

    IEnumerator CallActionAfter(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
