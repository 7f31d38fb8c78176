/*
 * Exposes the potential-outbreak creation of its StartPotentialOutbreakParams as a component other
 * controllers can fetch.
 */
using UnityEngine;

public class PotentialOutbreakControl : MonoBehaviour
{
    public StartPotentialOutbreakParams m_params = new StartPotentialOutbreakParams();
    public GlobeLocationData CreatePotentialOutbreak()
    {
        return m_params.CreatePotentialOutbreak();
    }
}
