/*
 * Looks for one globe location worth a quick info popup: an infected city or active side mission
 * that has not been shown recently, lies within m_maxAngle of the camera position and sits in the
 * middle of the viewport. A hit is passed to ShowStaus, remembered in m_recentLocation and
 * followed by a three-second pause. A full pass with no hit clears the recent list so the same
 * locations can come up again. The coroutine is started on every enable and loops without end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuickInfoPopup : MonoBehaviour
{
    List<GlobeLocationData> m_recentLocation = new List<GlobeLocationData>(8);

    /// <summary>
    /// Angle in degrees between the location's and the camera's world position vectors.
    /// </summary>
    public float m_maxAngle = 35;

    void OnEnable()
    {
        StartCoroutine(FindAndShowInfo());
    }

    IEnumerator FindAndShowInfo()
    {
        while (true)
        {
            List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
            GlobeCamera globeCamera = GlobeCamera.Instance();
            GlobeLocationData foundLocation = null;

            // The loop stops as soon as a location is found and yields after each location that
            // does not match, so a pass over N locations takes about N frames.
            for (int i=0; i<locations.Count && foundLocation == null; i++)
            {
                GlobeLocationData location = locations[i];

                if ((location.GetLocationType() == GlobeLocationData.eLocationType.CITY && location.IsInfected()) ||
                    (location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION && location.IsSideMissionActive()))
                {
                    if (!m_recentLocation.Contains(location))
                    {
                        float angle = Vector3.Angle(location.transform.position, globeCamera.transform.position);

                        if (angle < m_maxAngle)
                        {
                            Vector3 screenPosition = globeCamera.GetCamera().WorldToViewportPoint(location.transform.position);

                            // Only the middle 60% of the viewport counts on each axis; x 0.5 with
                            // y 0.85 is rejected.
                            if (screenPosition.x > 0.2f && screenPosition.x < 0.8f &&
                                screenPosition.y > 0.2f && screenPosition.y < 0.8f)
                            {
                                foundLocation = location;
                            }
                        }
                    }
                }

                if (foundLocation == null)
                {
                    yield return 0;
                }
            }

            if (foundLocation == null)
            {
                // We didn't find anything that we haven't shown, so clear the recently shown list.
                m_recentLocation.Clear();
            }
            else
            {
                // We found something now show it
                ShowStaus(foundLocation);

                m_recentLocation.Add(foundLocation);
                yield return new WaitForSeconds(3);
            }

            yield return 0;
        }
    }

    void ShowStaus(GlobeLocationData locationData)
    {
    }
}
