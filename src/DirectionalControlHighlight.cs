/*
 * Turns this object into a highlight for a nearby collider. At play start, Awake adds an
 * EnableTargetOnDirectionalSelect to the collider's object, aimed at this object, and can rebuild
 * the children from a prefab. It then hides this object and removes this component, so the added
 * component shows the highlight only while the collider is selected. In the editor, ticking
 * m_replaceNow rebuilds the children from the prefab once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DirectionalControlHighlight : MonoBehaviour
{
    public Collider m_collider;
    public bool m_replaceNow = false;
    public GameObject m_replaceWithPrefab;

    void Awake()
    {
        if (!Application.isPlaying)
        { return; }

        if (m_collider == null)
        {
            m_collider = transform.FindComponentInParents<Collider>();
        }

        EnableTargetOnDirectionalSelect enableTargetOnDirectionalSelect = m_collider.gameObject.AddComponent<EnableTargetOnDirectionalSelect>();
        enableTargetOnDirectionalSelect.m_target = gameObject;

        if (m_replaceWithPrefab != null)
        {
            foreach (Transform t in transform)
            { Destroy(t.gameObject); }
            GameObject g = GameObjectUtils.InstanitateUnderParent(transform, m_replaceWithPrefab);
            // The new prefab copy takes this object's layer only when that layer is not the
            // default layer 0.
            if (gameObject.layer != 0)
            { GameObjectUtils.SetLayersRecursive(g.transform, gameObject.layer); }
        }

        gameObject.SetActive(false);
        Destroy(this);
    }

    void Update()
    {
        if (Application.isPlaying)
        { return; }

        if (m_replaceNow)
        {
            m_replaceNow = false;
            // Counts down because DestroyImmediate removes each child at once, which shifts the
            // indices of later children.
            for (int i = transform.childCount - 1; i >= 0; i--)
            { DestroyImmediate(transform.GetChild(i).gameObject); }
            GameObjectUtils.InstanitateUnderParent(transform, m_replaceWithPrefab);
        }
    }
}
