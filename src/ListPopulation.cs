using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Class created to handle the population of lists ("List panel" in the letter explaintions)
public class ListPopulation : MonoBehaviour
{
    // 'Prefab' button that will be copied for each of the elements of the list. A text will be dynamically added to them based on the element's value
    public GameObject listItemPrefab;

    // Rectangle Transform of game object (Holder for the list)
    private RectTransform rect;

    // Origin position (for bottom fixing purposes)
    private Vector3 initialPosition;

    // Current number of elements in the list
    private int numPoems;

    /* Every time the script is ran, the entire list is destroyed and created anew.
     * This is so that changes in the data can be ingrained into the list choices for the next interactions*/
    void OnEnable()
    {
        // Destroy all buttons
        Button[] buttons = GetComponentsInChildren<Button>();
        foreach(Button b in buttons)
        {
            // Destroy is deferred to the end of the frame, so old buttons are still present while
            // the new ones are added.
            Destroy(b.gameObject);
        }

        this.numPoems = 0;

        // Loop over every saved poem in the current directory
        foreach (string filename in DataAccessLayer.GetSavedPoems())
        {
            // Every saved file is fully deserialized just to read its title; unreadable files are
            // skipped, and each one also raises the Info panel.
            Poem p = DataAccessLayer.LoadPoem(filename);
            if (p == null)
                continue;
            string title = p.title;

            // If we are not editting, or the poem locked attribute is false, add the poem to the list selection
            if (UIController.instance.lastMode != Brains.Mode.Edit || !p.locked)
            {
                GameObject item = Instantiate(listItemPrefab);
                item.transform.SetParent(this.transform);
                item.GetComponentInChildren<LoadPoemButton>().SetFilename(filename); // Set filename to be loaded once button is clicked
                item.GetComponentInChildren<Text>().text = title;
                this.numPoems++;
            }

        }
    }

    // Start is called before the first frame update
    void Start()
    {
        this.rect = GetComponent<RectTransform>();
        this.initialPosition = rect.position;
    }

    // Update is called once per frame
    void Update()
    {
        // If the number of elements takes up more then 7 spaces, the list will be fixed to the bottom
        if (this.numPoems > 7)
        {
            // Rows are taken as 40 units tall: with 10 poems the list can scroll up to 280 units
            // above its start, that is 7 rows.
            if (rect.position.y > initialPosition.y + ((this.numPoems - 3) * 40))
            {
                Vector3 pos = initialPosition;
                pos.y = initialPosition.y + ((this.numPoems - 3) * 40);
                rect.position = pos;
            }
        }
        else
        {
            rect.position = initialPosition;
        }

        // Ensure list never goes up past the initial position
        if (rect.position.y < initialPosition.y)
        {
            rect.position = initialPosition;
        }
    }
}
