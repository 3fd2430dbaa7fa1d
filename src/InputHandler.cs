/*
 * Turns raw Unity input into game-level button and axis queries. InputHandler rescans the first
 * joystick name every two seconds to choose between keyboard and a gamepad layout. In LateUpdate
 * it either snapshots every GamepadState field through reflection from per-layout axis names, or
 * records the keyboard axes. Its static GetButton and GetAxis compare that snapshot with the
 * previous one to report holds, presses, releases and deadzone crossings. OldInputHandler answers
 * direction and action queries straight from Unity input, keeps last frame's joystick values for
 * edge detection, and restarts the game after a long Start hold or two idle minutes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public class InputHandler : MonoBehaviour
{
    /// <summary>
    /// Shared threshold: axis values whose magnitude is at or below it count as centered, and
    /// gamepad button values must exceed it to read as pressed.
    /// </summary>
    public static float deadzone = .2f;

    /// <summary>
    /// Set by the first InputHandler to run Start; CheckInputType raises the change event through
    /// this instance's delegate, whichever instance performs the check.
    /// </summary>
    public static InputHandler ih;
    public delegate void InputChangeDelegate();
    /// <summary>
    /// Invoked when CheckInputType sees the control type differ from the stored one; Start clears
    /// it on its own instance, so handlers added to that instance before its Start are lost.
    /// </summary>
    public InputChangeDelegate onInputChange;

    public enum ControlType { Xbox, PS4, PC, Switch };
    /// <summary>
    /// Only CheckInputType ever sets Xbox, PS4 or PC, so the Switch branches and bindings are never
    /// selected.
    /// </summary>
    public static ControlType control { get; private set; }

    /// <summary>
    /// Update compares Time.time against lastCheckTime, which CheckInputType refreshes on every
    /// run, to rescan joysticks every checkInputPeriod seconds.
    /// </summary>
    private float lastCheckTime;
    private float checkInputPeriod = 2f;

    /// <summary>
    /// One frame of gamepad input. Its public field names double as keys into the binding tables,
    /// and UpdateStates uses each field's type to store either the raw float or a deadzone-tested
    /// bool, so a new field needs a matching key in every layout table or the lookup throws.
    /// </summary>
    private class GamepadState
    {
        //Boolean values stored within the gamepad
        public bool A;
        public bool B;
        public bool X;
        public bool Y;
        public bool start;
        public bool select;
        public bool LB;
        public bool RB;
        public bool LT;
        public bool RT;
        public bool L3;
        public bool R3;

        //Non-boolean value stored within the gamepad
        public float LSx;
        public float LSy;
        public float RSx;
        public float RSy;
        public float Dx;
        public float Dy;
    }

    /// <summary>
    /// Parallel arrays filled in Start from GamepadState's fields: the name at index i belongs to
    /// the FieldInfo at index i, which lets the raw getters find a field by name.
    /// </summary>
    private static List<string> fieldNames = new List<string>();
    private static FieldInfo[] gamepadVals = new FieldInfo[0];
    /// <summary>
    /// Per-layout maps from GamepadState field name to a Unity input axis name; each name handed to
    /// Input.GetAxis must exist in the project's input settings.
    /// </summary>
    private static Dictionary<string, string> xboxBindings = new Dictionary<string, string>();
    private static Dictionary<string, string> ps4Bindings = new Dictionary<string, string>();
    private static Dictionary<string, string> switchBindings = new Dictionary<string, string>();

    private static bool IsKeyboard()
    {
        return control == ControlType.PC;
    }

    /// <summary>
    /// The two most recent LateUpdate snapshots; the edge queries compare them to detect presses,
    /// releases and crossings.
    /// </summary>
    private static GamepadState currentGamepad = new GamepadState();
    private static GamepadState prevGamepad = new GamepadState();
    /// <summary>
    /// Game actions resolve to GamepadState field names for gamepads, and to key codes or Unity
    /// axis names for keyboard.
    /// </summary>
    private static Dictionary<Button, string> buttonBindings = new Dictionary<Button, string>();
    private static Dictionary<Axis, string> axisBindings = new Dictionary<Axis, string>();
    private static Dictionary<Button, KeyCode> keyboardButtons = new Dictionary<Button, KeyCode>();
    private static Dictionary<Axis, string> keyboardAxes = new Dictionary<Axis, string>();
    /// <summary>
    /// Pre-seeded for both axes so the keyboard branch of GetAxis can read a previous value before
    /// the first LateUpdate.
    /// </summary>
    private static Dictionary<Axis, float> prevKeyboardAxes = new Dictionary<Axis, float> { { Axis.Horizontal, 0 }, { Axis.Vertical, 0 } };

    private void Start()
    {
        // Starting from PC means the CheckInputType call below raises onInputChange only if a
        // joystick is present.
        control = ControlType.PC;
        // The dictionaries are static and outlive any one instance; Dictionary.Add throws on a
        // duplicate key, so they are filled only while still empty.
        if (!xboxBindings.ContainsKey("A"))
            SetupDictionaries();
        if (ih == null)
        {
            ih = this;
        }
        onInputChange = null;
        // UpdateStates, SetPrevious and the raw getters all walk this array of GamepadState's
        // public fields.
        gamepadVals = typeof(GamepadState).GetFields();
        for (int i = 0; i < gamepadVals.Length; i++)
            fieldNames.Add(gamepadVals[i].Name);
        // Runs after ih is assigned, because CheckInputType raises its event through ih.
        CheckInputType();

        //Setup the icon
        interactPrefab = Resources.Load<Transform>("Prefabs/Interact Icon");

        // The Switch layout shares the Xbox skin, so the name is built from Xbox, PS4 or PC.
        string controlType = control == ControlType.Switch ? "Xbox" : control.ToString();
        // Setting initialSkinName on the loaded prefab asset affects instances created from it
        // afterwards.
        interactPrefab.GetComponent<Spine.Unity.SkeletonAnimator>().initialSkinName = "Action - " + controlType;
    }

    private void SetupDictionaries()
    {
        //Setup dictionaries
        xboxBindings.Add("A", "b0");
        xboxBindings.Add("B", "b1");
        xboxBindings.Add("X", "b2");
        xboxBindings.Add("Y", "b3");
        xboxBindings.Add("start", "b7");
        xboxBindings.Add("select", "b6");
        xboxBindings.Add("LB", "b4");
        xboxBindings.Add("RB", "b5");
        xboxBindings.Add("LT", "a9");
        xboxBindings.Add("RT", "a10");
        xboxBindings.Add("L3", "b8");
        xboxBindings.Add("R3", "b9");
        xboxBindings.Add("LSx", "a1");
        xboxBindings.Add("LSy", "a2");
        xboxBindings.Add("RSx", "a4");
        xboxBindings.Add("RSy", "a5");
        xboxBindings.Add("Dx", "a6");
        xboxBindings.Add("Dy", "a7");

        ps4Bindings.Add("A", "b1");
        ps4Bindings.Add("B", "b2");
        ps4Bindings.Add("X", "b0");
        ps4Bindings.Add("Y", "b3");
        ps4Bindings.Add("start", "b9");
        ps4Bindings.Add("select", "b8");
        ps4Bindings.Add("LB", "b4");
        ps4Bindings.Add("RB", "b5");
        ps4Bindings.Add("LT", "b6");
        ps4Bindings.Add("RT", "b7");
        ps4Bindings.Add("L3", "b10");
        ps4Bindings.Add("R3", "b11");
        ps4Bindings.Add("LSx", "a1");
        ps4Bindings.Add("LSy", "a2");
        ps4Bindings.Add("RSx", "a3");
        ps4Bindings.Add("RSy", "a6");
        ps4Bindings.Add("Dx", "a7");
        ps4Bindings.Add("Dy", "a8");

        switchBindings.Add("A", "b1");
        switchBindings.Add("B", "b0");
        switchBindings.Add("X", "b3");
        switchBindings.Add("Y", "b2");
        switchBindings.Add("start", "b7");
        switchBindings.Add("select", "b6");
        switchBindings.Add("LB", "b4");
        switchBindings.Add("RB", "b5");
        switchBindings.Add("LT", "b10");
        switchBindings.Add("RT", "b11");
        switchBindings.Add("L3", "b8");
        switchBindings.Add("R3", "b9");
        switchBindings.Add("LSx", "a1");
        switchBindings.Add("LSy", "a2");
        switchBindings.Add("RSx", "a4");
        switchBindings.Add("RSy", "a5");
        switchBindings.Add("Dx", "a6");
        switchBindings.Add("Dy", "a7");

        // Gamepad actions go through GamepadState field names rather than straight to axes, so
        // remapping an action means changing the field name here.
        buttonBindings.Add(Button.Action, "Y");
        buttonBindings.Add(Button.Jump, "A");
        buttonBindings.Add(Button.Attack, "X");

        axisBindings.Add(Axis.Horizontal, "LSx");
        axisBindings.Add(Axis.Vertical, "LSy");

        // Keyboard buttons bypass the snapshots; GetButton passes these key codes straight to
        // Unity's key queries.
        keyboardButtons.Add(Button.Action, KeyCode.Space);
        keyboardButtons.Add(Button.Jump, KeyCode.Z);
        keyboardButtons.Add(Button.Attack, KeyCode.X);

        keyboardAxes.Add(Axis.Horizontal, "Horizontal");
        keyboardAxes.Add(Axis.Vertical, "Vertical");
    }

    private void Update()
    {
        // A controller being plugged in or unplugged is noticed within roughly checkInputPeriod
        // seconds.
        if (Time.time - lastCheckTime > checkInputPeriod)
            CheckInputType();
    }

    private void CheckInputType()
    {
        ControlType newType;
        // Only the first entry decides; an empty string there selects PC just as an empty list
        // does.
        string[] names = Input.GetJoystickNames();
        if (names.Length > 0 && names[0] != string.Empty)
        {
            // Case-insensitive match on "xbox"; any other non-empty name is given the PS4 layout.
            if (names[0].ToLower().Contains("xbox"))
                newType = ControlType.Xbox;
            else
                newType = ControlType.PS4;
        }
        else
        {
            newType = ControlType.PC;
        }
        // The event fires only on an actual change, not on every scan.
        if (control != newType)
        {
            control = newType;
            //Mark event as occurring
            if (ih.onInputChange != null)
                ih.onInputChange();
        }

        lastCheckTime = Time.time;
    }

    /// <summary>
    /// Runs after every Update, so scripts querying in Update during a frame see the snapshot taken
    /// at the end of the previous frame.
    /// </summary>
    private void LateUpdate()
    {
        //Use input bindings based on what state was seen last Update
        if (!IsKeyboard())
            UpdateStates();
        else
            UpdateKeyboardAxes();
    }

    /// <summary>
    /// Rebuilds currentGamepad by reading each field's bound axis for the active layout.
    /// </summary>
    private void UpdateStates()
    {
        //Save current values as previous ones
        SetPrevious();

        //Apply those values to the current gamepad state
        for (int i = 0; i < gamepadVals.Length; i++)
        {
            float value = 0;
            switch (control)
            {
                case ControlType.Xbox:
                    value = Input.GetAxis(xboxBindings[fieldNames[i]]);
                    break;
                case ControlType.PS4:
                    value = Input.GetAxis(ps4Bindings[fieldNames[i]]);
                    break;
                case ControlType.Switch:
                    value = Input.GetAxis(switchBindings[fieldNames[i]]);
                    break;
            }
            // Float fields keep the raw value; bool fields are true only strictly above deadzone,
            // so 0.5 gives true and 0.2 gives false.
            if (gamepadVals[i].FieldType == typeof(float))
                gamepadVals[i].SetValue(currentGamepad, value);
            else
                gamepadVals[i].SetValue(currentGamepad, value > deadzone);
        }
    }

    /// <summary>
    /// Must run before UpdateStates overwrites currentGamepad, otherwise both snapshots match and
    /// no Up, Down or crossing is ever reported.
    /// </summary>
    private void SetPrevious()
    {
        for (int i = 0; i < gamepadVals.Length; i++)
            gamepadVals[i].SetValue(prevGamepad, gamepadVals[i].GetValue(currentGamepad));
    }

    /// <summary>
    /// Stores this frame's keyboard axes as the previous values GetAxis compares against next
    /// frame; the loop casts 0 and 1 to Axis.
    /// </summary>
    private void UpdateKeyboardAxes()
    {
        for (int i = 0; i < 2; i++)
            prevKeyboardAxes[(Axis)i] = Input.GetAxis(keyboardAxes[(Axis)i]);
    }

    /// <summary>
    /// Keyboard mode uses Unity's own key state; gamepad mode derives edges from the two snapshots.
    /// Example: field A false in prevGamepad and true in currentGamepad makes Jump report Down for
    /// that frame, then only State while held.
    /// </summary>
    public static bool GetButton(Button b, ButtonState s = ButtonState.State)
    {
        if (IsKeyboard())
        {
            switch (s)
            {
                case ButtonState.State:
                    return Input.GetKey(keyboardButtons[b]);
                case ButtonState.Up:
                    return Input.GetKeyUp(keyboardButtons[b]);
                case ButtonState.Down:
                    return Input.GetKeyDown(keyboardButtons[b]);
            }
        }
        else
        {
            string fieldName = buttonBindings[b];
            // buttonBindings must name a bool field, because the value is cast to bool.
            FieldInfo field = typeof(GamepadState).GetField(fieldName);
            bool currentState = (bool)field.GetValue(currentGamepad);
            bool prevState = (bool)field.GetValue(prevGamepad);

            switch (s)
            {
                case ButtonState.State:
                    return currentState;
                case ButtonState.Up:
                    return prevState && !currentState;
                case ButtonState.Down:
                    return currentState && !prevState;
            }
        }
        // Reached only for a ButtonState value not listed above.
        return false;
    }

    /// <summary>
    /// State returns the value when outside the deadzone and 0 otherwise; Positive and Negative
    /// return 1 only on the frame the value first crosses the deadzone in that direction.
    /// </summary>
    public static float GetAxis(Axis a, AxisState s = AxisState.State)
    {
        if (IsKeyboard())
        {
            float value = Input.GetAxis(keyboardAxes[a]);
            switch (s)
            {
                case AxisState.State:
                    // Keyboard example: 0.15 gives 0, and -0.6 gives -0.6.
                    return Mathf.Abs(value) > deadzone ? value : 0;
                case AxisState.Positive:
                    return value > deadzone && prevKeyboardAxes[a] <= deadzone ? 1 : 0;
                case AxisState.Negative:
                    return value < -deadzone && prevKeyboardAxes[a] >= -deadzone ? 1 : 0;
            }
        }
        else
        {
            // Gamepad Horizontal is mirrored: State returns the negated stick value and Positive
            // and Negative swap, so with LSx at -0.8, State gives 0.8 and Positive tests whether
            // the raw value dropped below -deadzone.
            int flip = a == Axis.Horizontal ? -1 : 1;
            if (flip < 0)
            {
                if (s == AxisState.Positive) s = AxisState.Negative;
                else if (s == AxisState.Negative) s = AxisState.Positive;
            }
            // axisBindings must name a float field, because the value is cast to float.
            string fieldName = axisBindings[a];
            FieldInfo field = typeof(GamepadState).GetField(fieldName);
            float currentState = (float)field.GetValue(currentGamepad);
            float prevState = (float)field.GetValue(prevGamepad);

            switch (s)
            {
                case AxisState.State:
                    return Mathf.Abs(currentState) > deadzone ? currentState * flip : 0;
                case AxisState.Positive:
                    return currentState > deadzone && prevState <= deadzone ? 1 : 0;
                case AxisState.Negative:
                    return currentState < -deadzone && prevState >= -deadzone ? 1 : 0;
            }
        }
        return 0;
    }

    /// <summary>
    /// Reads a GamepadState field by name, ignoring action bindings. An unknown name makes IndexOf
    /// return -1 and the array access throw, and a float field gives false. In keyboard mode the
    /// snapshots stop updating, so the last gamepad values remain.
    /// </summary>
    public static bool GetButtonRaw(string input, ButtonState state = ButtonState.State)
    {
        FieldInfo field = gamepadVals[fieldNames.IndexOf(input)];
        if (field.FieldType != typeof(bool)) return false;
        bool currentState = (bool)field.GetValue(currentGamepad);
        bool prevState = (bool)field.GetValue(prevGamepad);

        switch (state)
        {
            case ButtonState.State:
                return currentState;
            case ButtonState.Up:
                return prevState && !currentState;
            case ButtonState.Down:
                return currentState && !prevState;
        }

        return false;
    }

    /// <summary>
    /// Same lookup for float fields; State returns the raw value with no deadzone or mirroring,
    /// while Positive and Negative use the crossing test.
    /// </summary>
    public static float GetAxisRaw(string input, AxisState state = AxisState.State)
    {
        FieldInfo field = gamepadVals[fieldNames.IndexOf(input)];
        if (field.FieldType != typeof(float)) return 0;
        float currentState = (float)field.GetValue(currentGamepad);
        float prevState = (float)field.GetValue(prevGamepad);

        switch (state)
        {
            case AxisState.State:
                return currentState;
            case AxisState.Positive:
                return currentState > deadzone && prevState <= deadzone ? 1 : 0;
            case AxisState.Negative:
                return currentState < -deadzone && prevState >= -deadzone ? 1 : 0;
        }

        return 0;
    }

    /// <summary>
    /// Finger id tracked for touch movement (-1 for none) and the point where it landed.
    /// </summary>
    private static int moveFinger = -1;
    private static Vector2 movePoint = Vector2.zero;
    /// <summary>
    /// Anchors a virtual stick where the first left-half touch lands. Later frames return the
    /// horizontal offset, capped above at a thirty-second of the screen width, divided by that cap
    /// and rounded. On a 1920-pixel screen the cap is 60, so a 45-pixel drag gives round(0.75) = 1
    /// and a 20-pixel drag gives 0. Once the tracked finger is no longer found in the left half,
    /// tracking resets.
    /// </summary>
    private float GetTouchMove()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].position.x < Screen.width / 2f)
            {
                if (moveFinger > -1)
                {
                    if (Input.touches[i].fingerId == moveFinger)
                    {
                        float max = Screen.width / 32f;
                        float distance = Mathf.Min(max, Input.touches[i].position.x - movePoint.x);
                        return Mathf.Round(distance / max);
                    }
                }
                else
                {
                    moveFinger = Input.touches[i].fingerId;
                    movePoint = Input.touches[i].position;
                    return 0;
                }
            }
        }
        movePoint = Vector2.zero;
        moveFinger = -1;
        return 0;
    }
    /// <summary>
    /// Right-half touch state: tracked finger id (-1 for none), the time it landed, the per-frame
    /// vertical pixel movement that counts as a flick, and the hold time in seconds.
    /// </summary>
    private static int actionFinger = -1;
    private static float actionTime = 0;
    private static int jumpThreshold = 20;
    private static float holdTime = .5f;
    private static int touchAction;
    private static float touchMove;
    private static int prevTA;
    private static float prevTM;
    private static float resetTime, idleTime;
    /// <summary>
    /// Returns 1 when the tracked right-half touch moves up more than jumpThreshold pixels in a
    /// frame, -1 when it moves down that much, and 2 once held longer than holdTime without a
    /// flick; otherwise 0. The landing frame returns 0, and a finger held still for 0.6 seconds
    /// returns 2 from then on.
    /// </summary>
    private int GetTouchAction()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].position.x > Screen.width / 2f)
            {
                if (actionFinger > -1)
                {
                    if (Input.touches[i].fingerId == actionFinger)
                    {
                        if (Input.touches[i].deltaPosition.y > jumpThreshold)
                        {
                            return 1;
                        }
                        else if (Input.touches[i].deltaPosition.y < -jumpThreshold)
                        {
                            return -1;
                        }
                        else
                        {
                            if (Time.time - actionTime > holdTime)
                            {
                                return 2;
                            }
                            return 0;
                        }
                    }
                }
                else
                {
                    actionFinger = Input.touches[i].fingerId;
                    actionTime = Time.time;
                    return 0;
                }
            }
        }
        // No tracked finger was found, so the next right-half touch will be claimed.
        actionFinger = -1;
        return 0;
    }

    /// <summary>
    /// Loaded in Start, with its skin picked from the control type found at that moment.
    /// </summary>
    public static Transform interactPrefab;
}

/// <summary>
/// Every getter reads Unity input directly; LateUpdate keeps the previous frame's joystick values
/// for the press getters and runs the restart and quit shortcuts.
/// </summary>
public class OldInputHandler : MonoBehaviour
{
    private static float deadzone = .2f;

    /// <summary>
    /// Joystick values recorded at the end of each frame: indices 0 to 3 are A, B, X and Y, 4 is
    /// GetUp and 5 is GetDown.
    /// </summary>
    private static bool[] lastFrameInputs = new bool[6];

    private void Update()
    {

    }
    private void LateUpdate()
    {
        if (Input.GetAxis("Start") > 0f)
        {
            // resetTime is refreshed on every frame Start is not held, so this fires only after
            // Start is held continuously for more than 3 seconds; resetting it then means another
            // full 3 seconds for the next restart.
            if (Time.time - resetTime > 3)
            {

                // A restart also counts as activity for the idle timer.
                idleTime = Time.time;
                resetTime = Time.time;
                FadeLoader.RestartAll();
            }
        }
        else
        {
            // Idle means every listed axis reads exactly 0 and both sticks are inside the
            // deadzone.
            if (Input.GetAxis("B") == 0f && Input.GetAxis("X") == 0f && Input.GetAxis("RightStick") == 0
                && Mathf.Abs(Input.GetAxis("Horizontal")) < deadzone && Mathf.Abs(Input.GetAxis("Vertical")) < deadzone 
                && Input.GetAxis("A") == 0f && Input.GetAxis("Y") == 0f)
            {
                // After 120 idle seconds idleTime becomes -1, so the idle restart fires once and
                // stays disarmed until some input sets idleTime again.
                if (Time.time - idleTime > 120f && idleTime > -1f)
                {
                    idleTime = -1;
                    resetTime = Time.time;
                    FadeLoader.RestartAll();
                }
            }
            else
            {
                idleTime = Time.time;
            }
            // Makes the Start-hold timer count from the last frame Start was released.
            resetTime = Time.time;
        }
        //DEBUG

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        // Ctrl+Space restarts immediately, with no hold time.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                FadeLoader.RestartAll();
            }
        }
        // Recorded after every Update, so during the next frame's Update these hold the previous
        // frame's values.
        if (HasJoystick())
        {
            lastFrameInputs[0] = Input.GetAxis("A") > 0;
            lastFrameInputs[1] = Input.GetAxis("B") > 0;
            lastFrameInputs[2] = Input.GetAxis("X") > 0;
            lastFrameInputs[3] = Input.GetAxis("Y") > 0;
            lastFrameInputs[4] = GetUp();
            lastFrameInputs[5] = GetDown();
        }
    }



    // An unplugged joystick may leave an empty name in the list, which counts as none.
    private static bool HasJoystick()
    {
        string[] names = Input.GetJoystickNames();
        return names.Length > 0 && names[0] != string.Empty;
    }

    /// <summary>
    /// With a joystick the Horizontal axis must pass the deadzone; without one, either the letter
    /// key or the arrow key counts.
    /// </summary>
    public static bool GetLeft()
    {
        if (HasJoystick())
            return Input.GetAxis("Horizontal") < -deadzone;
        else
            return Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
    }

    public static bool GetRight()
    {
        if (HasJoystick())
            return Input.GetAxis("Horizontal") > deadzone;
        else
            return Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);
    }

    /// <summary>
    /// With a joystick, up means Vertical below -deadzone during dialogue and pressing A otherwise;
    /// GetDown always uses Vertical above deadzone.
    /// </summary>
    public static bool GetUp()
    {
        if (HasJoystick())
        {
            if (PlayerStats.inDialogue)
                return Input.GetAxis("Vertical") < -deadzone;
            return Input.GetAxis("A") > 0;
        }
        else
            return Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
    }

    public static bool GetDown()
    {
        if (HasJoystick())
            return Input.GetAxis("Vertical") > deadzone;
        else
            return Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow);
    }

    /// <summary>
    /// Keyboard only, even when a joystick is connected.
    /// </summary>
    public static bool GetLeftDown()
    {
        return Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow);
    }

    public static bool GetRightDown()
    {
        return Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow);
    }

    /// <summary>
    /// Joystick presses are edges against lastFrameInputs: index 4 during dialogue and index 0 (A)
    /// otherwise, so A held across both frames gives false and a fresh A press gives true.
    /// </summary>
    public static bool GetUpDown()
    {
        if (HasJoystick())
        {
            if (PlayerStats.inDialogue)
                return GetUp() && !lastFrameInputs[4];
            return Input.GetAxis("A") > 0 && (!lastFrameInputs[0]);
        }
        else
            return Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow);
    }

    /// <summary>
    /// Outside dialogue, joystick users fall back to the S and DownArrow keys.
    /// </summary>
    public static bool GetDownDown()
    {
        if (HasJoystick() && PlayerStats.inDialogue)
            return GetDown() && !lastFrameInputs[5];
        else
            return Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow);
    }

    /// <summary>
    /// Attack and jump read keyboard key-down state only.
    /// </summary>
    public static bool GetAttack()
    {
        return Input.GetKeyDown(KeyCode.X);
    }

    public static bool GetJump()
    {
        return Input.GetKeyDown(KeyCode.Z);
    }

    /// <summary>
    /// With a joystick, a fresh press of B, X or Y counts, and during dialogue a fresh A press
    /// counts too; without one, only Space does.
    /// </summary>
    public static bool GetActionDown()
    {
        bool down = false;
        if (HasJoystick())
        {
            down = ((Input.GetAxis("B") > 0 && !lastFrameInputs[1]) || (Input.GetAxis("X") > 0 && !lastFrameInputs[2]) || (Input.GetAxis("Y") > 0 && !lastFrameInputs[3]));
            if (PlayerStats.inDialogue)
            {
                down |= ((Input.GetAxis("A") > 0 && !lastFrameInputs[0]));
            }

        }
        else
        {
            down = Input.GetKeyDown(KeyCode.Space);
        }
        return down;
    }

    /// <summary>
    /// Same touch-stick logic as InputHandler.GetTouchMove, kept in OldInputHandler's own statics.
    /// </summary>
    private static int moveFinger = -1;
    private static Vector2 movePoint = Vector2.zero;
    private float GetTouchMove()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].position.x < Screen.width / 2f)
            {
                if (moveFinger > -1)
                {
                    if (Input.touches[i].fingerId == moveFinger)
                    {
                        float max = Screen.width / 32f;
                        float distance = Mathf.Min(max, Input.touches[i].position.x - movePoint.x);
                        return Mathf.Round(distance / max);
                    }
                }
                else
                {
                    moveFinger = Input.touches[i].fingerId;
                    movePoint = Input.touches[i].position;
                    return 0;
                }
            }
        }
        movePoint = Vector2.zero;
        moveFinger = -1;
        return 0;
    }
    private static int actionFinger = -1;
    private static float actionTime = 0;
    private static int jumpThreshold = 20;
    private static float holdTime = .5f;
    private static int touchAction;
    private static float touchMove;
    private static int prevTA;
    private static float prevTM;
    private static float resetTime;
    /// <summary>
    /// Same right-half touch codes as InputHandler.GetTouchAction: 1, -1, 2 or 0.
    /// </summary>
    private int GetTouchAction()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].position.x > Screen.width / 2f)
            {
                if (actionFinger > -1)
                {
                    if (Input.touches[i].fingerId == actionFinger)
                    {
                        if (Input.touches[i].deltaPosition.y > jumpThreshold)
                        {
                            return 1;
                        }
                        else if (Input.touches[i].deltaPosition.y < -jumpThreshold)
                        {
                            return -1;
                        }
                        else
                        {
                            if (Time.time - actionTime > holdTime)
                            {
                                return 2;
                            }
                            return 0;
                        }
                    }
                }
                else
                {
                    actionFinger = Input.touches[i].fingerId;
                    actionTime = Time.time;
                    return 0;
                }
            }
        }
        actionFinger = -1;
        return 0;
    }

    /// <summary>
    /// Starting at -1 keeps the idle restart disarmed until the first input is seen.
    /// </summary>
    private static float idleTime = -1;
}

/// <summary>
/// Action, Jump and Attack map to gamepad fields Y, A and X.
/// </summary>
public enum Button { Action, Jump, Attack }
/// <summary>
/// State means held now, Down means pressed this frame but not the last, and Up is the reverse.
/// </summary>
public enum ButtonState { State, Up, Down }
/// <summary>
/// UpdateKeyboardAxes casts 0 and 1 to this enum, so the order must stay Horizontal then Vertical.
/// </summary>
public enum Axis { Horizontal, Vertical }
/// <summary>
/// Positive and Negative give 1 for one frame when the axis crosses the deadzone in that direction.
/// </summary>
public enum AxisState { State, Positive, Negative }
