// Stand-in for TextMeshPro's TextMeshPro component. Plain: no glyphs; the text's bounds are 0.5
// wide for each character of its longest line and 1 high for each line.
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public Color color;
        public Bounds textBounds { get; private set; }

        // Lays the text out again, as TextMeshPro does when its mesh is rebuilt.
        public void ForceMeshUpdate()
        {
            string[] lines = text.Split('\n');
            textBounds = new Bounds(Vector3.zero, new Vector3(0.5f * lines.Max(l => l.Length), lines.Length, 0));
        }
    }
}
