/*
 * Plays a sprite-sheet flip-book by moving the main texture's offset and scale, then waits for a
 * random pause before playing again. m_time counts up while playing and is reused as a countdown
 * while paused.
 */
using UnityEngine;

class FlipBookAnim : MonoBehaviour 
{     
     bool m_playing = true;

     public int uvAnimationTileX = 24; 
     public int uvAnimationTileY = 1; 
     public int framesPerSecond = 10;

     public float m_minPauseTime;
     public float m_maxPauseTime;
     float m_time = 0.0f;
 
     void Update()
     {
         if( m_playing )
         {
             m_time += Time.deltaTime; 
             // Frame index from elapsed time. At 10 fps, 0.35 s gives frame 3.
             int index = (int)(m_time * framesPerSecond);
 
             // Once past the last tile (24 x 1 = 24 frames by default), playback stops. The
             // texture is not touched in this branch, so the last frame drawn stays on screen
             // through the pause.
             if( index >= (uvAnimationTileX*uvAnimationTileY) )
             {
                 index = 0; // 0 is the first frame so when we complete .. we simply set it back to 0.
                 m_playing = false;
                  m_time = Random.Range( m_minPauseTime, m_maxPauseTime );
             }
             else
             {
                 Vector2 size = new Vector2 (1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
                 
                 int v = index  / uvAnimationTileX;
                 int u = index % uvAnimationTileX;
                 
                 // Row v is counted down from the top of the sheet. With one row, size.y = 1, so y
                 // = 2 - 1 - 0 = 1. Frame 5 of 24 gives x = 5/24.
                 Vector2 offset = new Vector2(u * size.x, 2.0f - size.y - (v * size.y));
                 
                 renderer.material.SetTextureOffset ("_MainTex", offset);
                 renderer.material.SetTextureScale ("_MainTex", size);
             }
         }
         else
         {
             m_time -= Time.deltaTime;
             // When the countdown ends, playback resumes with m_time at 0, so the frames restart
             // from the first.
             if( m_time < 0.0f )
             {
                 m_time = 0.0f;
                 m_playing = true;
             }
         }
     }
}
