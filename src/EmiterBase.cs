/*
 * Base emitter that holds its level, aim angle, queue of waiting balls and arrow switch. Balls it
 * fires subscribe to the level that Init stores. UpdateRot clamps the aim into rotRange, so 400
 * becomes 360 with the default range. ResetWaitBalls destroys each queued ball and ignores its
 * argument, and Emit does nothing in this class.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmiterBase : MonoBehaviour
{
    public Vector2 rotRange = new Vector2(0, 360);
    [HideInInspector]
    public float curRot;
    [HideInInspector]
    public Queue<Widget> waitBalls = new Queue<Widget>();
    public List<string> useBalls = new List<string>();
    [HideInInspector]
    public bool enableArrows = true;
    internal LevelBase lb;

    protected void Start()
    {
    }

    public virtual void Init(LevelBase lb)
    {
        this.lb = lb;
    }

    public virtual void UpdateRot(float rot)
    {
        curRot = Mathf.Clamp(rot, rotRange.x, rotRange.y);
    }

    public virtual void ResetWaitBalls(Queue<string> defaultQueue = null)
    {
        while (waitBalls.Count > 0)
        {
            Destroy(waitBalls.Dequeue().gameObject);
        }
    }

    public virtual void SwitchEnableArrows(bool enabled)
    {
        enableArrows = enabled;
    }

    public virtual void Emit(float delay = 0)
    {
    }
}
