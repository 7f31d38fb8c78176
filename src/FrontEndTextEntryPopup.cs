/*
 * A keyboard text-entry popup: Enter shows it, clears its text and stores a callback; Update feeds
 * each frame's typed characters into a StringBuilder at an insertion point; OnGUI draws the
 * current text in a centred box; and Exit hides it and hands the trimmed text to the stored
 * callback.
 */
using UnityEngine;
using System.Text;


public delegate void OnTextEnteredCallback(string newText);

public class FrontEndTextEntryPopup : MonoBehaviour
{
    private StringBuilder m_stringBuilder = new StringBuilder();
        
    public bool m_autoCorrect = false;
    public bool m_multiline = false;
    public bool m_secure = false;
    public bool m_alert = false;
    private string m_text;
    private int m_insertionPoint;
    OnTextEnteredCallback m_textEntryCallback;


    void Start()
    {
        // Hides the popup at startup, and because no callback has been stored yet, none fires.
        Exit();
    }


    void Update()
    {
        ProcessKeyboard();
    }


    public void Enter(OnTextEnteredCallback callback)
    {
        gameObject.SetActive(true);
        enabled = true;

        m_textEntryCallback = callback;
        m_text = string.Empty;
        m_insertionPoint = 0;

        // Both branches leave the builder holding exactly m_text, because Replace swaps the whole
        // current contents for it, so "abc" becomes "".
        if (m_stringBuilder.Length > 0)
            m_stringBuilder.Replace(m_stringBuilder.ToString(), m_text);
        else
            m_stringBuilder.Append(m_text);
    }


    public void Exit()
    {
        gameObject.SetActive(false);
        enabled = false;
        if (m_textEntryCallback != null)
        {
            // Trim('\n') strips only newline characters at the two ends, so newlines in the middle
            // of the text stay.
            m_text = m_text.Trim('\n');
            m_textEntryCallback(m_text);
        }
    }


    public string GetText() { return m_text; }


    void ProcessKeyboard()
    {
        if (Input.inputString.Length == 0)
            return;

        m_insertionPoint = Mathf.Clamp(m_insertionPoint, 0, m_text.Length);
        if (m_stringBuilder.Length > 0)
            m_stringBuilder.Replace(m_stringBuilder.ToString(), m_text);
        else
            m_stringBuilder.Append(m_text);

        foreach (char c in Input.inputString)
        {
            // 0x08 is backspace. With "abc" and the point at 3, the point moves to 2 and "c" is
            // removed, leaving "ab".
            if (c == 0x08)
            {
                m_insertionPoint = Mathf.Max(0, m_insertionPoint - 1);
                if (m_insertionPoint < m_stringBuilder.Length)
                    m_stringBuilder.Remove(m_insertionPoint, 1);
            }
            else
            {
                m_stringBuilder.Insert(m_insertionPoint, c);
                ++m_insertionPoint;
            }
        }

        m_text = m_stringBuilder.ToString();

        // Return is checked only in frames that have typed input, because of the early return at
        // the top.
        if (Input.GetKey(KeyCode.Return))
        {
            Exit();
        }
    }


    void OnGUI()
    {
        // On a 1000x500 screen the box spans x 350 to 650 and y 200 to 300, and the label sits
        // inset at x 380 to 620 and y 225 to 300.
        GUI.Box(new Rect(Screen.width * 0.35f, Screen.height * 0.4f, Screen.width * 0.3f, Screen.height * 0.2f), "Enter text");
        GUI.Label(new Rect(Screen.width * 0.38f, Screen.height * 0.45f, Screen.width * 0.24f, Screen.height * 0.15f), m_text);
    }

}
