/*
 * Maps abstract game and menu operations to up to two physical inputs per player, for two players,
 * and answers queries about them. Each operation owns a DoubleMapping of two AxisOrButton slots.
 * Every public query first calls CheckForInputUpdate, which polls all slots once per frame, so
 * values and press edges stay consistent for the rest of that frame. That poll also tracks the
 * mouse and uses player 0's activity to decide whether the interface is driven by the mouse and
 * which slot was used last. Bindings start from SetDefaultConfig, are overridden by Load from
 * PlayerPrefs, and are written back by Save.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonConfig : MonoBehaviour
{
    /// <summary>
    /// Every value gets its own DoubleMapping per player, and its name is part of the PlayerPrefs
    /// key. Renaming a value therefore makes Load find no saved entry for it, and its defaults are
    /// kept.
    /// </summary>
    public enum ControlOperation
    {
        // Gameplay Keys
        WalkUp, WalkDown, WalkLeft, WalkRight,
        AimUp, AimDown, AimLeft, AimRight,
        Aim,
        Shoot, AllShoot, Reload, CycleWeapon, PrimaryWeapon, SecondaryWeapon, FallbackWeapon,
        Grenades,
        CycleSoldier,
        Map, RequestExtraction, Pause,

        // Interface Keys
        SelectionUp, SelectionDown, SelectionLeft, SelectionRight,
        Confirm, Cancel,
        RotateGlobeLeft, RotateGlobeRight, TiltGlobeUp, TiltGlobeDown,
        ZoomGlobeIn, ZoomGlobeOut, SelectGlobeItem, 
        SpeedUpTimeMedium, SpeedUpTimeFast,
        ShowObjective,
        JumpToAlertLocation,

        GrenadeAimModifier
    }

    /// <summary>
    /// Button reads a KeyCode. The two axis kinds each read one half of a named input axis and
    /// report it as a magnitude from 0 to 1.
    /// </summary>
    public enum ControlType { Button, PositiveAxis, NegativeAxis }

    /// <summary>
    /// One physical binding plus its value from the current poll and the previous one; m_key is
    /// used for Button and m_axis for the axis types.
    /// </summary>
    public class AxisOrButton
    {
        public ControlType m_type;
        public KeyCode m_key;
        public string m_axis;
        float m_lastValue;
        float m_value;

        /// <summary>
        /// Moves the current value into m_lastValue, samples the input again and returns whether
        /// the value changed, so releases count as well as presses. For NegativeAxis, a raw reading
        /// of -0.8 clamps to -0.8 and is negated to 0.8, while a reading of 0.6 clamps to 0 and
        /// gives 0.
        /// </summary>
        public bool Update()
        {
            m_lastValue = m_value;
            switch (m_type)
            {
                case ControlType.Button:
                    m_value = Input.GetKey(m_key) ? 1f : 0f;
                    break;
                case ControlType.PositiveAxis:
                    m_value = Mathf.Clamp(Input.GetAxis(m_axis), 0, 1);
                    break;
                case ControlType.NegativeAxis:
                    m_value = -Mathf.Clamp(Input.GetAxis(m_axis), -1, 0);
                    break;
            }

            return m_value != m_lastValue;
        }

        public float GetValue()
        {
            return m_value;
        }

        public float GetLastValue()
        {
            return m_lastValue;
        }

        /// <summary>
        /// SetDefaultConfig passes KeyCode.None here to clear a slot.
        /// </summary>
        public void SetControls(KeyCode keycode)
        {
            m_axis = string.Empty;
            m_key = keycode;
            m_type = ControlType.Button;
        }

        /// <summary>
        /// positive chooses which half of the axis is read; Update shows how each half is scaled.
        /// </summary>
        public void SetControls(string axis, bool positive)
        {
            m_axis = axis;
            m_key = KeyCode.None;
            m_type = positive ? ControlType.PositiveAxis : ControlType.NegativeAxis;
        }
    }

    /// <summary>
    /// Pairs one operation with two input slots. In the defaults, slot 0 holds keyboard and mouse
    /// bindings and slot 1 holds gamepad bindings, and the slot index also serves as the
    /// control-scheme index.
    /// </summary>
    public class DoubleMapping
    {
        public ControlOperation operation;
        public AxisOrButton[] input = new AxisOrButton[2];
        /// <summary>
        /// Kept in ascending KeyCode order, which the BinarySearch in Update requires.
        /// </summary>
        public readonly KeyCode[] mouseButtons = new KeyCode[] { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2 };

        public DoubleMapping(ControlOperation op)
        {
            operation = op;
            for (int i = 0; i < 2; ++i)
            {
                input[i] = new AxisOrButton();
            }
        }

        /// <summary>
        /// Polls both slots and returns the index of the last slot whose value changed, skipping
        /// slots bound to the listed mouse buttons, or -1 if none changed. Because a release also
        /// counts as a change, letting go of a key reports its slot too.
        /// </summary>
        public int Update()
        {
            int opControl = -1;
            for (int i = 0; i < input.Length; ++i)
            {
                bool pressed = input[i].Update();
                if (pressed && System.Array.BinarySearch(mouseButtons, input[i].m_key) < 0)
                {
                    // we don't treat mouse buttons as having priority - they're always available for use
                    opControl = i;
                }
            }
            return opControl;
        }

        /// <summary>
        /// Takes the larger of the two slot values, so either binding alone can drive the
        /// operation; the result stays within 0 to 1 and is 0 when nothing is held.
        /// </summary>
        public float GetValue()
        {
            float maxVal = 0;
            for (int i = 0; i < input.Length; ++i)
            {
                maxVal = Mathf.Max(maxVal, input[i].GetValue());
            }
            return maxVal;
        }

        /// <summary>
        /// Detects a rising edge across THRESHOLD between the last two polls: 0.3 then 0.7 gives
        /// true, while 0.7 then 0.9 gives false. Polling happens once per frame, so every query in
        /// that frame gets the same answer.
        /// </summary>
        public bool IsPressed()
        {
            for (int i = 0; i < input.Length; ++i)
            {
                if (input[i].GetValue() >= THRESHOLD && input[i].GetLastValue() < THRESHOLD)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the text written by Save as type;name pairs, slot 0 first. A missing PlayerPrefs
        /// key gives an empty string, which splits into one element, so (i + 1) * 2 &lt;= 1 fails
        /// for both slots and their current bindings are kept.
        /// "Button;W;PositiveAxis;Joystick1Axis2;" splits into five parts and fills both slots. An
        /// unknown type or key name makes Enum.Parse throw out of Load.
        /// </summary>
        public void Load(string config)
        {
            string[] split = config.Split(';');
            // Brings the array back to exactly two slots if it was replaced with one of another
            // length; existing entries are kept and any missing ones are created below.
            System.Array.Resize(ref input, 2);
            for (int i = 0; i < input.Length; ++i)
            {
                if (input[i] == null)
                {
                    input[i] = new AxisOrButton();
                }

                if ((i + 1) * 2 <= split.Length)
                {
                    input[i].m_type = (ControlType)System.Enum.Parse(typeof(ControlType), split[i * 2]);
                    if (input[i].m_type == ControlType.Button)
                    {
                        input[i].m_key = (KeyCode)System.Enum.Parse(typeof(KeyCode), split[i * 2 + 1]);
                        input[i].m_axis = string.Empty;
                    }
                    else
                    {
                        input[i].m_key = KeyCode.None;
                        input[i].m_axis = split[i * 2 + 1];
                    }
                }
            }
        }

        /// <summary>
        /// Writes each slot as its type name followed by its key or axis name, each with a trailing
        /// semicolon. Two slots give four fields plus a final empty field, which Load never reads.
        /// </summary>
        public string Save()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < input.Length; ++i)
            {
                builder.Append(input[i].m_type);
                builder.Append(";");
                if (input[i].m_type == ControlType.Button)
                {
                    builder.Append(input[i].m_key);
                }
                else
                {
                    builder.Append(input[i].m_axis);
                }
                builder.Append(";");
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Holds one DoubleMapping for every ControlOperation value, all built in the constructor, so a
    /// lookup by any operation finds an entry.
    /// </summary>
    public class PlayerControls
    {
        public Dictionary<ControlOperation, DoubleMapping> mappingLookup = new Dictionary<ControlOperation, DoubleMapping>();

        public PlayerControls()
        {
            ControlOperation[] operations = System.Enum.GetValues(typeof(ControlOperation)) as ControlOperation[];
            foreach (ControlOperation operation in operations)
            {
                mappingLookup[operation] = new DoubleMapping(operation);
            }
        }

        /// <summary>
        /// Polls every mapping and returns the slot index from the last mapping, in dictionary
        /// enumeration order, that reported a change, or -1 if none did.
        /// </summary>
        public int Update()
        {
            int opControl = -1;
            foreach (var mapping in mappingLookup.Values)
            {
                int control = mapping.Update();
                if (control != -1)
                {
                    opControl = control;
                }
            }
            return opControl;
        }
    }

    /// <summary>
    /// Sizes m_players. The player arguments of the query methods index that array directly, so
    /// only 0 and 1 are valid.
    /// </summary>
    private const int NUM_PLAYERS = 2;
    /// <summary>
    /// An input at or above this value counts as held, and IsPressed uses it for edge detection.
    /// Buttons only ever read 0 or 1, so only analog axes fall in between.
    /// </summary>
    private const float THRESHOLD = 0.5f;
    static ButtonConfig g_instance = null;
    public PlayerControls[] m_players = new PlayerControls[NUM_PLAYERS];

    private bool m_mousePosChanged;
    private Vector2 m_mousePos;

    /// <summary>
    /// Frame number of the last poll, so CheckForInputUpdate does its work at most once per frame
    /// however many queries are made.
    /// </summary>
    float m_lastFrameUpdated;
    /// <summary>
    /// When set, GetValue and GetIsPressed return 0 or false before polling; the mouse queries
    /// ignore it.
    /// </summary>
    bool m_suppressInput = false;

    static Dictionary<string, int> ip;
    /// <summary>
    /// Player 0 operations whose press switches interface control away from the mouse.
    /// </summary>
    readonly List<ControlOperation> INTERACE_OPERATIONS = new List<ControlOperation>() { ControlOperation.SelectionLeft, ControlOperation.SelectionRight, ControlOperation.SelectionUp, ControlOperation.SelectionDown };

    /// <summary>
    /// -1 while the mouse is in use; otherwise the slot index of player 0's most recent non-mouse
    /// input.
    /// </summary>
    int m_controlScheme = -1;
    bool m_controInterfaceWithMouse = true;

    /// <summary>
    /// Lazily creates a GameObject that carries the component. AddComponent runs Awake at once on a
    /// new active object, so g_instance is set before it is returned.
    /// </summary>
    public static ButtonConfig Instance()
    {
        if (g_instance == null)
        {
            GameObject go = new GameObject("ButtonConfig");
            go.AddComponent<ButtonConfig>();
        }

        return g_instance;
    }

    /// <summary>
    /// Builds both players' mappings before SetDefaultConfig and Load, because both walk m_players.
    /// Defaults are applied first, so Load only overrides operations that have a saved entry.
    /// </summary>
    void Awake()
    {
        g_instance = this;
        DontDestroyOnLoad(gameObject);

        for (int i = 0; i < NUM_PLAYERS; ++i)
        {
            m_players[i] = new PlayerControls();
        }

        SetDefaultConfig();
        Load();
    }

    /// <summary>
    /// Runs its work on the first query of each frame. Player 1 is polled too, so its values and
    /// edges stay current, but only player 0's result feeds the control scheme.
    /// </summary>
    private void CheckForInputUpdate()
    {
        if (m_lastFrameUpdated != Time.frameCount)
        {
            int playerControlUsed = -1;
            for (int i = 0; i < NUM_PLAYERS; ++i)
            {
                int controlUsed = m_players[i].Update();
                if (i == 0)
                {
                    playerControlUsed = controlUsed;
                }
            }

            Vector2 mousePosAfter = Input.mousePosition;
            m_mousePosChanged = (mousePosAfter != m_mousePos);
            m_mousePos = mousePosAfter;

            // Pressing a selection operation hands the interface to keys or gamepad. Mouse
            // movement or a left or right click in the same frame still wins, because that check
            // comes afterwards.
            foreach (var op in INTERACE_OPERATIONS)
            {
                if (m_players[0].mappingLookup[op].IsPressed())
                {
                    m_controInterfaceWithMouse = false;
                }
            }

            // Mouse activity wins and resets the scheme to -1. Otherwise the scheme changes only
            // when player 0 changed some non-mouse input, so an idle frame keeps the previous
            // value.
            if (m_mousePosChanged || Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                m_controInterfaceWithMouse = true;
                m_controlScheme = -1;
            }
            else if (playerControlUsed != -1)
            {
                m_controlScheme = playerControlUsed;
            }

            m_lastFrameUpdated = Time.frameCount;
        }
    }

    public int GetControlSchemeIndex() { return m_controlScheme; }

    public bool IsControllingInterfaceWithMouse()
    {
        return m_controInterfaceWithMouse;
    }

    private float GetValue(ControlOperation op, int player)
    {
        if (m_suppressInput) return 0;

        CheckForInputUpdate();
        return m_players[player].mappingLookup[op].GetValue();
    }

    private bool GetIsPressed(ControlOperation op, int player)
    {
        if (m_suppressInput) return false;

        CheckForInputUpdate();
        return m_players[player].mappingLookup[op].IsPressed();
    }

    /// <summary>
    /// These mouse queries skip the m_suppressInput check, so they still poll while input is
    /// suppressed.
    /// </summary>
    public bool HasMouseMoved()
    {
        CheckForInputUpdate();
        return m_mousePosChanged;
    }

    public Vector2 GetMousePos()
    {
        CheckForInputUpdate();
        return m_mousePos;
    }

    /// <summary>
    /// True only in the frame when an input crosses THRESHOLD upward, whereas IsHeld is true in
    /// every frame while the value stays at or above it.
    /// </summary>
    public bool IsPressed(ControlOperation op, int player = 0) { return GetIsPressed(op, player); }

    public bool IsHeld(ControlOperation op, int player = 0) { return GetValue(op, player) >= THRESHOLD; }

    /// <summary>
    /// Opposite directions subtract, so holding W and S cancels out. W and D together give (1, 0,
    /// 1), with squared length 2, which is normalized to about (0.71, 0, 0.71). A half-tilted stick
    /// giving (0.5, 0, 0) is shorter than 1 and is kept as is, which preserves analog speed.
    /// </summary>
    public Vector3 GetMoveDirection(int player)
    {
        Vector3 vec = Vector3.zero;
        vec += Vector3.right * GetValue(ControlOperation.WalkRight, player);
        vec += Vector3.left * GetValue(ControlOperation.WalkLeft, player);
        vec += Vector3.forward * GetValue(ControlOperation.WalkUp, player);
        vec += Vector3.back * GetValue(ControlOperation.WalkDown, player);
        vec.y = 0;
        if (vec.sqrMagnitude > 1) vec.Normalize();

        return vec;
    }

    /// <summary>
    /// Built the same way as GetMoveDirection, from the four aim operations.
    /// </summary>
    public Vector3 GetAimDirection(int player)
    {
        Vector3 vec = Vector3.zero;
        vec += Vector3.right * GetValue(ControlOperation.AimRight, player);
        vec += Vector3.left * GetValue(ControlOperation.AimLeft, player);
        vec += Vector3.forward * GetValue(ControlOperation.AimUp, player);
        vec += Vector3.back * GetValue(ControlOperation.AimDown, player);
        vec.y = 0;
        if (vec.sqrMagnitude > 1) vec.Normalize();

        return vec;
    }

    /// <summary>
    /// Reads player 0 only and returns In minus Out, in the range -1 to 1.
    /// </summary>
    public float GetGlobeZoom()
    {
        float zoom = 0;
        zoom -= GetValue(ControlOperation.ZoomGlobeOut, 0);
        zoom += GetValue(ControlOperation.ZoomGlobeIn, 0);
        return zoom;
    }

    /// <summary>
    /// Player 0 only: x is right minus left rotation and y is tilt up minus tilt down, each in the
    /// range -1 to 1.
    /// </summary>
    public Vector2 GetGlobeRotate()
    {
        Vector2 vec = Vector2.zero;
        vec += Vector2.right * GetValue(ControlOperation.RotateGlobeRight, 0);
        vec -= Vector2.right * GetValue(ControlOperation.RotateGlobeLeft, 0);

        vec += Vector2.up * GetValue(ControlOperation.TiltGlobeUp, 0);
        vec -= Vector2.up * GetValue(ControlOperation.TiltGlobeDown, 0);

        return vec;
    }

    /// <summary>
    /// Keys are "Controls_" plus the player index, an underscore and the operation name, for
    /// example Controls_0_WalkUp; Save writes under the same keys.
    /// </summary>
    public void Load()
    {
        for (int i = 0; i < NUM_PLAYERS; ++i)
        {
            foreach (var mapping in m_players[i].mappingLookup.Values)
            {
                string config = PlayerPrefs.GetString("Controls_" + i + "_" + mapping.operation);
                mapping.Load(config);
            }
        }
    }

    /// <summary>
    /// Writes every binding for both players under the keys Load reads; this method itself never
    /// calls PlayerPrefs.Save.
    /// </summary>
    public void Save()
    {
        for (int i = 0; i < NUM_PLAYERS; ++i)
        {
            foreach (var mapping in m_players[i].mappingLookup.Values)
            {
                string save = mapping.Save();
                PlayerPrefs.SetString("Controls_" + i + "_" + mapping.operation, save);
            }
        }
    }

    /// <summary>
    /// Clears every slot of both players to Button with KeyCode.None. It then binds player 0's slot
    /// 0 to keyboard and mouse, player 0's slot 1 to joystick 1 and player 1's slot 1 to joystick
    /// 2, which leaves player 1's slot 0 unbound. Several operations read the same axis, such as
    /// SelectionUp and WalkUp, and each evaluates it on its own.
    /// </summary>
    public void SetDefaultConfig()
    {
        for (int i = 0; i < NUM_PLAYERS; ++i)
        {
            foreach (var mapping in m_players[i].mappingLookup.Values)
            {
                foreach (AxisOrButton axisOrButton in mapping.input)
                {
                    axisOrButton.SetControls(KeyCode.None);
                }
            }
        }

        m_players[0].mappingLookup[ControlOperation.SelectionUp].input[0].SetControls(KeyCode.UpArrow);
        m_players[0].mappingLookup[ControlOperation.SelectionDown].input[0].SetControls(KeyCode.DownArrow);
        m_players[0].mappingLookup[ControlOperation.SelectionLeft].input[0].SetControls(KeyCode.LeftArrow);
        m_players[0].mappingLookup[ControlOperation.SelectionRight].input[0].SetControls(KeyCode.RightArrow);
        m_players[0].mappingLookup[ControlOperation.Confirm].input[0].SetControls(KeyCode.Return);
        m_players[0].mappingLookup[ControlOperation.Cancel].input[0].SetControls(KeyCode.None);
        m_players[0].mappingLookup[ControlOperation.RotateGlobeLeft].input[0].SetControls(KeyCode.Delete);
        m_players[0].mappingLookup[ControlOperation.RotateGlobeRight].input[0].SetControls(KeyCode.PageDown);
        m_players[0].mappingLookup[ControlOperation.TiltGlobeUp].input[0].SetControls(KeyCode.Home);
        m_players[0].mappingLookup[ControlOperation.TiltGlobeDown].input[0].SetControls(KeyCode.End);
        m_players[0].mappingLookup[ControlOperation.ZoomGlobeIn].input[0].SetControls(KeyCode.Insert);
        m_players[0].mappingLookup[ControlOperation.ZoomGlobeOut].input[0].SetControls(KeyCode.PageUp);

        // Axis bindings name an input axis as a string; a negative binding reads the opposite half
        // of the same axis as its positive partner.
        m_players[0].mappingLookup[ControlOperation.SelectionUp].input[1].SetControls("Joystick1Axis2", true);
        m_players[0].mappingLookup[ControlOperation.SelectionDown].input[1].SetControls("Joystick1Axis2", false);
        m_players[0].mappingLookup[ControlOperation.SelectionLeft].input[1].SetControls("Joystick1Axis1", false);
        m_players[0].mappingLookup[ControlOperation.SelectionRight].input[1].SetControls("Joystick1Axis1", true);
        m_players[0].mappingLookup[ControlOperation.Confirm].input[1].SetControls(KeyCode.Joystick1Button0);
        m_players[0].mappingLookup[ControlOperation.Cancel].input[1].SetControls(KeyCode.Joystick1Button1);
        m_players[0].mappingLookup[ControlOperation.RotateGlobeLeft].input[1].SetControls("Joystick1Axis4", false);
        m_players[0].mappingLookup[ControlOperation.RotateGlobeRight].input[1].SetControls("Joystick1Axis4", true);
        m_players[0].mappingLookup[ControlOperation.TiltGlobeUp].input[1].SetControls("Joystick1Axis5", true);
        m_players[0].mappingLookup[ControlOperation.TiltGlobeDown].input[1].SetControls("Joystick1Axis5", false);
        m_players[0].mappingLookup[ControlOperation.ZoomGlobeIn].input[1].SetControls("Joystick1Axis3", false);
        m_players[0].mappingLookup[ControlOperation.ZoomGlobeOut].input[1].SetControls("Joystick1Axis3", true);
        m_players[0].mappingLookup[ControlOperation.SpeedUpTimeMedium].input[1].SetControls(KeyCode.Joystick1Button4);
        m_players[0].mappingLookup[ControlOperation.SpeedUpTimeFast].input[1].SetControls(KeyCode.Joystick1Button5);
        m_players[0].mappingLookup[ControlOperation.ShowObjective].input[1].SetControls(KeyCode.Joystick1Button3);
        m_players[0].mappingLookup[ControlOperation.JumpToAlertLocation].input[1].SetControls(KeyCode.Joystick1Button2);

        m_players[0].mappingLookup[ControlOperation.WalkUp].input[0].SetControls(KeyCode.W);
        m_players[0].mappingLookup[ControlOperation.WalkDown].input[0].SetControls(KeyCode.S);
        m_players[0].mappingLookup[ControlOperation.WalkLeft].input[0].SetControls(KeyCode.A);
        m_players[0].mappingLookup[ControlOperation.WalkRight].input[0].SetControls(KeyCode.D);
        m_players[0].mappingLookup[ControlOperation.Aim].input[0].SetControls(KeyCode.Mouse1);
        m_players[0].mappingLookup[ControlOperation.AimUp].input[0].SetControls(KeyCode.None);
        m_players[0].mappingLookup[ControlOperation.AimDown].input[0].SetControls(KeyCode.None);
        m_players[0].mappingLookup[ControlOperation.AimLeft].input[0].SetControls(KeyCode.None);
        m_players[0].mappingLookup[ControlOperation.AimRight].input[0].SetControls(KeyCode.None);
        m_players[0].mappingLookup[ControlOperation.Shoot].input[0].SetControls(KeyCode.Mouse0);
        m_players[0].mappingLookup[ControlOperation.AllShoot].input[0].SetControls(KeyCode.Space);
        m_players[0].mappingLookup[ControlOperation.Reload].input[0].SetControls(KeyCode.R);
        m_players[0].mappingLookup[ControlOperation.CycleSoldier].input[0].SetControls(KeyCode.Tab);
        m_players[0].mappingLookup[ControlOperation.Map].input[0].SetControls(KeyCode.M);
        m_players[0].mappingLookup[ControlOperation.PrimaryWeapon].input[0].SetControls(KeyCode.Alpha1);
        m_players[0].mappingLookup[ControlOperation.SecondaryWeapon].input[0].SetControls(KeyCode.Alpha2);
        m_players[0].mappingLookup[ControlOperation.FallbackWeapon].input[0].SetControls(KeyCode.Alpha3);
        m_players[0].mappingLookup[ControlOperation.Grenades].input[0].SetControls(KeyCode.Alpha4);
        m_players[0].mappingLookup[ControlOperation.RequestExtraction].input[0].SetControls(KeyCode.None);
        m_players[0].mappingLookup[ControlOperation.Pause].input[0].SetControls(KeyCode.None);

        // Aim and Shoot use axes 9 and 10 here, which GetMappingDescription labels as triggers for
        // recognised controllers.
        m_players[0].mappingLookup[ControlOperation.WalkUp].input[1].SetControls("Joystick1Axis2", true);
        m_players[0].mappingLookup[ControlOperation.WalkDown].input[1].SetControls("Joystick1Axis2", false);
        m_players[0].mappingLookup[ControlOperation.WalkLeft].input[1].SetControls("Joystick1Axis1", false);
        m_players[0].mappingLookup[ControlOperation.WalkRight].input[1].SetControls("Joystick1Axis1", true);
        m_players[0].mappingLookup[ControlOperation.Aim].input[1].SetControls("Joystick1Axis9", true);
        m_players[0].mappingLookup[ControlOperation.AimUp].input[1].SetControls("Joystick1Axis5", true);
        m_players[0].mappingLookup[ControlOperation.AimDown].input[1].SetControls("Joystick1Axis5", false);
        m_players[0].mappingLookup[ControlOperation.AimLeft].input[1].SetControls("Joystick1Axis4", false);
        m_players[0].mappingLookup[ControlOperation.AimRight].input[1].SetControls("Joystick1Axis4", true);
        m_players[0].mappingLookup[ControlOperation.Shoot].input[1].SetControls("Joystick1Axis10", true);
        m_players[0].mappingLookup[ControlOperation.AllShoot].input[1].SetControls(KeyCode.Joystick1Button5);
        m_players[0].mappingLookup[ControlOperation.Reload].input[1].SetControls(KeyCode.Joystick1Button2);
        m_players[0].mappingLookup[ControlOperation.CycleSoldier].input[1].SetControls(KeyCode.Joystick1Button1);
        m_players[0].mappingLookup[ControlOperation.Map].input[1].SetControls(KeyCode.Joystick1Button6);
        m_players[0].mappingLookup[ControlOperation.PrimaryWeapon].input[1].SetControls("Joystick1Axis7", true);
        m_players[0].mappingLookup[ControlOperation.SecondaryWeapon].input[1].SetControls("Joystick1Axis6", true);
        m_players[0].mappingLookup[ControlOperation.FallbackWeapon].input[1].SetControls("Joystick1Axis7", false);
        m_players[0].mappingLookup[ControlOperation.Grenades].input[1].SetControls("Joystick1Axis6", false);
        m_players[0].mappingLookup[ControlOperation.RequestExtraction].input[1].SetControls(KeyCode.Joystick1Button3);
        m_players[0].mappingLookup[ControlOperation.Pause].input[1].SetControls(KeyCode.Joystick1Button7);
        m_players[0].mappingLookup[ControlOperation.GrenadeAimModifier].input[1].SetControls(KeyCode.Joystick1Button4);

        // Player 1 gets no slot 0 defaults, and Shoot and AllShoot share one axis, split by
        // polarity.
        m_players[1].mappingLookup[ControlOperation.WalkUp].input[1].SetControls("Joystick2Axis2", true);
        m_players[1].mappingLookup[ControlOperation.WalkDown].input[1].SetControls("Joystick2Axis2", false);
        m_players[1].mappingLookup[ControlOperation.WalkLeft].input[1].SetControls("Joystick2Axis1", false);
        m_players[1].mappingLookup[ControlOperation.WalkRight].input[1].SetControls("Joystick2Axis1", true);
        m_players[1].mappingLookup[ControlOperation.Aim].input[1].SetControls(KeyCode.None);
        m_players[1].mappingLookup[ControlOperation.AimUp].input[1].SetControls("Joystick2Axis5", true);
        m_players[1].mappingLookup[ControlOperation.AimDown].input[1].SetControls("Joystick2Axis5", false);
        m_players[1].mappingLookup[ControlOperation.AimLeft].input[1].SetControls("Joystick2Axis4", false);
        m_players[1].mappingLookup[ControlOperation.AimRight].input[1].SetControls("Joystick2Axis4", true);
        m_players[1].mappingLookup[ControlOperation.Shoot].input[1].SetControls("Joystick2Axis3", false);
        m_players[1].mappingLookup[ControlOperation.AllShoot].input[1].SetControls("Joystick2Axis3", true);
        m_players[1].mappingLookup[ControlOperation.Reload].input[1].SetControls(KeyCode.Joystick2Button2);
        m_players[1].mappingLookup[ControlOperation.CycleSoldier].input[1].SetControls(KeyCode.Joystick2Button4);
        m_players[1].mappingLookup[ControlOperation.Map].input[1].SetControls(KeyCode.Joystick2Button6);
        m_players[1].mappingLookup[ControlOperation.PrimaryWeapon].input[1].SetControls("Joystick2Axis7", true);
        m_players[1].mappingLookup[ControlOperation.SecondaryWeapon].input[1].SetControls("Joystick2Axis6", true);
        m_players[1].mappingLookup[ControlOperation.FallbackWeapon].input[1].SetControls("Joystick2Axis7", false);
        m_players[1].mappingLookup[ControlOperation.Grenades].input[1].SetControls("Joystick2Axis6", false);
        m_players[1].mappingLookup[ControlOperation.RequestExtraction].input[1].SetControls(KeyCode.Joystick2Button3);
        m_players[1].mappingLookup[ControlOperation.Pause].input[1].SetControls(KeyCode.Joystick2Button7);
    }

    /// <summary>
    /// Describes player 0's binding in the slot that matches the current control scheme, so the
    /// text follows the device used last; returns an empty string while the mouse is in control.
    /// </summary>
    public string GetMappingDescriptionForControlOperation(ControlOperation operation, bool includeControllerIndex = true)
    {
        if (m_controlScheme == -1)
        {
            return string.Empty;
        }
        return GetMappingDescription(m_players[0].mappingLookup[operation].input[m_controlScheme], includeControllerIndex);
    }

    /// <summary>
    /// True when that slot's key or axis name starts with Joystick; false while the mouse scheme is
    /// active.
    /// </summary>
    public bool IsGamepadOperation(ControlOperation operation)
    {
        if (m_controlScheme == -1)
        {
            return false;
        }

        var mapping = m_players[0].mappingLookup[operation].input[m_controlScheme];
        string buttonOrAxisName = (mapping.m_type == ControlType.Button) ? mapping.m_key.ToString() : mapping.m_axis;

        return buttonOrAxisName.StartsWith("Joystick");
    }

    /// <summary>
    /// Turns a binding into display text. A key gives its KeyCode name, such as W, and an axis
    /// gives its name plus " +" or " -". Joystick1Axis2 with positive polarity becomes "Joystick
    /// 1", a newline and "Axis2 +", or "LStick Y +" in place of "Axis2 +" when controller 1 reports
    /// one of the two recognised names.
    /// </summary>
    public string GetMappingDescription(AxisOrButton mapping, bool includeControllerIndex = true)
    {
        string name = string.Empty;
        string axisPolarity = string.Empty;
        switch (mapping.m_type)
        {
            case ControlType.Button:
                name = string.Empty + mapping.m_key;
                break;
            case ControlType.PositiveAxis:
                name = mapping.m_axis;
                axisPolarity = " +";
                break;
            case ControlType.NegativeAxis:
                name = mapping.m_axis;
                axisPolarity = " -";
                break;
        }

        if (name.Contains("Joystick"))
        {
            int joystickIndex = 1;
            // The digit right after "Joystick" gives the controller; only one digit is read, so
            // controller 10 and above would be read as 1. If parsing fails, TryParse sets the
            // index to 0, which the lookup below then skips.
            int.TryParse(name.Substring("Joystick".Length, 1), out joystickIndex);
            string indexString = string.Empty;
            if (includeControllerIndex)
            {
                indexString = "Joystick " + joystickIndex + System.Environment.NewLine;
            }
            // Skips "Joystick" and one digit, leaving for example Axis2 or Button0.
            string joystickOpcode = name.Substring("JoystickX".Length);

            string[] joystickNames = Input.GetJoystickNames();
            // Guards the array access. Index 0 from a failed parse, or a controller beyond those
            // connected, skips the friendly names.
            if (joystickIndex >= 1 && joystickNames.Length >= joystickIndex)
            {
                if (joystickNames[joystickIndex - 1] == "XBOX 360 For Windows (Controller)" || joystickNames[joystickIndex-1] == "Controller (XBOX 360 For Windows)")
                {
                    Dictionary<string, string> xboxControlMapping = new Dictionary<string, string>();
                    xboxControlMapping["Button0"] = "A";
                    xboxControlMapping["Button1"] = "B";
                    xboxControlMapping["Button2"] = "X";
                    xboxControlMapping["Button3"] = "Y";
                    xboxControlMapping["Button4"] = "LB";
                    xboxControlMapping["Button5"] = "RB";
                    xboxControlMapping["Button6"] = "Back";
                    xboxControlMapping["Button7"] = "Start";
                    xboxControlMapping["Axis1"] = "LStick X";
                    xboxControlMapping["Axis2"] = "LStick Y";
                    xboxControlMapping["Axis4"] = "RStick X";
                    xboxControlMapping["Axis5"] = "RStick Y";
                    xboxControlMapping["Axis6"] = "DPad X";
                    xboxControlMapping["Axis7"] = "DPad Y";

                    // Axis3 is split by polarity, with positive labelled LT and negative RT,
                    // whereas axes 9 and 10 get their labels whatever the polarity.
                    if (joystickOpcode == "Axis3")
                    {
                        if (mapping.m_type == ControlType.PositiveAxis)
                        {
                            return indexString + "LT";
                        }
                        else
                        {
                            return indexString + "RT";
                        }
                    }
                    else if (joystickOpcode == "Axis9")
                    {
                        return indexString + "LT";
                    }
                    else if (joystickOpcode == "Axis10")
                    {
                        return indexString + "RT";
                    }
                    else if (xboxControlMapping.ContainsKey(joystickOpcode))
                    {
                        // Named sticks and pads keep their polarity suffix, as in "LStick X -";
                        // buttons get none, because their polarity string is empty.
                        return indexString + xboxControlMapping[joystickOpcode] + axisPolarity;
                    }
                }
            }
            // For unrecognised controllers or opcodes, shows the raw opcode.
            return indexString + joystickOpcode + axisPolarity;
        }

        return name + axisPolarity;
    }

    private static string GetXboxNiceName(string button)
    {
        switch (button)
        {
            case "Button0": return "A";
            default:
                return button;
        }
    }

    /// <summary>
    /// While on, IsPressed, IsHeld and the direction and globe getters see no input and do no
    /// polling. The first poll after it is turned off therefore compares against values from before
    /// suppression, unless mouse queries kept polling in the meantime.
    /// </summary>
    public void SupressInput(bool on)
    {
        m_suppressInput = on;
    }
}
