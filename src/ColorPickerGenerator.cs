/*
 * Draws a 256 by 256 saturation/brightness square for one hue and turns presses and drags on it
 * into a color. It moves a handle to match and sends that color, with id, to each target's
 * IColorReceiver. Hue comes in through setHue, which redraws the square.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ColorPickerGenerator : MonoBehaviour, IPointerDownHandler, IDragHandler {

	Texture2D pickerGraphic;
	Sprite sprite;
	Color selectedColor;
	float selectedHue;
	float selectedSat;
	float selectedBright;

	public string id;
	public string labelText;
	public Transform control;
	public Text label;
	public List<GameObject> targets;

	// Use this for initialization
	void Awake () {
		pickerGraphic = new Texture2D( 256, 256, TextureFormat.ARGB32, false);
		selectedHue = 1.0f;
		selectedSat = 0;
		selectedBright = 0;
		GenerateImage ();
		sprite = Sprite.Create (pickerGraphic, new Rect(0f, 0f, 256f, 256f), Vector3.zero);
	}

	void Start() {
		Image image = GetComponent<Image> ();
		image.sprite = sprite;
		label.text = labelText;
	}

	void GenerateImage() {
		for (int i = 0; i < 256; i++) {
			for (int j = 0; j < 256; j++) {
				// Column i gives saturation and row j gives brightness, each as i/256 or j/256, so
				// the top-right pixel is 255/256 in both.
				Color col = Color.HSVToRGB ( selectedHue, i / 256.0f, j / 256.0f );
				pickerGraphic.SetPixel (i, j, col);
			}
		}
		pickerGraphic.Apply ();
	}

	public void setColor(float hue, float sat, float bright) {
		selectedSat = sat;
		selectedBright = bright;
		// setHue stores the new hue before it calls back into setColor, so on that nested call the
		// hues match and this check stops the recursion.
		if ( hue != selectedHue ) {
			setHue (hue);
		}	
		selectedColor = Color.HSVToRGB (hue, sat, bright);
		setControlPosition (hue, sat, bright);
		ColorUpdate ();
	}

	public void setColor(Color col) {
		selectedColor = col;
		setControlPosition (selectedColor);
		ColorUpdate ();
	}

	void setControlPosition(Color col) {
		float h, s, b;
		Color.RGBToHSV (col, out h, out s, out b);
		selectedSat = s;
		selectedBright = b;
		if (h != selectedHue) {
			setHue (h);
		}
		setControlPosition (h, s, b);
	}

	void setControlPosition(float hue, float sat, float bright) {
		// Saturation moves the handle right and brightness moves it down from the transform's
		// position, using the same Map call as the pointer handlers.
		float x = transform.position.x + sat * 256f;
		float y = transform.position.y - MathUtil.Map (bright, 0, 1, 1, 0) * 256f;
		control.position = new Vector3 (x, y, 0);
	}

	public void setHue(float hue) {
		selectedHue = hue;
		setColor (hue, selectedSat, selectedBright);
		GenerateImage ();
	}

	public void OnPointerDown (PointerEventData eventData) {
		Vector2 pos2d = new Vector2 (transform.position.x, transform.position.y) - eventData.pressPosition;
		pos2d.x = -pos2d.x;
		float sat = pos2d.x / 256.0f;
		float bright = MathUtil.Map ( pos2d.y / 256.0f, 0, 1, 1, 0 );
		setColor (selectedHue, sat, bright);
	}

	public void OnDrag (PointerEventData eventData) {
		Vector2 pos2d = new Vector2 (transform.position.x, transform.position.y) - eventData.position;
		pos2d.x = -pos2d.x;
		float sat = pos2d.x / 256.0f;
		float bright = MathUtil.Map ( pos2d.y / 256.0f, 0, 1, 1, 0 );
		// Only drags that stay over the square change the color; for example, a pointer 300 px
		// right of the origin gives sat 1.17 and is skipped.
		if (sat >= 0 && sat <= 1 && bright >= 0 && bright <= 1) {
			setColor (selectedHue, sat, bright);
		}
	}

	void ColorUpdate() {
		foreach (GameObject target in targets) {
			IColorReceiver obj = target.GetComponent<IColorReceiver>();
			obj.OnColorUpdate (id, selectedColor);
		}
	}
}
