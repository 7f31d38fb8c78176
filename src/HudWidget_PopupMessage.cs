/*
 * Queues and shows HUD popup text on three display slots (primary, secondary, tertiary), each
 * driven by a PlayMaker FSM and a SimpleStateMachine found on named child objects. Each Add call
 * shows its message at once if that slot is idle and otherwise queues it, and Update lets every
 * slot show one queued message whenever its FSM is back in the Waiting state. Pickup messages have
 * their own queue and are released only when both the secondary and tertiary slots are idle, so
 * the pickup text and its remaining-count line appear together. Awake must run before any Add
 * call, since the display array starts with empty entries.
 */
using System.Collections.Generic;
using UnityEngine;


public class HudWidget_PopupMessage : MonoBehaviour 
{
	// Generic messages as timeout in seconds
	public void AddPrimaryMessage(string text, float duration, MessageType type)
	{
        Message msg = new Message(text, duration, type);
        m_messageDisplays[0].Add(msg);
	}

	public void AddSecondaryMessage(string text, float duration, MessageType type)
	{
        Message msg = new Message(text, duration, type);
        m_messageDisplays[1].Add(msg);
	}

	public void AddTertiaryMessage(string text, float duration, MessageType type)
	{
        Message msg = new Message(text, duration, type);
        m_messageDisplays[2].Add(msg);
	}

    // Pickups
    public void AddPickupMessage(string text, float duration, MessageType type)
    {
        // The remaining count is read when the message is queued, not when it is shown; the
        // duration and type arguments are not stored, and the message always carries zero duration
        // and POSITIVE.
        m_pickupMessages.Add(new PickupMessage(text, PickupController.Instance().GetTotalPickupsRemaining()));
	}

    public enum MessageType
    {
        POSITIVE,
        NEUTRAL,
        NEGATIVE
    }

    void Awake()
    {
        g_instance = this;

        m_messageDisplays[0] = new MessageDisplay(transform.FindChild("CODE_PrimaryMessage"));
        m_messageDisplays[1] = new MessageDisplay(transform.FindChild("CODE_SecondaryMessage"));
        m_messageDisplays[2] = new MessageDisplay(transform.FindChild("CODE_TertiaryMessage"));
    }

    void Update()
    {
        foreach (MessageDisplay display in m_messageDisplays)
        {
            display.Update();
        }

        // Example: 3 remaining shows the X-remaining text with 3, 1 remaining shows the
        // single-pickup text, and 0 or less shows the all-collected text.
        if (m_pickupMessages.Count > 0 && m_messageDisplays[1].IsIdle() && m_messageDisplays[2].IsIdle())
        {
            PickupMessage msg = m_pickupMessages.PopFront();
            AddSecondaryMessage(msg.m_text, msg.m_duration, msg.m_type);

            if (msg.m_pickupsRemaining > 1)
            {
                AddTertiaryMessage(Localization.Get("TEXT_X_Pickups_Remaining", msg.m_pickupsRemaining), msg.m_duration, MessageType.POSITIVE);
            }
            else if (msg.m_pickupsRemaining == 1)
            {
                AddTertiaryMessage(Localization.Get("TEXT_One_Pickup_Remaining"), msg.m_duration, MessageType.POSITIVE);
            }
            else
            {
                AddTertiaryMessage(Localization.Get("TEXT_All_Pickups_Collected"), msg.m_duration, MessageType.POSITIVE);
            }
        }
    }

    class Message
    {
        public Message(string text, float duration, MessageType type)
        {
            m_text = text;
            m_duration = duration;
            m_type = type;
        }

        public string m_text;
        public MessageType m_type;
        public float m_duration;
    }

    class PickupMessage : Message
    {
        public PickupMessage(string text, int pickupsRemaining) : base(text, 0.0f, MessageType.POSITIVE)
        {
            m_pickupsRemaining = pickupsRemaining;
        }

        public int m_pickupsRemaining;
    }

    class MessageDisplay
    {
        public MessageDisplay (Transform root)
        {
            m_fsm = root.GetComponent<PlayMakerFSM>();
            m_state = root.GetComponentInChildren<SimpleStateMachine>();
        }

        public void Update()
        {
            if (m_messages.Count > 0 && IsIdle())
            {
                Show(m_messages.PopFront());
            }
        }

        public void Add(Message message)
        {
            if (IsIdle())
            {
                Show(message);
            }
            else
            {
                m_messages.Add(message);
            }
        }

        private void Show(Message message)
        {
            // The enum name (POSITIVE, NEUTRAL or NEGATIVE) selects the state, so the child states
            // must be named to match; the label on that state's transform gets the text before
            // ON_MESSAGE starts the FSM.
            m_state.SetState(message.m_type.ToString());
            m_state.GetCurrentStateTransform().GetComponent<UILabel>().text = message.m_text; ;
            m_fsm.SendEvent("ON_MESSAGE");
        }

        public bool IsIdle()
        {
            // A slot counts as idle only while its FSM's active state is named Waiting.
            return (m_fsm.ActiveStateName == "Waiting");
        }

        private PlayMakerFSM m_fsm;
        private SimpleStateMachine m_state;
        private List<Message> m_messages = new List<Message>();
    }

    private static HudWidget_PopupMessage g_instance;
    private MessageDisplay[] m_messageDisplays = new MessageDisplay[ 3 ]; 
    private List<PickupMessage> m_pickupMessages = new List<PickupMessage>();

    public static HudWidget_PopupMessage Instance()
    {
        return g_instance;
    }
}
