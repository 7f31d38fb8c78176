/*
 * Shows or hides the roster's soldier info panel together with its linked model object, and fills
 * the title widget when a soldier is given.
 */
using UnityEngine;

class RosterSoldierInfoWidget : MonoBehaviour
{
    /// <summary>
    /// Assigned outside this code; toggled alongside this widget so the model is hidden whenever
    /// the panel is.
    /// </summary>
    public GameObject m_model;

    SoldierData m_soldier;
    SoldierInfoTitleWidget m_title;

    void Awake()
    {
        m_title = gameObject.GetComponentInChildren<SoldierInfoTitleWidget>();
    }

    public void Init(SoldierData soldier)
    {
        m_soldier = soldier;

        if (m_soldier != null)
        {
            Show();
            UpdateView();
        }
        else
        {
            // A null soldier hides the panel rather than clearing its contents.
            Hide();
        }
    }

    void Show()
    {
        gameObject.SetActive(true);
        m_model.gameObject.SetActive(true);
    }

    void Hide()
    {
        gameObject.SetActive(false);
        m_model.gameObject.SetActive(false);
    }

    void UpdateView()
    { 
        m_title.Init(m_soldier);
    }
}
