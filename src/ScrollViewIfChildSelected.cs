/*
 * Scrolls the enclosing UIScrollView so this object stays inside its panel while it, or a
 * descendant, holds the directional selection. Each frame it compares the object's bounds, taken
 * from the collider or the widgets, with the panel's corners. It then moves the view toward the
 * overflowing edge by at most maxSpeed times the unscaled frame time, so the scrolling continues
 * even when the time scale is zero.
 */
using UnityEngine;

public class ScrollViewIfChildSelected : MonoBehaviour
{
    UIScrollView scrollView;
    public bool useColliderBounds;
    UIPanel panel;
    public float maxSpeed = 2f;
    float scale = 1f;

    void Start()
    {
        scrollView = transform.FindComponentInParents<UIScrollView>();
        panel = transform.FindComponentInParents<UIPanel>();
    }

    void Update()
    {
        if (FEScreenManager.Instance().IsTransitioning())
        { return; }

        if (DirectionalFrontendControl.Instance() == null)
        { return; }

        Collider selection = DirectionalFrontendControl.Instance().GetSelection();
        if (selection == null || !transform.IsSameOrParentOf(selection.transform))
        { return; }
        

        Bounds bounds = 
            useColliderBounds 
                ? collider.bounds
                : NGUIMath.CalculateAbsoluteWidgetBounds(transform, false, true);
        Vector3[] corners = panel.worldCorners;
        // Horizontal scrolling takes precedence: a view that can move both ways is only corrected
        // horizontally.
        if (scrollView.canMoveHorizontally)
        {
            if (bounds.min.x < corners[0].x)
            {
                // Worked example: with maxSpeed 2 and a 0.02 s frame, each step is capped at 0.04,
                // so an overflow of 0.1 closes over three frames (0.04, 0.04, 0.02).
                float dif = -Mathf.Min(Time.unscaledDeltaTime * maxSpeed, corners[0].x - bounds.min.x);
                scrollView.MoveAbsolute(Vector3.left * scale * dif);
            }
            else if (bounds.max.x > corners[2].x)
            {
                float dif = Mathf.Min(Time.unscaledDeltaTime * maxSpeed, bounds.max.x - corners[2].x);
                scrollView.MoveAbsolute(Vector3.left * scale * dif);
            }
        }
        else if (scrollView.canMoveVertically)
        {
            if (bounds.min.y < corners[0].y)
            {
                float dif = -Mathf.Min(Time.unscaledDeltaTime * maxSpeed, corners[0].y - bounds.min.y);
                scrollView.MoveAbsolute(Vector3.down * scale * dif);
            }
            else if (bounds.max.y > corners[2].y)
            {
                float dif = Mathf.Min(Time.unscaledDeltaTime * maxSpeed, bounds.max.y - corners[2].y);
                scrollView.MoveAbsolute(Vector3.down * scale * dif);
            }
        }
    }
}
