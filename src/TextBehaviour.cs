using UnityEngine;
using TMPro;

/// <summary>
/// Keeps the text's box collider the size of the text, so the whole text can be clicked.
/// </summary>
public class TextBehaviour : MonoBehaviour
{
    private bool marked = false;

    public void MarkForUpdate()
    {
        marked = true;
    }

    // The text's bounds are read in the next Update, after its mesh has been rebuilt.
    void Update()
    {
        if (marked)
        {
            GetComponent<BoxCollider>().size = GetComponent<TextMeshPro>().textBounds.size;
            marked = false;
        }
    }
}
