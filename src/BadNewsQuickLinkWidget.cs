/*
 * Counts newly infected locations as short-lived news items and lets a click jump the globe to one
 * of them. Infection signals arrive through OnLocationNewlyInfected, which only appends to
 * m_pending. Update moves pending items into m_news, queues ticker text for the first of them on
 * BattleLogWidget, drops items whose m_timeout has passed, and refreshes the counter when either
 * list changed. OnClick takes an item out of m_news, spins the globe to it, selects it in the
 * front end and shows its text on the ticker at once. Awake must run before OnEnable because
 * UpdateUi uses the label and grid it finds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BadNewsQuickLinkWidget : MonoBehaviour
{
    private UILabel m_numMessagesLabel;

    /// <summary>
    /// Optional root for the counter label and visibility toggle; left unset it falls back to this
    /// object's own transform, and then UpdateUi never hides it.
    /// </summary>
    public Transform m_root;
    private SRUIGrid m_grid;

    /// <summary>
    /// Filled by the signal handler and drained in Update, so items only join m_news on the frame
    /// loop.
    /// </summary>
    private List<NewsWidgetCommon.News> m_pending = new List<NewsWidgetCommon.News>();
    private List<NewsWidgetCommon.News> m_news = new List<NewsWidgetCommon.News>();

    void Awake()
    {
        if (m_root == null)
        {
            m_root = transform;
        }

        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(m_root, "MessageCounterLabel");
        m_grid = GetComponentInChildren<SRUIGrid>();
    }

    void OnEnable()
    {
        // Each enable starts with no visible items and a zero count.
        m_news.Clear();

        UpdateUi();

        // Registered by method name, so this string must match the handler's name; OnDisable
        // unregisters the same name.
        SigslotController.RegisterSlot(this, "OnLocationNewlyInfected");
    }

    void OnDisable()
    {
        SigslotController.UnRegisterSlot(this, "OnLocationNewlyInfected");
    }

    void OnLocationNewlyInfected(GlobeLocationData location)
    {
        NewsWidgetCommon.News news = new NewsWidgetCommon.News(NewsWidgetCommon.News.Type.LocationInfected);
        news.m_location = location;
        news.m_coords = news.m_location.GetCoords();

        news.m_text = Localization.Get("TEXT_InfectionHasSpreadToX", news.m_location.GetLocationName());

        m_pending.Add(news);
    }

    void Update()
    {
        bool dirty = false;

        // Items expire once Time.time passes their m_timeout; an item with m_timeout 12.0 is
        // dropped on the first frame where Time.time is 12.1.
        int removed = m_news.RemoveAll(a => a.m_timeout < Time.time);

        if (removed > 0)
        {
            dirty = true;
        }

        if (m_pending.Count > 0)
        {
            m_news.AddRange(m_pending);
            // Only the first pending item is sent to the ticker queue; the rest are still counted
            // in m_news.
            Notify(m_pending[0], false);
            m_pending.Clear();

            dirty = true;
        }

        if (dirty)
        {
            UpdateUi();
        }
    }

    void UpdateUi()
    {
        m_numMessagesLabel.text = "" + m_news.Count;

        // Visibility and grid reposition run only when m_root is a separate object, so this
        // component never deactivates its own GameObject.
        if (m_root != transform)
        {
            m_root.gameObject.SetActive(m_news.Count != 0);
            m_grid.repositionNow = true;
        }
    }

    public void OnClick()
    {
        if (m_news.Count == 0)
        {
            return;
        }

        // The item returned by PopFront is removed from m_news before the UI refresh, so the
        // counter already shows the reduced count.
        NewsWidgetCommon.News news = m_news.PopFront();

        UpdateUi();

        GlobeController.Instance().AutoSpinToLocation(news.m_coords);
        FrontEndStateController.Instance().OnInfectedNodeSelected(news.m_location);

        Notify(news, true);
    }

    /// <summary>
    /// instant true replaces the ticker text straight away through ShowTickerText; false adds it to
    /// BattleLogWidget's queue, which its check loop shows when the pacing allows.
    /// </summary>
    private void Notify(NewsWidgetCommon.News news, bool instant)
    {
        if (instant)
        {
            BattleLogWidget.Instance().ShowTickerText(news.m_text, news.m_location);
        }
        else
        {
            BattleLogWidget.Instance().QueueTickerText(news.m_text, news.m_location);
        }
    }
}
