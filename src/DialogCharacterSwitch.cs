/*
 * Hides the button for the character currently in play, shows all the others, and passes the
 * chosen button index back to the cheat, which asks for confirmation before switching.
 */
using UnityEngine.UI;

public class DialogCharacterSwitch : BaseGameDialog
{
	public int currentCharacterIndex = 0;

    public StreetsOfRage2Cheat cheat;

    public Button[] characterButtons;

    void OnEnable()
    {

    }

    public void OnCharacterSelected(int id)
    {
        cheat.SetNextSwitchedCharacter(id);
    }

    public void SetCharacterButtonVisibility(int cIndex)
	{
		currentCharacterIndex = cIndex;
        // Only the button at cIndex is hidden; an index outside the array leaves every button
        // shown.
        for (int i = 0; i < characterButtons.Length; i++)
        {
            if (i != currentCharacterIndex)
            {
                characterButtons[i].gameObject.SetActive(true);
            }
            else
            {
                characterButtons[i].gameObject.SetActive(false);
            }

        }
    } 
}
