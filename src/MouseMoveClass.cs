/*
 * Gives per-call mouse movement along each axis, scaled by 0.1, from static last-position fields
 * shared by all callers. Initialize sets those baselines to the current cursor position.
 */
using UnityEngine;

public class MouseMoveClass : MonoBehaviour {

    public static float OldmouseX=0;
    public static float NewmouseX;


    public static float OldmouseY = 0;
    public static float NewmouseY;

    public static float MoveX() {

        // On the frame the left button goes down, the baseline jumps to the cursor and 0 is
        // returned, so movement made while the button was up is not counted.
        if (Input.GetMouseButtonDown(0))
        {
            OldmouseX = Input.mousePosition.x;
            return 0;
        }

        NewmouseX = Input.mousePosition.x;
        // Example: a baseline of 100 and a cursor at 120 give 20, returned as 2. Calling again in
        // the same frame returns 0, because the baseline has already been updated.
        float Move = NewmouseX - OldmouseX;
        OldmouseX = NewmouseX;

        return Move *0.1f;
    }
    public static void Initialize()
    {
        OldmouseX = Input.mousePosition.x;
        OldmouseY = Input.mousePosition.y;
    }
    public static float MoveY()
    {

        if (Input.GetMouseButtonDown(0))
        {
            OldmouseY= Input.mousePosition.y;
            return 0;
        }

        NewmouseY = Input.mousePosition.y;
        float Move = NewmouseY - OldmouseY;
        OldmouseY = NewmouseY;

        return Move*0.1f;
    }

    
}
