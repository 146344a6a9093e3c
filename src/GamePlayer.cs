/*
 * Handles a player's input and firing. Init links the level and the child emitter, and it hooks
 * TouchBase only when catchTouch is set. A touch counts only if it begins inside the level's env
 * rectangle and within the judgeHeight band; its current position then aims the emitter, and
 * release fires. PlayerShot starts a 0.32s cooldown that InvokeUpdate counts down, and
 * InvokeUpdate also redraws the aim every frame.
 */
using UnityEngine;

public class GamePlayer : MonoBehaviour {
    public float judgeHeight = 0;
    [HideInInspector]
    public bool catchTouch = false;
    [HideInInspector]
    public bool touchStarted = false;
    [HideInInspector]
    public EmiterBase emiter;
    internal LevelBase lb;
    internal int emitNum;

    private TouchBase tb;
    private float touchWaitTime;

    void Start () {
        lb = GetComponentInParent<LevelBase>();
    }

    void OnDestroy () {
    }

    public void Init (LevelBase lb, bool catchTouch) {
        this.lb = lb;
        this.catchTouch = catchTouch;
        if(catchTouch)
        {
            // tb is set only here, so InvokeUpdate reads it only while catchTouch is true.
            tb = GetComponentInChildren<TouchBase>();
            tb.RegistTouchFunc(OnTouched);
        }
        emiter = GetComponentInChildren<EmiterBase>();
        emiter.Init(lb);
        emitNum = 0;
    }

    public void OnTouched(int index, TouchBaseType touchType, Vector2 startPos, Vector2 touchPos)
    {
        //判断是否点击到环境
        var point = new Vector3(startPos.x, startPos.y, 0);
        RaycastHit hit;
        Ray ray = lb.game.director.gameCam.ScreenPointToRay(point);
        if(Physics.Raycast(ray, out hit, 1000f, 1 << LayerMask.NameToLayer("touchHit")))
        {
            if (touchType == TouchBaseType.TouchBegin)
            {
                this.touchStarted = true;
            }
            point = hit.point;
            // Converted into level space and then made relative to env, so z is measured from the
            // centre of mRect.
            point = lb.transform.InverseTransformPoint(point);
            Env env = lb.env;
            point = point - env.transform.localPosition;
            // With rect height 100: judgeHeight 0.3 accepts z=-30 (|20|/100 = 0.2), limiting
            // touches to the lower part; judgeHeight -0.3 accepts z=30 (0.8-1 = -0.2), limiting
            // them to the upper part.
            if (touchStarted && ! (touchWaitTime > 0) && (Mathf.Abs(point.z) < env.mRect.height * .5f && ((judgeHeight > 0 && judgeHeight > Mathf.Abs(point.z + env.mRect.height * .5f) / env.mRect.height) || (judgeHeight < 0 && judgeHeight < Mathf.Abs(point.z + env.mRect.height * .5f) / env.mRect.height - 1))))
            {
                point.x =  touchPos.x;
                point.y = touchPos.y;
                point.z = 0;
                ray = lb.game.director.gameCam.ScreenPointToRay(point);
                if (Physics.Raycast(ray, out hit, 1000f, 1 << LayerMask.NameToLayer("touchHit")))
                {
                    point = hit.point;
                    point = lb.transform.InverseTransformPoint(point);
                    Vector3 pos = transform.localPosition;
                    // The angle points from this player's local x/z position toward the touched
                    // point.
                    float rot = Utils.xAxleVTD(new Vector2(point.x, point.z) - new Vector2(pos.x, pos.z));
                    emiter.UpdateRot(rot);
                    if (touchType == TouchBaseType.TouchFinished)
                    {
                        PlayerShot();
                    }
                }
            }
        }
    }

    public void PlayerShot()
    {
        touchStarted = false;
        // Blocks new aiming until InvokeUpdate has counted this down to zero.
        touchWaitTime = .32f;
        emitNum ++;
        emiter.Emit();
        lb.PlayerEmit(this);
    }

    public void SwitchEnableArrows(bool enabled) {
        emiter.SwitchEnableArrows(enabled);
    }

    public void SwitchLock(bool enabled) {
        catchTouch = enabled;
        SwitchEnableArrows(enabled);
    }

    public void InvokeUpdate(float timDelta) {
        if(catchTouch) {
            tb.InvokeUpdate(timDelta);
        }
        // Redrawn every frame even without new input, so the preview keeps up with changes in the
        // scene.
        emiter.UpdateRot(emiter.curRot);
        touchWaitTime -= timDelta;
        touchWaitTime = touchWaitTime < 0 ? 0 : touchWaitTime;
    }
}
