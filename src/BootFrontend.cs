using UnityEngine;
using System.Collections;

class BootFrontend : MonoBehaviour
{

	public GameObject m_prinetiaLogo;
	public GameObject m_LoadingScreenLogo;
	public GameObject m_LoadingScreenSpinner;
	public GameObject m_blackPanel;
	public int m_yieldFrames = 10;

	/// <summary>
	/// UI input stays off until the logo fade in Start finishes.
	/// </summary>
	void Awake ()
	{
		Device.ClearShaderCache ();

		UICamera.ignoreInput = true;
		GameObjectUtils.SetActiveRecursively(m_prinetiaLogo,false);
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenLogo,false);
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenSpinner,true);
		GameObjectUtils.SetActiveRecursively(m_blackPanel,true);
		
		// For mobile devices that support it, make the game never go to sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		SetupExceptionHandler();
	}

	IEnumerator Start ()
	{
		int i = 0;
		// With m_yieldFrames at zero or below, the game boots at once.
		while ( i < m_yieldFrames ) { // wait for a few frames to let the game settle down before we boot it

			yield return 0;

			i++;
		}

		FlowController.Instance ().BootGame ();// if flow controller hasnt been instantiated yet this will create it

		GameObjectUtils.SetActiveRecursively(m_prinetiaLogo,true);
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenLogo,true);

		yield return 0; // wait one frame to let flow controller instantiate
		yield return 0; // wait one frame to let flow controller instantiate
        
        //huge hack because flow controller dynamically creates ExtractionData/Globe at runtime and we need to wait until they are constructed
        while (ExtractionData.Instance() == null || GlobeDataController.Instance() == null || Globe.Instance() == null)
        {
            yield return 0;
        }

        // turn off camera
        GlobeController.Instance().EnableCameraAndLensFlare(false);

		// Turn off VSync for now
		QualitySettingsManager.Instance().VSyncEnabled = false;
        
        //Set up default language for every fresh launch
		Localization.language = "English";
		
		
		GameObjectUtils.SetActiveRecursively(m_LoadingScreenSpinner,false);

		Renderer[] loading_logo_renderers = this.gameObject.GetComponentsInChildren<Renderer>();
		//fade out both logos
		float alpha = 1.0f;
		// A rate of 0.5 per second fades alpha from 1 to 0 in about two seconds.
		while ( alpha > 0 ) {
						
			
			alpha = Mathf.MoveTowards(alpha,0.0f,0.5f*Time.deltaTime);
			
			foreach( Renderer renderer in loading_logo_renderers )
			{
				// Only materials with a _Color property fade; other renderers stay as they are.
				if( renderer.material.HasProperty("_Color") )
				{	
					Color colour = renderer.material.GetColor("_Color");
					colour.a = alpha;
					renderer.material.SetColor("_Color", colour);
				}
			}
			yield return 0;
		}
		// The boot object removes itself once input is back on.
		UICamera.ignoreInput = false;
		Destroy(this.gameObject);
	}

	void SetupExceptionHandler() {
	}
}
