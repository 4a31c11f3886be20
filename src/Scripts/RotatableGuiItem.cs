/*
 * Draws a texture region rotated about a pivot using immediate-mode GUI, with x and y given in
 * bottom-up screen coordinates.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotatableGuiItem : MonoBehaviour {
	public Texture2D texture;
	
	public float x;
	public float y;
	public float width = 128;
	public float height = 128;
	
	public float angle;
	public float pivotX = 0.5f;
	public float pivotY = 0.5f;
	
	public float texCoordX;
	public float texCoordY;
	public float texCoordWidth = 1;
	public float texCoordHeight = 1;
	
	public bool manualCallOnGUI = false;

	
	
	// called on GUI event
	void OnGUI() {
		if (!manualCallOnGUI) {
			OnGUIManual();
		}
	}
	
	
	// manual called on GUI event
	public void OnGUIManual() {
		// GUI space grows downward, so both y and the vertical pivot fraction are flipped. The
		// saved GUI.matrix is restored afterwards so the rotation does not affect later draws.
		float posY = Screen.height - y;
		float pY = 1 - pivotY;
		Matrix4x4 thisMatrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(-angle, new Vector2(x, posY));
		
		GUI.DrawTextureWithTexCoords(
			new Rect(x - width * pivotX, posY - height * pY, width, height), 
			texture, 
			new Rect(texCoordX, texCoordY, texCoordWidth, texCoordHeight)
		);
		
		GUI.matrix = thisMatrix;
	}
}
