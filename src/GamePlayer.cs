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
        var ray = new Vector3(startPos.x, startPos.y, 0);
        RaycastHit hit;
        Ray r = lb.game.director.gameCam.ScreenPointToRay(ray);
        if(Physics.Raycast(r, out hit, 1000f, 1 << LayerMask.NameToLayer("touchHit")))
        {
            if (touchType == TouchBaseType.TouchBegin)
            {
                this.touchStarted = true;
            }
            ray = hit.point;
            ray = lb.transform.InverseTransformPoint(ray);
            Env env = lb.env;
            ray = ray - env.transform.localPosition;
            if (touchStarted && ! (touchWaitTime > 0) && (Mathf.Abs(ray.z) < env.mRect.height * .5f && ((judgeHeight > 0 && judgeHeight > Mathf.Abs(ray.z + env.mRect.height * .5f) / env.mRect.height) || (judgeHeight < 0 && judgeHeight < Mathf.Abs(ray.z + env.mRect.height * .5f) / env.mRect.height - 1))))
            {
                ray.x =  touchPos.x;
                ray.y = touchPos.y;
                ray.z = 0;
                r = lb.game.director.gameCam.ScreenPointToRay(ray);
                if (Physics.Raycast(r, out hit, 1000f, 1 << LayerMask.NameToLayer("touchHit")))
                {
                    ray = hit.point;
                    ray = lb.transform.InverseTransformPoint(ray);
                    Vector3 pos = transform.localPosition;
                    float rot = Utils.xAxleVTD(new Vector2(ray.x, ray.z) - new Vector2(pos.x, pos.z));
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
        emiter.UpdateRot(emiter.curRot);
        touchWaitTime -= timDelta;
        touchWaitTime = touchWaitTime < 0 ? 0 : touchWaitTime;
    }
}
