using UnityEngine;

/// <summary>
/// Immediate-mode sprite drawing for icon batches.
/// </summary>
public static class SpriteUtils
{
	/// <summary>
	/// Adds one textured quad to the batch in progress (between GL.Begin(GL.QUADS) and GL.End):
	/// the position is its bottom-left corner, uv0 and uv1 the bottom-left and top-right texture
	/// coordinates.
	/// </summary>
	public static void RenderBatchedSprite(Vector3 position, float width, float height, Vector2 uv0, Vector2 uv1)
	{
		GL.TexCoord2(uv0.x, uv0.y);
		GL.Vertex3(position.x, position.y, position.z);
		GL.TexCoord2(uv0.x, uv1.y);
		GL.Vertex3(position.x, position.y + height, position.z);
		GL.TexCoord2(uv1.x, uv1.y);
		GL.Vertex3(position.x + width, position.y + height, position.z);
		GL.TexCoord2(uv1.x, uv0.y);
		GL.Vertex3(position.x + width, position.y, position.z);
	}
}
