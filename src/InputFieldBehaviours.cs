using UnityEngine;
using UnityEngine.UI;

public class InputFieldBehaviours : MonoBehaviour
{
    private InputField input;

    // Public InputFieldField references
    public InputField AuthorInput;
    public InputField YearInput;

    // Start is called before the first frame update
    public void Start()
    {
        this.input = GetComponent<InputField>();
    }

    // Called by 'Save' button (under the TitleEdit InputField) in PoemView scene
    // Attempts to save the poem's data
    public void Save()
    {
        Brains.brain.GetCurrentPoem().title = input.text;
        Brains.brain.GetCurrentPoem().author = AuthorInput.text;

        try
        {
            // int.Parse throws on empty or non-numeric text, which skips saving and tints the year
            // box; title and author are already written to the poem by then.
            Brains.brain.GetCurrentPoem().year = int.Parse(YearInput.text);
            Brains.brain.Save();
            UIController.instance.HideAllPanels();
        }
            catch
        {
            // Color the year input box with a slightly red tint

            ColorBlock colors = YearInput.colors;
            colors.normalColor = new Color32(200, 80, 80, 255);
            YearInput.colors = colors;
        }
    }
}
