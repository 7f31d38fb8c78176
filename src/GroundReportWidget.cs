/*
 * Fills a location report panel with a location label, an infection slider and a message chosen
 * from the location's infection state. Init separates uninfected, pod, pod-linked and detached
 * cases, and within the pod and pod-linked cases picks a message by infection-level thresholds.
 * Each message is a localisation key when BuildSettings asks for localised strings, and an English
 * literal otherwise.
 */
using UnityEngine;

internal class GroundReportWidget : MonoBehaviour
{
	private GameObject m_infectionLevelGO;

	private UISlider m_infectionLevelSlider;

	private UILabel m_messageLabel;

	private UILabel m_locationLabel;

	private GlobeLocationData m_location;

	private void Awake()
	{
		// The slider is looked up under the InfectionLevel object so that the whole group can be
		// shown or hidden together.
		this.m_infectionLevelGO = GameObjectUtils.FindChildGameObject(base.transform, "InfectionLevel");
		this.m_infectionLevelSlider = this.m_infectionLevelGO.GetComponentInChildren<UISlider>();
		this.m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "ReportLabel", true);
		this.m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LocationLabel", true);
	}

	private void OnDisable()
	{
		// Drops the location reference when hidden, so the widget keeps none between uses.
		this.m_location = null;
	}

	public void Init(GlobeLocationData location)
	{
		this.m_location = location;
		float infectionLevel = location.GetInfectionLevel();
		// The location label shows the object's name, while the messages use GetLocationName.
		this.m_locationLabel.text = location.name;
		// An uninfected location hides the slider and returns here, showing either an all-clear
		// message or an outbreak warning.
		if (!location.IsInfected())
		{
			GameObjectUtils.SetActiveRecursively(this.m_infectionLevelGO, false);
			if (!location.IsOutbreakWaiting())
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					// The localised format string receives the location name as its first
					// argument.
					this.m_messageLabel.text = string.Format(Localization.Get("TEXT_GroundReport_Full"), location.GetLocationName());
				}
				else
				{
					this.m_messageLabel.text = location.GetLocationName() + " is free from infection.";
				}
			}
			else if (BuildSettings.UseLocalisedStrings())
			{
				this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Partial");
			}
			else
			{
				this.m_messageLabel.text = "The local authorities are handling the virus here. There is a chance of an outbreak so we should be prepared.";
			}
			return;
		}
		GameObjectUtils.SetActiveRecursively(this.m_infectionLevelGO, true);
		// The slider takes the same infection level that the thresholds below compare against.
		this.m_infectionLevelSlider.value = infectionLevel;
		if (location.IsZompod())
		{
			// The thresholds are strict: for example, 0.75 gives the medium message, while exactly
			// 0.7 falls through to the low one.
			if (infectionLevel > 0.9f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Zompod_High");
				}
				else
				{
					this.m_messageLabel.text = "An outbreak is going crazy. We need to cut off some infections.";
				}
			}
			else if (infectionLevel > 0.7f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Zompod_Med");
				}
				else
				{
					this.m_messageLabel.text = "The Pod is attackable but ground activity is heavy. We recommend reducing the connecting infections to weaken it.";
				}
			}
			else if (infectionLevel > 0.4f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Zompod_Low");
				}
				else
				{
					this.m_messageLabel.text = "The Pod activity is high but a strong ground team should be able to take it down.";
				}
			}
			else if (BuildSettings.UseLocalisedStrings())
			{
				this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Zompod_Weak");
			}
			else
			{
				this.m_messageLabel.text = "The Pod is weak. A ground team should be deployed before it spreads and strengthens.";
			}
		}
		else if (location.IsLinkedToZomPod())
		{
			// Pod-linked locations use lower cut-offs of 0.8 and 0.5; for example, 0.6 gives the
			// medium message.
			if (infectionLevel > 0.8f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Infection_High");
				}
				else
				{
					this.m_messageLabel.text = "The infection is high here. We recommend the surrounding locations are targeted first.";
				}
			}
			else if (infectionLevel > 0.5f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Infection_Med");
				}
				else
				{
					this.m_messageLabel.text = "The infection is moderate but a strong ground team should be able to win back the whole location.";
				}
			}
			else if (BuildSettings.UseLocalisedStrings())
			{
				this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Infection_Low");
			}
			else
			{
				this.m_messageLabel.text = "The infection is vulnerable. A ground team should be able to win back the whole location.";
			}
		}
		else if (BuildSettings.UseLocalisedStrings())
		{
			// An infected location that is neither a pod nor linked to one gets the detached
			// message whatever its level.
			this.m_messageLabel.text = Localization.Get("TEXT_GroundReport_Infection_Detached");
		}
		else
		{
			this.m_messageLabel.text = "The infection is not being fed by a Pod. A clean up chopper could finish the infection off and prevent it from attaching to another outbreak.";
		}
	}

	private void Update()
	{
	}
}
