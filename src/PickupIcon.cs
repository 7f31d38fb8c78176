/*
 * Screen-space marker drawn over a pickup. It joins PickupIconController's list while its renderer
 * is visible and leaves when it becomes invisible, is disabled or is destroyed. The controller
 * calls Render inside its GL quad batch, so Render only emits a batched sprite and four vertices,
 * without its own Begin or End.
 */
using UnityEngine;

class PickupIcon : MonoBehaviour 
{
	public Vector2 m_bottomLeftUV = Vector2.zero;
	public Vector2 m_topRightUV = Vector2.zero;
	public Vector2 m_lineBottomLeftUV = Vector2.zero;
	public Vector2 m_lineTopRightUV = Vector2.zero;
	public Vector2 m_lineTopOffset = new Vector2( 10.0f, 30.0f );
	public Vector2 m_iconOffset = new Vector2( 10.0f, 30.0f );
	
	public float m_size = 0.05f;
	
	public void OnBecameVisible()
	{
		// Each hook skips the call when no controller instance exists.
		if( PickupIconController.Instance() != null )
		{
			PickupIconController.Instance().Add( this );
		}
	}
	
	public void OnBecameInvisible()
	{
		if( PickupIconController.Instance() != null )
		{
			PickupIconController.Instance().Remove( this );
		}
	}
	
	void OnDisable()
	{
		if( PickupIconController.Instance() != null )
		{
			PickupIconController.Instance().Remove( this );
		}
	}
	
	void OnDestroy()
	{
		if( PickupIconController.Instance() != null )
		{
			PickupIconController.Instance().Remove( this );
		}
	}
	
	public void Render()
	{
		// assume screen is 4:3 ratio
		float sideOfIcon = m_size * Screen.width;
				
		// get position on screen
		Vector3 screenPosition = Camera.current.WorldToScreenPoint( transform.position );
		// The icon and the top of the line are the screen point moved by their own pixel offsets.
		// z is dropped when vertices are emitted.
		Vector3 lineTop = screenPosition;
		lineTop.x += m_lineTopOffset.x;
		lineTop.y += m_lineTopOffset.y;
		Vector3 iconPosition = screenPosition;
		iconPosition.x += m_iconOffset.x;
		iconPosition.y += m_iconOffset.y;
		// The icon's side is m_size times the screen width, used for both width and height. For
		// example, 0.05 x 1024 = 51.2 pixels.
		SpriteUtils.RenderBatchedSprite( iconPosition, sideOfIcon, sideOfIcon, m_bottomLeftUV, m_topRightUV );
		
		// this is a line
		GL.TexCoord2( m_lineBottomLeftUV.x, m_lineBottomLeftUV.y );
		// These four vertices form a thin quad from the object's screen point up to lineTop, two
		// pixels wide in x.
		GL.Vertex3( screenPosition.x, screenPosition.y, 0.0f );
		
		GL.TexCoord2( m_lineTopRightUV.x, m_lineTopRightUV.y );
		GL.Vertex3( lineTop.x, lineTop.y, 0.0f );
		
		GL.TexCoord2( m_lineTopRightUV.x, m_lineTopRightUV.y  ); // line width
		GL.Vertex3( lineTop.x + 2, lineTop.y, 0.0f );
		
		GL.TexCoord2( m_lineBottomLeftUV.x + 2.0f, m_lineBottomLeftUV.y ); // line width
		GL.Vertex3( screenPosition.x, screenPosition.y, 0.0f );
	}
}
