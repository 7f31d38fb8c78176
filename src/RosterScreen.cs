/*
 * Runs the soldier roster screen: a filtered soldier list, info, action and training panels, and a
 * 3D model of the selected soldier under the CharacterNode transform. On transition in, the list
 * is rebuilt and the selection goes through UpdateModel. Changing soldier hides the current model
 * through the ShowHideWidget transitions and records the resource name to load. OnHidden then
 * swaps models before LoadPendingModel instantiates the new one and shows the transitions again.
 * Panels are refilled from the list's selected soldier, and the static helicopter ID set by
 * InitScreen goes to the actions panel until the screen transitions out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class RosterScreen : MonoBehaviour
{
    SoldierRosterList m_soldierList;
    RosterSoldierInfoWidget m_soldierInfo;
    RosterSoldierActionsWidget m_actions;
    SoldierTrainingWidget m_training;

    Transform m_characterModel;
    string m_modelToLoad;
    /// <summary>
    /// All ShowHideWidget components under the screen, inactive ones included; they are hidden and
    /// shown together around a model swap.
    /// </summary>
    ShowHideWidget[] m_modelTransitions;

    SoldierData m_currentSoldier;

    static int g_helicopter = -1;
    /// <summary>
    /// Called before the screen opens; the ID stays in effect until OnTransitionOutStarted resets
    /// it to -1.
    /// </summary>
    public static void InitScreen(int helicopterID)
    {
        g_helicopter = helicopterID;
    }

    void Awake()
    {
        m_soldierList = gameObject.GetComponentInChildren<SoldierRosterList>();
        m_soldierInfo = gameObject.GetComponentInChildren<RosterSoldierInfoWidget>();
        m_actions = gameObject.GetComponentInChildren<RosterSoldierActionsWidget>();
        m_training = gameObject.GetComponentInChildren<SoldierTrainingWidget>();

        m_characterModel = GameObjectUtils.FindChildTransform(transform, "CharacterNode");
        m_modelTransitions = gameObject.GetComponentsInChildren<ShowHideWidget>(true);
    }

    void OnTransitionInStarted()
    {
        m_currentSoldier = null;
        SoldierRoster.Instance().UpdateRecruits();
        // NUM asks the list to pick the first non-empty tab itself.
        m_soldierList.Init(SoldierRosterList.eFilter.NUM);

        OnSoldierSelected(); // Force update model
    }

    void OnTransitionOutStarted()
    {
        g_helicopter = -1;
        m_currentSoldier = null;
        StartCoroutine(CleanUpModel());
    }

    IEnumerator CleanUpModel()
    {
        // Waits one frame at a time until CharacterNode is no longer active in the hierarchy, and
        // only then destroys the model.
        while (m_characterModel.gameObject.activeInHierarchy)
        {
            yield return 0;
        }

        if (m_characterModel.childCount > 0
            && m_characterModel.GetChild(0))
        {
            Transform existingModel = m_characterModel.GetChild(0);
            // Detached first because Destroy is deferred to the end of the frame; without this,
            // childCount and GetChild(0) would still report the dying model.
            existingModel.transform.parent = null;
            Destroy(existingModel.gameObject);
        }
    }

    void OnSoldierSelected()
    {
        UpdateModel(m_soldierList.GetSelectedSoldier());
    }

    void UpdateModel(SoldierData soldierData)
    {
        // We don't need to update the model?
        if (m_currentSoldier == soldierData)
        {
            //only update stats if soldier isn't null
            if(soldierData != null)
            {
                UpdateStats();
            }

            return;
        }

        // A null soldier with no model present only clears m_currentSoldier. If a model is
        // present, the transitions hide it with m_modelToLoad left null, so OnHidden removes it
        // without loading a replacement.
        if (soldierData == null)
        { 
            // Hide model
            if (m_characterModel.childCount > 0)
            {
                m_modelToLoad = null;

                foreach (ShowHideWidget transition in m_modelTransitions)
                {
                    transition.Hide();
                }
            }
        }
        else
        {
            // Find what model we need to load
            m_modelToLoad = "Soldier" + soldierData.GetModelID() + "_Level" + (soldierData.GetModelLevel()).ToString();

            // If a model is present, loading waits for OnHidden; if there is none, the new model
            // loads at once.
            if (m_characterModel.childCount > 0)
            {
                foreach (ShowHideWidget transition in m_modelTransitions)
                {
                    transition.Hide();
                }
            }
            else
            {
                LoadPendingModel();
            }
        }

        // Once stored, a repeat call with the same reference refreshes only the stats, so the
        // model is not reloaded.
        m_currentSoldier = soldierData;
    }

    void OnHidden()
    {
        if (m_characterModel.childCount > 0)
        {
            // Are we trying to load the existing model?
            if (m_characterModel.GetChild(0).name == m_modelToLoad)
            {
                // A name match means the wanted model is already loaded, so it is kept and nothing
                // new is instantiated.
                m_modelToLoad = null;
            }
            else
            {
                // Remove existing model
                Transform existingModel = m_characterModel.GetChild(0);
                existingModel.transform.parent = null;
                Destroy(existingModel.gameObject);
            }
        }

        LoadPendingModel();
    }
    
    void LoadPendingModel()
    { 
        // Load that model
        if(m_modelToLoad != null)
        {
            // Loads from Resources at FrontEnd15/SoldierModels/ plus the stored name, then parents
            // the copy to CharacterNode with local position, rotation and scale reset.
            GameObject model = Resources.Load("FrontEnd15/SoldierModels/" + m_modelToLoad, typeof(GameObject)) as GameObject;
            GameObject modelGO = Instantiate(model) as GameObject;
            modelGO.name = m_modelToLoad;
            modelGO.transform.parent = m_characterModel;
            modelGO.transform.localPosition = Vector3.zero;
            modelGO.transform.localRotation = Quaternion.identity;
            modelGO.transform.localScale = Vector3.one;
        }

        // Update other actions and stats
        UpdateStats();

        foreach (ShowHideWidget transition in m_modelTransitions)
        {
            transition.Show();
        }

        // Cleared so that a later OnHidden does not load the same model again.
        m_modelToLoad = null;
    }

    void UpdateStats()
    {
        // Uses the list's current selection, which may differ from the soldier passed to
        // UpdateModel.
        SoldierData soldierData = m_soldierList.GetSelectedSoldier();
        m_soldierInfo.Init(soldierData);
        m_actions.Init(soldierData, g_helicopter);
        m_training.Init(soldierData);
    }

    void OnSoldierStatusChange(SoldierData soldier)
    {
        m_soldierList.Refresh();
    }

    void OnSoldierUpgraded(SoldierData soldier)
    {
        m_soldierList.Refresh();
        // Refreshes the list counts first, then calls UpdateModel; for the soldier already shown,
        // that only refreshes stats.
        UpdateModel(soldier);
    }
}
