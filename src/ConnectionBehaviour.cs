/*
 * Each frame, draws a line between two transforms and moves, stretches and turns this object so
 * its box collider covers the segment and the connection can be clicked. setSelected swaps the
 * line texture and relies on Awake having cached the LineRenderer.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(LineRenderer))]
public class ConnectionBehaviour : MonoBehaviour
{
    public Transform origin;
    public Transform destination;

    private LineRenderer lineRenderer;
    public float ColliderAdjustment;

    public Vector3 ConnectionToNodeAdjustment;

    public bool selected;
    public Texture normalTexture;
    public Texture selectedTexture;

    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        selected = false;
    }

    // Update is called once per frame
    void Update()
    {
        if((origin != null)  && (destination != null))
        {
            // Offsetting the texture by elapsed time scrolls it along the line continuously.
            lineRenderer.material.mainTextureOffset = new Vector2(0, Time.time);
            lineRenderer.SetPosition(0, origin.position + ConnectionToNodeAdjustment);
            lineRenderer.SetPosition(1, destination.position + ConnectionToNodeAdjustment);

            // The adjustment moves both ends alike, so the vector runs from destination to origin.
            Vector3 vector = (origin.position + ConnectionToNodeAdjustment) - (destination.position + ConnectionToNodeAdjustment);
            float distance = vector.magnitude;

            Quaternion q = Quaternion.LookRotation(vector);

            BoxCollider collider = (BoxCollider)this.gameObject.GetComponent<Collider>();
            // The object sits at origin and is scaled along z by the segment length.
            this.gameObject.transform.position = origin.position;
            this.gameObject.transform.localScale = new Vector3(1, 1, distance);
            float multi = 1.0f/ this.gameObject.transform.localScale.z;
            // multi equals 1/distance, so local z is -0.5, and the distance scale turns that into
            // half the length along negative forward, toward destination: for length 4, multi is
            // 0.25 and the center lands 2 units from each end.
            collider.center = new Vector3(1,ColliderAdjustment,(-distance / 2.0f) * multi);
            this.gameObject.transform.rotation = q;
        }
        
    }

    public void setSelected(bool sel)
    {
        selected = sel;
        if (sel)
        {
            lineRenderer.material.mainTexture = selectedTexture;

        }
        else
        {
            lineRenderer.material.mainTexture = normalTexture;
        }
    }
 
}
