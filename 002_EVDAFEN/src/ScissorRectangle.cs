using UnityEngine;

public static class ScissorRectangle
{
	/// <summary>
	/// Limits the camera's output to pRect (viewport fractions, clipped to the screen) while it
	/// keeps the projection of the whole screen, so what it draws stays where it would be unclipped.
	/// </summary>
	public static void SetScissorRectangle(Camera pCamera, Rect pRect)
	{
		float xMin = Mathf.Clamp01(pRect.x);
		float yMin = Mathf.Clamp01(pRect.y);
		float xMax = Mathf.Clamp01(pRect.x + pRect.width);
		float yMax = Mathf.Clamp01(pRect.y + pRect.height);
		Rect r = new Rect(xMin, yMin, Mathf.Max(xMax - xMin, 0.0001f), Mathf.Max(yMax - yMin, 0.0001f));

		pCamera.rect = new Rect(0f, 0f, 1f, 1f);
		pCamera.ResetProjectionMatrix();
		Matrix4x4 fullScreen = pCamera.projectionMatrix;
		pCamera.rect = r;

		// Undo the stretch of the full view into r, then move it back to r's place on the screen.
		Matrix4x4 scale = Matrix4x4.TRS(new Vector3(1f / r.width - 1f, 1f / r.height - 1f, 0f), Quaternion.identity, new Vector3(1f / r.width, 1f / r.height, 1f));
		Matrix4x4 offset = Matrix4x4.TRS(new Vector3(-r.x * 2f / r.width, -r.y * 2f / r.height, 0f), Quaternion.identity, Vector3.one);
		pCamera.projectionMatrix = offset * scale * fullScreen;
	}
}
