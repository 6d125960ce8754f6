/*
 * Records which named input actions were pressed since the last poll. Callers forward unhandled
 * events and read the result with GetInputAndReset. The array holds -1 for "not pressed" and 0 for
 * "pressed", indexed by the ACTION_ constants.
 */
using Godot;

public class InputManager {
    public const int ACTION_DARTTHROW = 0;
    public const int ACTION_KNOCK = 1;

    float[] inputArray;
    string[] actionStrings = { "DartThrow", "Knock" };

    public InputManager() {
        resetList();
    }

    public void _UnhandledInput(InputEvent inputEvent) {
        for (int action = 0; action < actionStrings.Length; action++) {
            if (inputEvent.IsActionPressed(actionStrings[action])) {
                // Repeat presses before the next poll still leave the slot at 0.
                inputArray[action] = 0;
            }
        }
    }

    public void OnDrawFrame(float percentage) {
    }

    public float[] GetInputAndReset() {
        // A new array is then built, so the returned one is not changed by later input.
        float[] returnVal = inputArray;
        resetList();
        return returnVal;
    }

    void resetList() {
        inputArray = new float[actionStrings.Length];
        for (int x = 0; x < actionStrings.Length; x++) {
            inputArray[x] = -1;
        }
    }
}
