/*
 * Builds a 50 by 256 vertical hue strip, with hue j/256 in row j at full saturation and
 * brightness, and turns presses and drags on it into a hue for the linked picker.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HuePickerController : MonoBehaviour, IPointerDownHandler, IDragHandler {

	Texture2D pickerGraphic;
	Sprite sprite;
	float selectedHue;

	public ColorPickerGenerator picker;
	public Transform control;

	// Use this for initialization
	void Awake () {
		pickerGraphic = new Texture2D( 50, 256, TextureFormat.ARGB32, false );
		for (int i = 0; i < 50; i++ ) {
			for (int j = 0; j < 256; j++) {
				Color col = Color.HSVToRGB ( j / 256.0f, 1.0f, 1.0f );
				pickerGraphic.SetPixel (i, j, col);
			}
		}
		pickerGraphic.Apply ();
		sprite = Sprite.Create (pickerGraphic, new Rect(0f, 0f, 50f, 256f), Vector3.zero);
	}

	void Start() {
		Image image = GetComponent<Image> ();
		image.sprite = sprite;
		selectedHue = 0;
	}	

	void setHue(float hue) {
		selectedHue = hue;

		float y = transform.position.y - MathUtil.Map (hue, 0, 1, 1, 0) * 256f;
		control.position = new Vector3 (control.position.x, y, 0);
		// The picker redraws its square and recomputes its color for the new hue.
		picker.setHue (hue);
	}

	public void OnPointerDown (PointerEventData eventData) {
		Vector2 pos2d = new Vector2 (transform.position.x, transform.position.y) - eventData.pressPosition;
		setHue (MathUtil.Map ( pos2d.y / 256.0f, 0, 1, 1, 0 ));
	}

	public void OnDrag (PointerEventData eventData) {
		Vector2 pos2d = new Vector2 (transform.position.x, transform.position.y) - eventData.position;
		// The vertical offset below the transform's position picks the hue: a drag 128 px below
		// gives 128/256 = 0.5 before Map, and drags outside the 256 px strip are ignored.
		if (pos2d.y > 0 && pos2d.y < 256) {
			setHue (MathUtil.Map ( pos2d.y / 256.0f, 0, 1, 1, 0 ));
		}
	}
}
