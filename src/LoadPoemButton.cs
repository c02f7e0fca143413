using UnityEngine;

// Load poem item from the Load panel list
// Behaves basically the same as the main menu items
// Loads filename onClicked

public class LoadPoemButton : MonoBehaviour
{
    // Poem's filename
    private string filename;

    // Let Brains know it is time to load the poem
    public void OnClicked()
    {
        // The filename is set by ListPopulation; it stays null if SetFilename was never called.
        Brains.brain.Load(filename);
    }

    // Used for setting filename when creating buttons from the list
    public void SetFilename(string f)
    {
        this.filename = f;
    }
}
