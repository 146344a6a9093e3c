/*
 * Runs the player's cannon: it keeps two waiting balls, turns the cannon, fires the front ball and
 * draws a bouncing aim preview made of arrow segments. Init finds the cannon children, reads the
 * line count, aims at the middle of rotRange and fills the queue. Emit dequeues the front ball,
 * hands it to BallBase.Emitor and refills the queue. UpdateBallQueue and UpdateRot share
 * waitBalls, arrows and arrowPath. Every refill ends in UpdateRot, so the preview is redrawn
 * whenever the front ball or the aim changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EmiterClassic : EmiterBase {
    private Transform cannon;
    private SpriteRenderer cannon_ring;
    /// <summary>
    /// Aim preview segments, maxLineNum of them, parented to the cannon; the whole set is destroyed
    /// and rebuilt when the front ball's suffix changes.
    /// </summary>
    private List<Widget> arrows = new List<Widget>();
    /// <summary>
    /// Prefab name of the current arrows; only its last character is compared with the front ball's
    /// loadPath.
    /// </summary>
    private string arrowPath = string.Empty;
    private int maxLineNum;

    void Start () {
        base.Start();
    }

    public override void Init (LevelBase lb) {
        base.Init(lb);
        // The cannon has to be found before UpdateRot runs, and maxLineNum has to be set before
        // UpdateBallQueue, because it sets how many arrows are built.
        cannon = transform.Find("cannon_user");
        cannon_ring = cannon.Find("cannon_ring_user").GetComponent<SpriteRenderer>();
        maxLineNum = GameUser.Instance.lines;

        // Starts aimed at the middle of the range, e.g. rotRange (30, 150) gives 90.
        UpdateRot((rotRange.y + rotRange.x) / 2);
        UpdateBallQueue();
    }

    public override void ResetWaitBalls(Queue<string> defaultQueue = null) {
        base.ResetWaitBalls(defaultQueue);
        UpdateBallQueue(defaultQueue);
    }

    public override void SwitchEnableArrows(bool enabled) {
        base.SwitchEnableArrows(enabled);
        UpdateRot(curRot);
    }

    /// <summary>
    /// Tops waitBalls up to two. New balls appear small behind the front slot, and when any ball
    /// was added the head is moved to the firing spot and the arrows are matched to it.
    /// </summary>
    private void UpdateBallQueue(Queue<string> defaultQueue = null) {
        bool added = false;
        for(int i = 0; i < 2; i ++) {
            if(waitBalls.Count <= i) {
                Widget ball = null;
                // Source order is a non-empty defaultQueue, then this emitter's useBalls, then the
                // level's useBalls, with a seeded random pick in the last two cases.
                if(defaultQueue == null || defaultQueue.Count <= 0) {
                    if (useBalls.Count <= 0)
                    {
                        ball = Widget.Create("prefabs/ball", lb.game.ballThemeIndex, lb.useBalls[Utils.getRandomBySeed() % lb.useBalls.Count]);
                    }
                    else
                    {
                        ball = Widget.Create("prefabs/ball", lb.game.ballThemeIndex, useBalls[Utils.getRandomBySeed() % useBalls.Count]);
                    }
                } else {
                    ball = Widget.Create("prefabs/ball", lb.game.ballThemeIndex, defaultQueue.Dequeue());
                }
                ball.transform.parent = cannon;
                ball.transform.localPosition = new Vector3(0, 1.6f, 0);
                // Starts invisible and grows to half size after a 0.16s delay.
                ball.transform.localScale = Vector3.zero;
                iTween.ScaleTo(ball.gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "z", 0.5f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInSine, "islocal", true, "delay", 0.16f, "time", 0.16f));
                waitBalls.Enqueue(ball);
                added = true;
            }
        }

        if(added) {
            Widget ball = waitBalls.Peek();
            // Cancels the half-size tween still pending on this ball so it can't fight the move
            // and full-size scale below.
            iTween.Stop(ball.gameObject);
            iTween.MoveTo(ball.gameObject, iTween.Hash("y", 0f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInSine, "islocal", true, "time", 0.32f));
            iTween.ScaleTo(ball.gameObject, iTween.Hash("scale", Vector3.one, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInSine, "islocal", true, "time", 0.32f));
            // Rebuilds when no arrows exist yet or the last characters differ, e.g. a loadPath
            // ending in "3" against "arrowIndicator2" gives "arrowIndicator3".
            if (string.IsNullOrEmpty(arrowPath) || arrowPath.Substring(arrowPath.Length - 1, 1) != ball.loadPath.Substring(ball.loadPath.Length - 1, 1))
            {
                if (arrows.Count > 0)
                {
                    for(int i = 0; i < arrows.Count; i ++)
                    {
                        Destroy(arrows[i].gameObject);
                    }
                }
                arrows.Clear();
                arrowPath = string.Format("{0}{1}", "arrowIndicator", ball.loadPath.Substring(ball.loadPath.Length - 1, 1));
                // Arrows start at scale zero; UpdateRot later places them, sizes them and turns
                // them on or off.
                for(int i = 0; i < maxLineNum; i ++)
                {
                    Widget arrow = Widget.Create("prefabs/line", lb.game.lineThemeIndex, arrowPath);
                    arrow.transform.parent = cannon;
                    arrow.transform.localPosition = new Vector3(0, -1, 0);
                    arrow.transform.localScale = Vector3.zero;
                    arrows.Add(arrow);
                }
            }
        }
        UpdateRot(curRot);
    }

    private void OnEmitComplete()
    {
        cannon_ring.color = Color.white;
    }

    /// <summary>
    /// The delay argument is ignored and firing happens at once.
    /// </summary>
    public override void Emit (float delay = 0) {
        base.Emit(0);
        FmodAudioSystem.PlayOneShot("event:/Ball shoot");
        iTween.Stop(cannon_ring.gameObject);
        cannon_ring.color = Color.clear;
        // The ring is hidden at once; a zero-length colour tween delayed by 0.32s calls
        // OnEmitComplete, which shows it again.
        iTween.ColorTo(cannon_ring.gameObject, iTween.Hash("color", Color.white, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear, "islocal", true, "delay", 0.32f,"oncomplete", "OnEmitComplete", "oncompletetarget", gameObject, "time", 0f));
        // Expects at least one waiting ball; Dequeue throws InvalidOperationException on an empty
        // queue.
        Widget ball = waitBalls.Dequeue();
        // Leftover queue tweens are removed so they can't move or scale the ball after launch.
        iTween[] itweens = ball.GetComponents<iTween>();
        for (int i = 0; i < itweens.Length; i++)
        {
            DestroyObject(itweens[i]);
        }
        // Position and scale are reset while the ball is still under the cannon, so after
        // reparenting it starts from the cannon's origin at full size.
        ball.transform.localPosition = Vector3.zero;
        ball.transform.localScale = Vector3.one;
        ball.transform.parent = lb.transform;
        ball.GetComponentInChildren<BallBase>().Emitor(curRot, this, 1);

        // Refills to two, which makes the former second ball the new head and may rebuild the
        // arrows.
        UpdateBallQueue();
    }

    public override void UpdateRot (float rot) {
        base.UpdateRot(rot);
        cannon.eulerAngles = new Vector3(90, 0f, rot + 90f);
        // Traces the shot from a point at height -0.5 under the cannon along curRot; each arrow
        // covers one straight leg up to a wall bounce, a line or a locked ball.
        if (arrows != null && arrows.Count > 0) {
            Vector3 front = cannon.position;
            front.y = -0.5f;
            Vector2 direction = Utils.xAxleDTV(curRot);
            float tmpRot = curRot;
            // A true flag stops all later segments; with arrows disabled every arrow is hidden.
            bool flag = !enableArrows;
            for(int i = 0; i < arrows.Count; i ++)
            {
                bool enabled = false;
                if (!flag)
                {
                    // Set true before casting, so the trace stops unless a wall bounce below
                    // clears it.
                    flag = true;
                    // Hits are sorted nearest first, and the first hit that qualifies ends the
                    // loop.
                    foreach (RaycastHit hit in Physics.RaycastAll(front, new Vector3(direction.x, 0f, direction.y), 1000f, 1 << LayerMask.NameToLayer("envronment")).OrderBy(h => h.distance).ToArray())
                    {
                        Widget tmp = hit.collider.gameObject.GetComponentInParent<Widget>();
                        if (tmp.type == Widget.Type.ENV)
                        {
                            // The first leg ignores environment hits within 10 units of the start.
                            if (i != 0 || (i == 0 && hit.distance > 10))
                            {
                                LineEdge e = hit.collider.GetComponent<LineEdge>();
                                float maxRadius = 0;
                                Vector2 vr = e.BonuceVector(hit.point);
                                float a = Utils.angleTo(new Vector3(direction.x, 0f, direction.y), new Vector3(vr.x, 0f, vr.y));
                                // Sets how far the leg stops short of the wall, e.g. a=30 gives
                                // 1/sin30 = 2, and a=120 gives 1/cos30 ≈ 1.15.
                                a = a % 180;
                                if (a > 90)
                                {
                                    maxRadius = 1 / Mathf.Abs(Mathf.Cos((a % 90) * Mathf.Deg2Rad));
                                }
                                else
                                {
                                    maxRadius = 1 / Mathf.Abs(Mathf.Sin((a) * Mathf.Deg2Rad));
                                }
                                enabled = true;
                                arrows[i].transform.position = front;
                                arrows[i].transform.eulerAngles = new Vector3(0, -tmpRot, 0);
                                // The new start is the hit point moved back along the direction by
                                // direction*10, clamped to maxRadius.
                                front = hit.point - Vector3.ClampMagnitude(new Vector3(direction.x, 0, direction.y) * 10, maxRadius);
                                arrows[i].transform.localScale = new Vector3((arrows[i].transform.position - front).magnitude, 1, 1);
                                // The next arrow continues from the bounced direction, and
                                // clearing the flag lets it draw.
                                direction = Utils.vRefraction(direction, vr);
                                tmpRot = Utils.xAxleVTD(direction);
                                flag = false;
                                break;
                            }
                        }
                        else if(tmp.type == Widget.Type.BALL || tmp.type == Widget.Type.LINE)
                        {
                            BallBase ball = tmp.GetComponentInChildren<BallBase>();
                            // A line or a locked ball ends the trace, and the arrow reaches 0.1
                            // past the hit; an unlocked ball is passed through.
                            if (tmp.type == Widget.Type.LINE || ball.status == BallBase.Status.LOCK)
                            {
                                enabled = true;
                                arrows[i].transform.position = front;
                                arrows[i].transform.eulerAngles = new Vector3(0, -tmpRot, 0);
                                arrows[i].transform.localScale = new Vector3(hit.distance + .1f, 1, 1);
                                break;
                            }
                        }
                    }
                }
                // SetActive is called only when the state really changes.
                if (!enabled) {
                    if(arrows[i].gameObject.activeSelf)
                        arrows[i].gameObject.SetActive(false);
                }
                if(enabled)
                {
                    if(!arrows[i].gameObject.activeSelf)
                        arrows[i].gameObject.SetActive(true);
                }
            }
        }
    }
}
