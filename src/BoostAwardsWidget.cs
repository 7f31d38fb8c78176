/*
 * Slides award rows in from the left when XP, war-point or research-point boost signals arrive,
 * stacking them below a title row and adding to the shown amount while a row is still up. Awake
 * caches the four child rows and parks each one hidden at the left offset, and Start and OnDestroy
 * register and unregister the three signal handlers. Each handler goes through OnWidgetUpdated,
 * which sums or restarts the row's value, activates the row into the next free slot and resets a
 * timer shared by all rows. Update eases every active row toward x = 0 while that timer runs, then
 * back to the hidden offset, and deactivates rows once they get there.
 */
using UnityEngine;

class BoostAwardsWidget : MonoBehaviour
{
    /// <summary>
    /// Local x of a hidden row: where rows start when they slide in and where they return before
    /// being deactivated.
    /// </summary>
    public float m_hiddenOffsetX = -250.0f;
    /// <summary>
    /// Vertical step per slot, negative so rows stack downward: slot 1 sits at y = -25 under the
    /// title at y = 0, and slot 3 at y = -75.
    /// </summary>
    public float m_slotHeight = -25.0f;
    /// <summary>
    /// Fraction of the remaining distance covered each frame by the Lerp in UpdateWidget, so the
    /// slide speed depends on frame rate.
    /// </summary>
    public float m_slideSpeed = 0.1f;

    private Transform m_titleWidget;
    private Transform m_xpWidget;
    private Transform m_scoreWidget;
    private Transform m_researchPointsWidget;

    private int m_xp = 0;
    private int m_score = 0;
    private int m_researchPoints = 0;

    /// <summary>
    /// One countdown for all rows: any award resets it to five seconds, so every visible row stays
    /// until five seconds after the latest award.
    /// </summary>
    private float m_timeToLive = 0;

    void Awake()
    {
        m_titleWidget = SetupWidget("Title");
        m_xpWidget    = SetupWidget("XP");
        m_scoreWidget = SetupWidget("Score");
        m_researchPointsWidget = SetupWidget("ResearchPoints");
    }
            
    Transform SetupWidget(string name)
    {
        // Returns null when no child has this name; positioning and hiding are then skipped and
        // null is returned.
        Transform widget = transform.FindChild(name);

        if(widget)
        {        
            Vector3 hiddenPos = widget.localPosition;
            hiddenPos.x = m_hiddenOffsetX;
            widget.localPosition = hiddenPos;

            GameObjectUtils.SetActiveRecursively(widget.gameObject, false);
        }

        return widget;
    }

    void Start()
    {
        SigslotController.RegisterSlot(this, "OnXpBoostAwarded");
        SigslotController.RegisterSlot(this, "OnWarPointsBoostAwarded");      
        SigslotController.RegisterSlot(this, "OnResearchPointsBoostAwarded");          
    }

    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnXpBoostAwarded");
        SigslotController.UnRegisterSlot(this, "OnWarPointsBoostAwarded");      
        SigslotController.UnRegisterSlot(this, "OnResearchPointsBoostAwarded");                  
    }

    void OnXpBoostAwarded(int xpBoost)
    {
        OnWidgetUpdated(m_xpWidget, ref m_xp, ref xpBoost);
    }

    void OnWarPointsBoostAwarded(int wpBoost)
    {
        OnWidgetUpdated(m_scoreWidget, ref m_score, ref wpBoost);
    }

    void OnResearchPointsBoostAwarded(int rpBoost)
    {
        OnWidgetUpdated(m_researchPointsWidget, ref m_researchPoints, ref rpBoost);
    }

    void OnWidgetUpdated(Transform widget, ref int currentValue, ref int newValue)
    {
        // A row that is already showing accumulates: +100 on screen plus a 50 award shows +150. A
        // hidden row restarts from the new amount alone.
        currentValue = widget.gameObject.activeInHierarchy ? currentValue + newValue : newValue;

        if(!widget.gameObject.activeInHierarchy)
            ActivateWidget(widget);        
            
        m_timeToLive = 5.0f;

        // The label shows the running total, not the latest increment.
        UILabel label = widget.gameObject.GetComponentInChildren<UILabel>();
        label.text = "+" + NGUIUtils.GetNiceNumber(currentValue);
    }

    void Update()
    {
        m_timeToLive -= Time.deltaTime;
        // The timer keeps falling below zero between awards; any value at or below zero means the
        // rows slide out.
        bool visible = m_timeToLive > 0.0f;

        UpdateWidget(m_titleWidget, visible);
        UpdateWidget(m_xpWidget, visible);
        UpdateWidget(m_scoreWidget, visible);
        UpdateWidget(m_researchPointsWidget, visible);
    }

    void UpdateWidget(Transform widget, bool visible)
    {
        if(widget.gameObject.activeInHierarchy)
        {
            float goalX = visible ? 0.0f : m_hiddenOffsetX;
            Vector3 pos = widget.localPosition;
            pos.x = Mathf.Lerp(pos.x, goalX, m_slideSpeed);
            widget.localPosition = pos;

            // A row is deactivated only while sliding out and once it is within 0.05 of the hidden
            // offset; while visible it just keeps easing toward x = 0.
            if(!visible && MathUtils.SloppyCompare(pos.x, goalX, 0.05f))
                GameObjectUtils.SetActiveRecursively(widget.gameObject, false);
        }
    }

    void ActivateWidget(Transform widget)
    {
        // Slot 1 is directly under the title, and each other row already active pushes this one
        // down a slot. For example, if XP and Score are showing, Research gets slot 3.
        int slot = 1;

        if(widget != m_xpWidget && m_xpWidget.gameObject.activeInHierarchy)
            ++slot;

        if(widget != m_scoreWidget && m_scoreWidget.gameObject.activeInHierarchy)
            ++slot;

        if(widget != m_researchPointsWidget && m_researchPointsWidget.gameObject.activeInHierarchy)
            ++slot;

        Vector3 pos = widget.localPosition;
        pos.x = m_hiddenOffsetX;
        pos.y = m_slotHeight * slot;
        widget.localPosition = pos;

        GameObjectUtils.SetActiveRecursively(widget.gameObject, true);
        
        // The title is placed at y = 0 and activated with the first row. After that it slides in
        // and out under the same timer as the rows.
        if(!m_titleWidget.gameObject.activeInHierarchy)
        {
            pos = m_titleWidget.localPosition;
            pos.x = m_hiddenOffsetX;
            pos.y = 0.0f;
            m_titleWidget.localPosition = pos;

            GameObjectUtils.SetActiveRecursively(m_titleWidget.gameObject, true);
        }
    }
}
