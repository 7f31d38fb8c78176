/*
 * Holds the player's inbox as a list of messages, each stamped with an ID from a running counter,
 * behind a static instance set in Awake. Marking a message read removes it from the list while the
 * counter keeps growing, so IDs are never reused. OnSerialise saves both the counter and the list,
 * so numbering continues after a load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class MessageData : MonoBehaviour
{
    /// <summary>
    /// The value 0x80 is only the initial capacity, and the list can grow past 128 entries.
    /// </summary>
    private List<Message> m_messages = new List<Message>(0x80);
    private int m_numMessagesAdded;
    private static MessageData g_instance;

    public void AddMessage(string message, eMessageType type)
    {
        // The counter is incremented before use, so IDs start at 1 and each new message's ID
        // equals the counter after the call.
        m_numMessagesAdded++;
        Message item = new Message();
        item.m_message = message;
        item.m_type = type;
        item.m_messageID = m_numMessagesAdded;
        m_messages.Add(item);
    }

    private void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// This is a linear search that returns null when the ID was removed or never issued.
    /// </summary>
    public Message FindMessage(int messageID)
    {
        for (int i = 0; i < m_messages.Count; i++)
        {
            if (m_messages[i].m_messageID == messageID)
            {
                return m_messages[i];
            }
        }
        return null;
    }

    public Message GetLastAddedMessage()
    {
        // On an empty list the index is -1, which throws ArgumentOutOfRangeException.
        return m_messages[m_messages.Count - 1];
    }

    public int GetLastAddedMessageID()
    {
        // This returns the counter rather than reading the list, so it stays correct after the
        // last message has been removed.
        return m_numMessagesAdded;
    }

    public Message GetMessage(int i)
    {
        return m_messages[i];
    }

    public int GetNumMessages()
    {
        return m_messages.Count;
    }

    public static MessageData Instance()
    {
        return g_instance;
    }

    private void OnSerialise(HashTableSerialiser profile)
    {
        profile.Serialise("m_numMessagesAdded", ref m_numMessagesAdded);
        // SerialiseList's return value is assigned back to the field, which is how loaded messages
        // replace the list.
        m_messages = profile.SerialiseList<Message>("messages", m_messages, new HashTableSerialiser.ReadObjectDelegate(Message.Read), new HashTableSerialiser.WriteObjectDelegate(Message.Write));
    }

    public void Reset()
    {
        m_messages.Clear();
        m_numMessagesAdded = 0;
        // After Reset the inbox holds two INFO messages with IDs 1 and 2.
        AddMessage("This is where messages are stored", eMessageType.INFO);
        AddMessage("Welcome to Extraction", eMessageType.INFO);
    }

    public void SetLastMessageRead()
    {
        // This removes the last entry outright, and on an empty list it throws.
        m_messages.RemoveAt(m_messages.Count - 1);
    }

    public void SetMessageRead(int messageID)
    {
        for (int i = 0; i < m_messages.Count; i++)
        {
            if (m_messages[i].m_messageID == messageID)
            {
                // The loop stops at the first match. IDs come from a counter, so at most one entry
                // should match.
                m_messages.RemoveAt(i);
                break;
            }
        }
    }

    public enum eMessageType
    {
        SOLDIER_HEALED,
        SOLDIER_TRAINED,
        SOLDIER_KILLED,
        WEAPON_RESEARCHED,
        EQUIPMENT_ORDER,
        INFO,
        CLEANUP_TEAM_KILLED,
        INVALID
    }

    public class Message
    {
        public string m_message;
        public int m_messageID;
        public eMessageType m_type = eMessageType.INVALID;

        /// <summary>
        /// Read and Write adapt Message to the serialiser's delegates through the same Serialise
        /// method, so the keys written and the keys read are identical.
        /// </summary>
        public static Message Read(object obj)
        {
            HashTableReader profile = new HashTableReader(obj as Hashtable);
            Message message = new Message();
            message.Serialise(profile);
            return message;
        }

        public void Serialise(HashTableSerialiser profile)
        {
            profile.Serialise("m_message", ref m_message);
            // The enum goes through SerialiseEnum and is cast back, and a new Message starts as
            // INVALID.
            m_type = (eMessageType) profile.SerialiseEnum("m_type", m_type);
            profile.Serialise("m_messageID", ref m_messageID);
        }

        public static object Write(object obj)
        {
            HashTableWriter profile = new HashTableWriter();
            ((Message) obj).Serialise(profile);
            return profile.GetHashtable();
        }
    }
}
