/*
 * Runs a computer-driven cannon that keeps one waiting ball and fires it after a given delay. Init
 * finds the system cannon children, aims from the emitter's position toward the level origin on
 * the x/z plane, and fills the queue. Emit starts the DelayEmit coroutine, which dequeues the
 * ball, launches it through BallBase.Emitor and refills the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmiterClassicAuto : EmiterBase {
    private Transform cannon;
    private SpriteRenderer cannon_ring;

    void Start () {
        base.Start();
    }

    public override void Init (LevelBase lb) {
        base.Init(lb);
        cannon = transform.Find("cannon_sys");
        cannon_ring = cannon.Find("cannon_ring_sys").GetComponent<SpriteRenderer>();
        Vector3 pos = transform.position;
        // Aims along the vector from the emitter's x/z position to (0,0).
        UpdateRot(Utils.xAxleVTD(Vector2.zero - new Vector2(pos.x, pos.z)));
        UpdateBallQueue();
    }

    public override void ResetWaitBalls(Queue<string> defaultQueue = null) {
        base.ResetWaitBalls(defaultQueue);
        UpdateBallQueue();
    }

    public const float autoDelayDelta = 0.18f;

    private void UpdateBallQueue() {
        // Only one ball is kept waiting; it appears at the cannon's origin and grows from zero to
        // full size over 0.32s.
        for(int i = 0; i < 1; i ++) {
            if(waitBalls.Count <= i) {
                Widget ball = null;
                if (useBalls.Count <= 0)
                {
                    ball = Widget.Create("prefabs/ball", lb.game.ballThemeIndex, lb.useBalls[Utils.getRandomBySeed() % lb.useBalls.Count]);
                }
                else
                {
                    ball = Widget.Create("prefabs/ball", lb.game.ballThemeIndex, useBalls[Utils.getRandomBySeed() % useBalls.Count]);
                }
                ball.transform.parent = cannon;
                ball.transform.localPosition = new Vector3(0, 0, 0);
                ball.transform.localScale = Vector3.zero;
                iTween.ScaleTo(ball.gameObject, iTween.Hash("scale", Vector3.one, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInSine, "islocal", true, "time", 0.32f));
                waitBalls.Enqueue(ball);
            }
        }
        UpdateRot(curRot);
    }

    private void OnEmitComplete()
    {
        cannon_ring.color = Color.white;
    }

    private IEnumerator DelayEmit(float delay)
    {
        // Everything after this wait runs delay seconds after Emit was called.
        yield return new WaitForSeconds(delay);
        FmodAudioSystem.PlayOneShot("event:/Ball shoot");
        iTween.Stop(cannon_ring.gameObject);
        cannon_ring.color = Color.clear;
        iTween.ColorTo(cannon_ring.gameObject, iTween.Hash("color", Color.white, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear, "islocal", true, "delay", 0.32f, "oncomplete", "OnEmitComplete", "oncompletetarget", gameObject, "time", 0f));
        // Expects a waiting ball; Dequeue throws on an empty queue.
        Widget ball = waitBalls.Dequeue();
        // Leftover grow tweens are removed so they can't scale the ball after launch.
        iTween[] itweens = ball.GetComponents<iTween>();
        for (int i = 0; i < itweens.Length; i++)
        {
            DestroyObject(itweens[i]);
        }
        // Reset under the cannon before reparenting, so the ball starts from the cannon's origin.
        ball.transform.localPosition = Vector3.zero;
        ball.transform.localScale = Vector3.one;
        ball.transform.parent = lb.transform;
        ball.GetComponentInChildren<BallBase>().Emitor(curRot, this, 1);

        UpdateBallQueue();
    }

    public override void Emit (float delay = 0) {
        base.Emit(0);
        // base.Emit always receives 0; the real delay goes only to the coroutine.
        StartCoroutine(DelayEmit(delay));
    }

    public override void UpdateRot (float rot) {
        base.UpdateRot(rot);
        cannon.eulerAngles = new Vector3(90, 0f, rot + 90f);
    }
}
