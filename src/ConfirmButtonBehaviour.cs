/*
 * Save-confirm panel buttons that return to the menu, Save storing the poem first.
 */
using UnityEngine;

public class ConfirmButtonBehaviour : MonoBehaviour {

    public void Save()
    {
        Brains.brain.Save();
        Brains.brain.ExitToMenu();
    }

    public void Cancel()
    {
        Brains.brain.ExitToMenu();
    }
}
