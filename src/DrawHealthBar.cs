/*
 * Draws a coloured health bar over its object in screen space with immediate-mode GL, and is
 * registered with the HealthBars registry while enabled. On enable it waits frame by frame until
 * the registry exists and then adds itself; on disable it removes itself.
 */
using UnityEngine;
using System.Collections;

public class DrawHealthBar : MonoBehaviour {
	
	Health m_health;
	
	void Awake() {
		m_health = gameObject.GetComponent<Health>();
	}
	
	void OnEnable() {
		StartCoroutine(AddToController());
	}
	
	IEnumerator AddToController() {
		
		while (HealthBars.Instance() == null) {
			yield return 0;
		}
		
		HealthBars.Instance().AddHealthBar(this);
	}
	
	void OnDisable() {
		if (HealthBars.Instance() != null) {
			HealthBars.Instance().RemoveHealthBar(this);
		}
	}
	
	public void Render(Vector2 offset, Vector2 size) {
		
		// The bar stays hidden once health has gone unchanged for more than five seconds.
		if (m_health.GetTimeSinceLastChange() > 5.0f)
			return;
		
		float healthPercentage = m_health.GetHealth();
		
		Vector3 screenCoords = Camera.main.WorldToScreenPoint(transform.position);
		screenCoords.x += offset.x;
		screenCoords.y += offset.y;

		// Size is a fraction of the screen, so 0.05 of a 1920-pixel width gives a 96-pixel bar,
		// centred on the object's screen point plus the pixel offset.
		float w = (size.x * Screen.width);
		float h = (size.y * Screen.height);

		float x = screenCoords.x - w/2.0f;
		float y = screenCoords.y - h/2.0f;

		// The colour runs from red at 0 to green at 1; health 0.25 gives (0.75, 0.25, 0).
		Color col = new Color(1.0f - healthPercentage, healthPercentage, 0.0f, 1.0f);

		// The fill spans health times the width, while the white outline below always spans the
		// full width.
		GL.Color(col);
		GL.Begin(GL.QUADS);			
		GL.Vertex3(x,y,0);		
		GL.Vertex3(x + w * healthPercentage,y,0);		
		GL.Vertex3(x + w * healthPercentage,y + h,0);		
		GL.Vertex3(x,y + h,0);	
		GL.End();

		GL.Color(Color.white);
		GL.Begin(GL.LINES);			
		GL.Vertex3(x, y,0);		
		GL.Vertex3(x + w, y,0);		

		GL.Vertex3(x + w, y,0);		
		GL.Vertex3(x + w, y + h,0);		
	
		GL.Vertex3(x + w, y + h,0);		
		GL.Vertex3(x, y + h,0);		

		GL.Vertex3(x, y + h,0);		
		GL.Vertex3(x, y,0);		
		GL.End();
	}
}
