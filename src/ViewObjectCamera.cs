/*
 * Briefly cuts to a view of an object, then returns to a chosen camera. ViewObject places this
 * object at an offset from the target, looking at it, and starts UpdateCamera. UpdateCamera waits
 * until the time scale is at least 1, adds a pause request and blends InGameCamera here. It then
 * holds for the option's duration, blends back and removes the request. The waits use real time
 * and manual interpolation updates, so they still advance under a pause, and OnDisable removes the
 * request if the sequence is cut off.
 */
using System.Collections;
using UnityEngine;

class ViewObjectCamera : MonoBehaviour
{
    static private ViewObjectCamera g_instance = null;

    static public ViewObjectCamera Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public class Options
    {
        public Options()
        {
            // The default offset is 75% of PlayerCamera's current offset, so PlayerCamera.Instance
            // must exist when an Options is created.
            m_offset = PlayerCamera.Instance().m_positionOffset * 0.75f;
            m_duration = 2.0f;
            m_returnToCamera = PlayerCamera.Instance().gameObject;
        }

        public Vector3 m_offset;
        public float m_duration;
        public GameObject m_returnToCamera;
    }

    void OnDisable()
    {
        TimeScaleController.Instance().RemovePauseRequest(gameObject);
    }

    /// <summary>
    /// Starting far in the past makes GetTimeSinceLastUsed large before any view.
    /// </summary>
    private float m_timeOfLastViewedObject = -1000;
    public float GetTimeSinceLastUsed()
    {
        return Time.time - m_timeOfLastViewedObject;
    }

    public void ViewObject(GameObject objectToView)
    {
        ViewObject(objectToView, new Options());
    }

    public void ViewObject(GameObject objectToView, Vector3 positionOffset)
    {
        Options options = new Options();
        options.m_offset = positionOffset;
        ViewObject(objectToView, options);
    }

    public void ViewObject(GameObject objectToView, Options options)
    {
        m_timeOfLastViewedObject = Time.time;

        transform.position = objectToView.transform.position + options.m_offset;
        transform.LookAt(objectToView.transform.position);

        StartCoroutine(UpdateCamera(options));
    }

    private bool m_viewingObject = false;
    public bool IsViewingObject()
    {
        return m_viewingObject;
    }

    IEnumerator UpdateCamera(Options options)
    {
        m_viewingObject = true;

        // sometimes we get called super early in the death triggers, and then the time scale doesnt get reset correctly afterwards
        while (Time.timeScale < 1)
        {
            yield return 0;
        }
        TimeScaleController.Instance().AddPauseRequest(gameObject, 0.0f);

        InGameCamera camera = InGameCamera.Instance();
        camera.InterpToNewTarget(gameObject, 1.0f);

        float lastUpdateTime = Time.realtimeSinceStartup;
        while (camera.IsInterpolating())
        {
            yield return 0;
            // Real elapsed time is passed in because the pause request may stop scaled time.
            camera.ManuallyUpdateInterpolation(Time.realtimeSinceStartup - lastUpdateTime);
            lastUpdateTime = Time.realtimeSinceStartup;
        }

        float timeToFinish = Time.realtimeSinceStartup + options.m_duration;

        while (Time.realtimeSinceStartup < timeToFinish)
        {
            yield return 0;
        }

        camera.InterpToNewTarget(options.m_returnToCamera, 1.0f);

        lastUpdateTime = Time.realtimeSinceStartup;
        while (camera.IsInterpolating())
        {
            yield return 0;
            camera.ManuallyUpdateInterpolation(Time.realtimeSinceStartup - lastUpdateTime);
            lastUpdateTime = Time.realtimeSinceStartup;
        }

        TimeScaleController.Instance().RemovePauseRequest(gameObject);

        m_viewingObject = false;
    }
}
