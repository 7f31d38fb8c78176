/*
 * Gives an object a research pickup that appears where the object dies, with a floating icon shown
 * while the object's mesh is on screen. Start builds the icon, the hidden pickup and a visibility
 * relay. OnKilled reveals the pickup and hides the icon. OnDisable tears the icon and this
 * component down for good.
 */
using System.Collections.Generic;
using UnityEngine;

// Droper drops the attached object when I am killed.
class DropIntelWhenKilled : MonoBehaviour
{
    GameObject m_pickup;

    PickupIcon      m_icon;
    RelayVisibilityMessages m_visibilityRelay;


	// Use this for initialization
	void Start()
	{
        // Child two units above the object, so the icon rides along with it.
        GameObject iconOffset = new GameObject("IconOffset");
        iconOffset.transform.parent = transform;
        iconOffset.transform.localPosition = new Vector3(0, 2.0f, 0);

        GameObject iconPrefab = Resources.Load("Extraction15/PickUps/ResearchPickup", typeof(GameObject)) as GameObject;
        m_pickup = Instantiate(iconPrefab) as GameObject;
        // The pickup is a root object, so it does not follow or get destroyed with this object,
        // and it stays hidden until a kill.
        m_pickup.transform.parent = null;
        m_pickup.transform.localPosition = Vector3.zero;
        m_pickup.transform.localRotation = Quaternion.identity;
        m_pickup.name = "IntelDrop " + gameObject.name;
        // The hidden pickup is named after its owner so it can be told apart among several drops.
        GameObjectUtils.SetActiveRecursively(m_pickup, false);

        m_icon = iconOffset.AddComponent<PickupIcon>();
        m_icon.m_bottomLeftUV = new Vector2(0.5f, 0f);
        m_icon.m_topRightUV = new Vector2(1f, 0.5f);
        m_icon.m_lineBottomLeftUV = new Vector2(0.7f, 0.4f);
        m_icon.m_lineTopRightUV = new Vector2(0.7f, 0.4f);
        m_icon.m_size = 0.035f;
        m_icon.m_iconOffset = new Vector2(5.0f, 10f);
        m_icon.m_lineTopOffset = new Vector2(8.0f, 14f);

        GameObject visibilityGameObject = null;

        // The relay goes on the first skinned mesh in the children, or else on the first plain
        // mesh. Its visible and invisible callbacks switch the icon on and off with that renderer.
        SkinnedMeshRenderer skinRen = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if(skinRen != null)
        {
            visibilityGameObject = skinRen.gameObject;
        }
        else
        {
            MeshRenderer renderer = gameObject.GetComponentInChildren<MeshRenderer>();
            visibilityGameObject = renderer.gameObject;
        }

        m_visibilityRelay = visibilityGameObject.AddComponent<RelayVisibilityMessages>();

        m_visibilityRelay.m_visibleCallbacks.Add(m_icon.OnBecameVisible);
        m_visibilityRelay.m_invisibleCallbacks.Add(m_icon.OnBecameInvisible);
    }

    /// <summary>
    /// The delegate removals match the handlers added in Start, because delegates with the same
    /// target and method compare equal. Because this component destroys itself here, disabling it
    /// even once removes the drop icon permanently.
    /// </summary>
    void OnDisable()
    {
        m_visibilityRelay.m_visibleCallbacks.Remove(m_icon.OnBecameVisible);
        m_visibilityRelay.m_invisibleCallbacks.Remove(m_icon.OnBecameInvisible);
        UnityEngine.Object.Destroy(this);
        UnityEngine.Object.Destroy(m_icon.gameObject);
    }


	// Called message from health script.
    void OnKilled(bool killedByPlayer)
    {
        // The pickup is moved to the object's position at death after it has been activated.
        GameObjectUtils.SetActiveRecursively(m_pickup, true);
        m_pickup.transform.position = transform.position;

        m_icon.gameObject.SetActive(false);
    }
}
