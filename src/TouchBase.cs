/*
 * Turns the state of mouse button 0 into touch events for a single handler, passing the press
 * point with each event. RegistTouchFunc must be called before InvokeUpdate runs on a tick with
 * the button down.
 */
using UnityEngine;

public enum TouchBaseType
{
    TouchBegin,
    TouchMove,
    TouchFinished
}

public class TouchBase : MonoBehaviour
{
    public delegate void OnTouch(int index, TouchBaseType touchType, Vector2 startPos, Vector2 touchPos);

    private OnTouch onTouch;
    private Vector2 startPos;

    public void RegistTouchFunc(OnTouch func)
    {
        onTouch = func;
    }

    public void InvokeUpdate(float timDelta)
    {
        Vector2 touchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        // This is checked first because the button also counts as held on the tick it is pressed,
        // so a press gives TouchBegin rather than TouchMove.
        if (Input.GetMouseButtonDown(0))
        {
            startPos = touchPos;
            onTouch(0, TouchBaseType.TouchBegin, startPos, touchPos);
        }
        else if (Input.GetMouseButton(0))
        {
            onTouch(0, TouchBaseType.TouchMove, startPos, touchPos);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            onTouch(0, TouchBaseType.TouchFinished, startPos, touchPos);
        }
    }
}
