/*
 * Shows one localized hint per tutorial step and keeps a single pending callback; Awake publishes
 * the object as the static Instance.
 */
using System;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;

public enum TUTORIALACTION
{
    OPTIONBUTTON,
    REWARDSBUTTON
}

/// <summary>The first pause's tutorial: a hint on a button; the tap runs the next step, or ends it.</summary>
public class TutorialFlow : MonoBehaviour
{
    public static TutorialFlow Instance;
    public Text hint;
    Action onComplete;

    void Awake()
    {
        Instance = this;
    }

    public void PlayAction(TUTORIALACTION action, GameObject target, Action onComplete)
    {
        this.onComplete = onComplete;
        hint.text = target.name + ": " + MyLocalizationManager.LoadKey("_TUTORIAL_" + action);
        hint.gameObject.SetActive(true);
    }

    public void OnHintClicked()
    {
        // The callback is cleared before it runs, so it can call PlayAction to set up the next
        // step. If it sets none, the tutorial object is destroyed, and a tap with nothing pending
        // is ignored.
        Action completed = onComplete;
        if (completed == null)
        {
            return;
        }
        onComplete = null;
        hint.gameObject.SetActive(false);
        completed();
        if (onComplete == null)
        {
            Destroy(gameObject);
        }
    }
}
