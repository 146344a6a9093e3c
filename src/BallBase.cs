/*
 * Moves a ball and checks its contacts on each update tick of its LevelBase. A moving ball steps
 * along its direction, bounces off edges and passes a hit on a guide or a locked ball to that
 * Segment. A locked ball ends the game when it touches a judge edge. Eliminate shrinks the ball
 * away and then destroys it.
 */
using UnityEngine;

public class BallBase : MonoBehaviour
{
    public enum Status
    {
        IDLE,
        MOVE,
        LOCK,
        CRASH
    }

    public const float CRASH_TIME_DELTA = 0.06f;
    /// <summary>
    /// Scales the speed given to Emitor: speed 1 on a 1/60 s tick moves the ball 1 unit.
    /// </summary>
    public const float MOVE_SPEED = 60;

    [HideInInspector]
    public Status status = Status.IDLE;
    [HideInInspector]
    public EmiterBase emiterBase;
    public Widget widget { get { return GetComponent<Widget>(); } }

    private LevelBase lb;
    private Vector2 direction;
    private float speed;

    void Start()
    {
        Listen(GetComponentInParent<LevelBase>());
    }

    void OnDestroy()
    {
        if (lb != null)
        {
            lb.onInvokeUpdate -= OnInvokeUpdate;
        }
    }

    /// <summary>
    /// Subscribes only once, so Start and Emitor together never add the handler twice.
    /// </summary>
    private void Listen(LevelBase level)
    {
        if (lb == null && level != null)
        {
            lb = level;
            lb.onInvokeUpdate += OnInvokeUpdate;
        }
    }

    public void Emitor(float rot, EmiterBase emiter, float speed)
    {
        emiterBase = emiter;
        direction = Utils.xAxleDTV(rot);
        this.speed = speed * MOVE_SPEED;
        status = Status.MOVE;
        Listen(emiter.lb);
    }

    public void Lock()
    {
        status = Status.LOCK;
    }

    //飞行中反弹或贴到轮上, 贴住的球碰到判定边则失败
    private void OnInvokeUpdate(float timDelta)
    {
        if (status == Status.MOVE)
        {
            transform.position += new Vector3(direction.x, 0, direction.y) * (speed * timDelta);
        }
        else if (status != Status.LOCK)
        {
            return;
        }
        float radius = GetComponent<SphereCollider>().radius;
        foreach (Collider c in Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("envronment")))
        {
            LineEdge edge = c.GetComponent<LineEdge>();
            Widget hit = c.GetComponentInParent<Widget>();
            Segment seg = c.GetComponentInParent<Segment>();
            // A locked ball reacts only to judge edges and ignores the others.
            if (edge != null && status == Status.LOCK)
            {
                if (edge.isJudge)
                {
                    lb.EndGame();
                    return;
                }
            }
            else if (edge != null)
            {
                if (edge.NeedBonuce(transform.position, new Vector3(direction.x, 0, direction.y)))
                {
                    // Mirrors the direction about the vector the edge gives.
                    direction = Utils.vRefraction(direction, edge.BonuceVector(transform.position));
                }
            }
            else if (status == Status.MOVE && seg != null && (hit.type == Widget.Type.GUIDE || hit.GetComponent<BallBase>().status == Status.LOCK))
            {
                seg.Hit(widget, hit, Utils.xAxleVTD(direction));
                // Once the hit has locked this ball, the remaining colliders are skipped.
                if (status == Status.LOCK)
                {
                    return;
                }
            }
        }
    }

    //立即离开段, delay后缩小消失
    public void Eliminate(float rot, bool flag, float delay)
    {
        // CRASH stops the tick handler from acting on the ball. After delay seconds it shrinks to
        // zero over 0.16 s, and iTween's oncomplete then calls Remove by name.
        status = Status.CRASH;
        transform.parent = null;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInSine, "delay", delay, "time", 0.16f, "oncomplete", "Remove"));
    }

    private void Remove()
    {
        Destroy(gameObject);
    }
}
