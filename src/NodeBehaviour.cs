using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NodeBehaviour : MonoBehaviour
{
    public GameObject selectedAnimation;
    public GameObject rootNodeAnimation;

    public string nodeId;

    // Helper function for updating node text
    public void updateText(string text)
    {
        // Get the texmeshpro component
        TextMeshPro tmp = gameObject.GetComponentInChildren<TextMeshPro>();

        // Update its text and mark it for updating
        tmp.text = text;
        // Requires a TextBehaviour on the same object as the TextMeshPro.
        tmp.gameObject.GetComponent<TextBehaviour>().MarkForUpdate();
        // Recolours every time, so colour changes in the config also reach nodes when their text
        // is updated.
        tmp.color = Brains.brain.config.textColor;

        // Update its shape
        tmp.ForceMeshUpdate();

    }

    public void UpdateColor()
    {
        // Get the texmeshpro component
        TextMeshPro tmp = gameObject.GetComponentInChildren<TextMeshPro>();

        // Update its color
        tmp.color = Brains.brain.config.textColor;
    }

    // FixedUpdate interval
    // Constantly pushes the node towards the world center
    public void FixedUpdate()
    {
        if (Brains.brain.forcesActive)
        {
            Vector3 origin = Vector3.zero;
            origin = origin - gameObject.transform.position;
            origin.Normalize();
            // Force of fixed size toward the world origin, whatever the distance; a node exactly
            // at the origin gets a zero vector after Normalize.
            gameObject.GetComponent<Rigidbody>().AddForce(origin * Brains.brain.config.centriptalForceMultiplier);
        }
    }

    // Check for other nodes entering this node's collider
    public void OnTriggerStay(Collider other)
    {
        if (Brains.brain.forcesActive)
        {
            // Each node in an overlapping pair runs this, so each pair is pushed twice per physics
            // step, half the multiplier each time.
            if (other.gameObject.CompareTag("Node"))
            {
                if (other.GetComponent<Rigidbody>() != null)
                {
                    // Push both nodes away from each other
                    Vector3 direction = other.transform.position - gameObject.transform.position;
                    direction.Normalize();
                    other.gameObject.GetComponent<Rigidbody>().AddForce((direction * Brains.brain.config.repelingForceMultiplier) / 2.0f);
                    gameObject.GetComponent<Rigidbody>().AddForce((direction * -1f * Brains.brain.config.repelingForceMultiplier) / 2.0f);
                }


            }
        }
    }
}
