/*
 * A painting layer: a texture on the object's renderer that the finger paints on; a touch that begins
 * on a UI control or a GUI texture works that tool and paints nothing. In brush mode a
 * stroke draws the brush (brushSize pixels wide) in paintColor along the finger's path; a clear
 * paintColor wipes instead. In fill mode a tap fills the touched area of one colour. ClearImage
 * resets the layer to its clearing image, chosen by ReadClearingImage; the tank uses the layer as
 * its algae glass, with one clearing image for each level of dirt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ixbeZa {
public class MobilePaint : MonoBehaviour {
	public int brushSize = 12;
	public Color paintColor = Color.clear;
	public ParticleSystem mossParticle;
	public Texture2D[] clearingImages;
	public int textureWidth = 72;
	public int textureHeight = 128;

	Texture2D canvas;
	Texture2D clearingImage;
	Texture2D brush;
	int brushMadeSize;
	Color brushMadeColor;
	bool fillMode;
	bool stroking;
	bool onTool;
	Vector2 lastPoint;

	void Awake() {
		canvas = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
		GetComponent<Renderer>().material.mainTexture = canvas;
		ClearImage();
	}

	public void ReadClearingImage(int level) {
		clearingImage = clearingImages[Mathf.Clamp(level - 1, 0, clearingImages.Length - 1)];
	}

	public void ClearImage() {
		if (clearingImage == null) {
			canvas.SetPixels(new Color[textureWidth * textureHeight], 0);
		} else {
			Texture2D image = clearingImage.width == textureWidth && clearingImage.height == textureHeight
				? clearingImage : TextureUtils.ScaleTexture(clearingImage, textureWidth, textureHeight);
			canvas.SetPixels(image.GetPixels(0), 0);
		}
		canvas.Apply();
	}

	public void SetDrawModeBrush() {
		fillMode = false;
	}

	public void SetDrawModeFill() {
		fillMode = true;
	}

	/// <summary>The share of the layer that is see-through.</summary>
	public float ClearedFraction() {
		Color[] pixels = canvas.GetPixels(0);
		int clear = 0;
		foreach (Color c in pixels) {
			if (c.a < 0.05f) clear++;
		}
		return (float)clear / pixels.Length;
	}

	bool TouchedPoint(Vector2 screen, out Vector2 point) {
		point = Vector2.zero;
		foreach (RaycastHit hit in Physics.RaycastAll(Camera.main.ScreenPointToRay(screen), 1000f)) {
			if (hit.collider.gameObject != gameObject) continue;
			Vector3 local = transform.InverseTransformPoint(hit.point);
			point = new Vector2((local.x + 0.5f) * textureWidth, (local.y + 0.5f) * textureHeight);
			return true;
		}
		return false;
	}

	/// <summary>Whether the point lands on a UI control or a GUI texture drawn over the layer.</summary>
	static bool OnTool(Touch touch) {
		if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.fingerId)) return true;
		foreach (GUITexture g in FindObjectsOfType<GUITexture>()) {
			if (g.enabled && g.HitTest(touch.position)) return true;
		}
		return false;
	}

	Texture2D Brush() {
		if (brush == null || brushMadeSize != brushSize || brushMadeColor != paintColor) {
			int size = Mathf.Max(1, brushSize) + 2;
			brush = new Texture2D(size, size, TextureFormat.ARGB32, false);
			Color solid = paintColor.a == 0 ? Color.white : paintColor;
			float r = size / 2f - 1;
			for (int y = 0; y < size; y++) {
				for (int x = 0; x < size; x++) {
					float d = new Vector2(x + 0.5f - size / 2f, y + 0.5f - size / 2f).magnitude;
					brush.SetPixel(x, y, d <= r ? solid : Color.clear);
				}
			}
			brushMadeSize = brushSize;
			brushMadeColor = paintColor;
		}
		return brush;
	}

	void Update() {
		if (Input.touchCount == 0) return;
		Touch touch = Input.GetTouch(0);
		Vector2 point;
		if (touch.phase == TouchPhase.Began) onTool = OnTool(touch);
		if (onTool || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || !TouchedPoint(touch.position, out point)) {
			if (stroking && mossParticle != null) mossParticle.Stop();
			stroking = false;
			return;
		}
		if (fillMode) {
			if (touch.phase == TouchPhase.Began) Fill((int)point.x, (int)point.y);
			return;
		}
		Texture2D b = Brush();
		Vector2 half = new Vector2(b.width / 2f, b.height / 2f);
		bool eraser = paintColor.a == 0;
		if (!stroking) {
			DrawingUtils.DrawTexture(b, canvas, point - half, eraser);
			if (mossParticle != null) mossParticle.Play();
		} else {
			DrawingUtils.DrawTextureLine(b, canvas, lastPoint - half, point - half, Mathf.Max(1f, brushSize / 4f), eraser);
		}
		canvas.Apply();
		stroking = true;
		lastPoint = point;
	}

	void Fill(int x, int y) {
		if (x < 0 || y < 0 || x >= textureWidth || y >= textureHeight) return;
		Color[] pixels = canvas.GetPixels(0);
		Color target = pixels[y * textureWidth + x];
		if (target == paintColor) return;
		Stack<int> open = new Stack<int>();
		open.Push(y * textureWidth + x);
		while (open.Count > 0) {
			int i = open.Pop();
			if (pixels[i] != target) continue;
			pixels[i] = paintColor;
			int px = i % textureWidth, py = i / textureWidth;
			if (px > 0) open.Push(i - 1);
			if (px < textureWidth - 1) open.Push(i + 1);
			if (py > 0) open.Push(i - textureWidth);
			if (py < textureHeight - 1) open.Push(i + textureWidth);
		}
		canvas.SetPixels(pixels, 0);
		canvas.Apply();
	}
}

}
