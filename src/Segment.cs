/*
 * Manages one spinning wheel of balls on a hexagonal grid, each ball a child Widget named
 * "{col}x{row}" at local x = col and z = row·√3. Create loads the prefab and sets an initial spin,
 * RandomBall or ReplaceTheme swap placeholder children for real balls, and an outside caller
 * drives rotation by calling InvokeUpdate each frame. When a fired ball touches a cell, Hit snaps
 * it into the nearest free neighbour. CheckCrash then removes a group of three or more with the
 * same load path, plus any balls cut off from the centre; when nothing is removed in gravity mode,
 * UpdateSpeed turns the impact into extra spin. isEnd, set by EndSelf, stops both rotation and
 * hits.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Segment : MonoBehaviour
{
    [HideInInspector]
    public const float SIZE = 1;
    [HideInInspector]
    public int m_Col = 10;
    [HideInInspector]
    public int m_Row = 10;
    [HideInInspector]
    public int ballThemeIndex;
    [HideInInspector]
    public int ballNum;
    /// <summary>
    /// Neighbour offsets as {column, row}. Only cells whose row and column share parity exist, so
    /// with column spacing 1 and row spacing √3 each of these six lies exactly 2 units away, e.g.
    /// {+1,+1} gives √(1+3) = 2.
    /// </summary>
    private int[,] SIX_OFFSET = new int[,] { { -1, +1 }, { +1, +1 }, { +2, +0 }, { +1, -1 }, { -1, -1 }, { -2, +0 } };
    [HideInInspector]
    public bool isEnd;
    [HideInInspector]
    public WheelMode mode;
    public enum WheelMode
    {
        WheelGravity = 0,
        WheelWhirl = 1
    }
    /// <summary>
    /// Spin speed in degrees per second, with its sign giving direction; reducePower is how much
    /// speed a gravity wheel loses per second.
    /// </summary>
    private float nowPower;
    private float reducePower;
    private LevelBase lb;
    
    private void Start()
    {
        // Starts invisible and grows to full size over 1.2 seconds.
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one,
         "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear, "islocal", true, "time", 1.2f));
    }
    
    private void OnDestroy()
    {
    }
    public static Segment Create(int ballThemeIndex, int segmentCode, WheelMode mode, LevelBase lb, bool updateTheme, bool isClockwise)
    {
        GameObject obj = Instantiate(Resources.Load(string.Format("{0}{1}", "prefabs/segs/seg", segmentCode))) as GameObject;
        Segment seg = obj.GetComponent<Segment>();
        seg.lb = lb;
        seg.mode = mode;
        // Gravity wheels start fast and slow down; whirl wheels start at 30 and keep that speed,
        // since InvokeUpdate only decays gravity wheels.
        if (mode == WheelMode.WheelGravity)
        {
            seg.nowPower = 180;
        }
        else
        {
            seg.nowPower = 30;
        }
        // Anticlockwise flips the sign. Decay is a fifth of the start speed per second, so a
        // gravity wheel at 180 loses 36 per second and stops after 5 seconds unless it is hit.
        seg.nowPower = seg.nowPower * (isClockwise ? 1 : -1);
        seg.reducePower = Mathf.Abs(seg.nowPower / 5);
        seg.isEnd = false;
        seg.ballThemeIndex = ballThemeIndex;
        if (updateTheme)
        {
            seg.ReplaceTheme(ballThemeIndex);
        }
        return seg;
    }

    /// <summary>
    /// Replaces each placeholder child with a newly created ball that is given the placeholder
    /// through Init, then destroys the placeholder at once so later child searches don't find it.
    /// Whirl guides become the centre wheel piece, ball placeholders get an entry of lb.useBalls
    /// picked by the seeded random number modulo its count, and anything else is re-themed. ballNum
    /// is rebuilt from the number of ball placeholders.
    /// </summary>
    public void RandomBall()
    {
        Widget[] widgets = GetComponentsInChildren<Widget>();
        ballNum = 0;
        for (int i = 0; i < widgets.Length; i++)
        {
            if (mode == WheelMode.WheelWhirl && widgets[i].type == Widget.Type.GUIDE)
            {
                Widget widget = Widget.Create("prefabs/ball", ballThemeIndex, "centerWheel");
                widget.Init(widgets[i], this, false);
            }
            else if (widgets[i].type == Widget.Type.BALL)
            {
                Widget widget = Widget.Create("prefabs/ball", ballThemeIndex, lb.useBalls[Utils.getRandomBySeed() % lb.useBalls.Count]);
                widget.Init(widgets[i], this, false);
            }
            else
            {
                widgets[i].ReplaceTheme("prefabs/ball", ballThemeIndex, this);
            }
            if (widgets[i].type == Widget.Type.BALL)
            {
                ballNum++;
            }
            DestroyImmediate(widgets[i].gameObject);
        }
    }

    public void InvokeUpdate(float timDelta)
    {
        // Ended or stopped wheels do nothing.
        if (isEnd || nowPower == 0)
        {
            return;
        }
        Vector3 eulerAngles = transform.localEulerAngles;
        float y = eulerAngles.y + nowPower * timDelta;
        // Wraps the accumulated angle back once it passes a full turn in either direction.
        if (y > 0 && y > 360)
        {
            y -= 360;
        }
        else if (y < 0 && y < -360)
        {
            y += 360;
        }
        eulerAngles.y = y;
        transform.localEulerAngles = eulerAngles;

        // Whirl wheels keep a constant speed; only gravity wheels decay below.
        if (mode != WheelMode.WheelGravity)
        {
            return;
        }

        // Moves speed toward zero by reducePower per second, clamping at zero so it never
        // overshoots into the opposite direction.
        if (nowPower > 0)
        {
            nowPower -= reducePower * timDelta;
            if (nowPower < 0)
            {
                nowPower = 0;
            }
        }
        else if (nowPower < 0)
        {
            nowPower += reducePower * timDelta;
            if (nowPower > 0)
            {
                nowPower = 0;
            }
        }
    }
    /// <summary>
    /// widget is the fired ball and hitWidget the ball it touched; rot is the firing direction,
    /// passed on to elimination and to the spin update.
    /// </summary>
    public void Hit(Widget widget, Widget hitWidget,float rot)
    {
        if (isEnd)
        {
            return;
        }

        float pX = SIZE;
        float pY = pX * Mathf.Sqrt(3);
        // The fired ball's origin expressed in this wheel's local space, so it can be compared
        // with grid positions.
        Vector3 pos = transform.InverseTransformPoint(widget.transform.TransformPoint(Vector3.zero));
        int index = -1;
        float offset = 10066329f;
        // Among the six neighbours of hitWidget, picks the empty one (no child with that name)
        // nearest the ball by |dx| + |dz|; the index == -1 test lets the first empty cell win
        // whatever the starting offset is. If all six are occupied, nothing is attached.
        for (int i = 0; i < SIX_OFFSET.GetLength(0); i++)
        {
            Pos target = new Pos(SIX_OFFSET[i, 1] + hitWidget.m_Pos.m_Row, SIX_OFFSET[i, 0] + hitWidget.m_Pos.m_Col);
            Transform child = transform.FindChild(string.Format("{0}x{1}", target.m_Col, target.m_Row));
            if (child == null)
            {
                float tmpOffset = Mathf.Abs(pos.x - pX * target.m_Col) + Mathf.Abs(pos.z - pY * target.m_Row);
                if (index == -1 || tmpOffset < offset)
                {
                    index = i;
                    offset = tmpOffset;
                }
            }
        }
        if (index != -1)
        {
            ballNum++;
            widget.Insert(new Pos(SIX_OFFSET[index, 1] + hitWidget.m_Pos.m_Row, SIX_OFFSET[index, 0] + hitWidget.m_Pos.m_Col), this);
            BallBase bb = widget.GetComponentInChildren<BallBase>();
            // Locks the ball in place before checking for matches; spin changes only when nothing
            // was eliminated, and only in gravity mode.
            bb.Lock();
            if (!CheckCrash(widget, bb.emiterBase,rot) && mode == WheelMode.WheelGravity)
            {
                UpdateSpeed((int)rot, widget.m_Pos);
            }
        }
    }
    /// <summary>
    /// 以ball贴入位置开始检索,[检索时间复杂度特别高],返回是否crash
    /// </summary>
    /// <param name="widget">检索开始点</param>
    /// <returns></returns>
    private bool CheckCrash(Widget widget, EmiterBase emiterBase,float rot)
    {
        // index staggers eliminations: each removed ball waits one more CRASH_TIME_DELTA than the
        // previous one, counting on through the floating balls, and its final value delays the
        // segment crash.
        int index = 0;
        List<Widget> removeds = new List<Widget>();
        CheckLink(widget, ref removeds);
        if (removeds.Count >= 3)
        {
            for (int i = 0; i < removeds.Count; i++)
            {
                lb.CrashBall(emiterBase, removeds[i], index * BallBase.CRASH_TIME_DELTA);
                removeds[i].GetComponentInChildren<BallBase>().Eliminate(rot, true, index * BallBase.CRASH_TIME_DELTA);
                ballNum--;
                index++;
            }
            // Floating detection: every ball is marked 1, then CheckFloat clears the mark on
            // everything still linked to the centre cell 0x0, which must exist. Whatever stays at
            // 1 has lost support and is removed too.
            Widget[] widgets = GetComponentsInChildren<Widget>();
            foreach (Widget widgetItem in widgets)
            {
                widgetItem.tmpStatus = 1;
            }
            CheckFloat(transform.FindChild("0x0").GetComponent<Widget>());
            foreach (Widget widgetItem in widgets)
            {
                if (widgetItem.tmpStatus == 1)
                {
                    lb.CrashBall(emiterBase, widgetItem, index * BallBase.CRASH_TIME_DELTA);
                    widgetItem.GetComponentInChildren<BallBase>().Eliminate(rot, true, index * BallBase.CRASH_TIME_DELTA);
                    ballNum--;
                    index++;
                }
            }
            // Once no balls remain, the whole segment is crashed after the last elimination delay.
            if (ballNum <= 0)
            {
                lb.CrashSegment(this, index * BallBase.CRASH_TIME_DELTA);
            }
            return true;
        }
        else
        {
            FmodAudioSystem.PlayOneShot("event:/Ball hit");
            return false;
        }
    }
    /// <summary>
    /// 检索联动
    /// </summary>
    /// <param name="widget"></param>
    private void CheckLink(Widget widget, ref List<Widget> removeds)
    {
        // Depth-first flood fill: adds widget, then recurses into each existing neighbour with the
        // same loadPath that is not yet collected, so removeds ends up holding the whole connected
        // group, start included.
        removeds.Add(widget);
        for (int i = 0; i < SIX_OFFSET.GetLength(0); i++)
        {
            Pos target = new Pos(SIX_OFFSET[i, 1] + widget.m_Pos.m_Row, SIX_OFFSET[i, 0] + widget.m_Pos.m_Col);
            Transform child = transform.FindChild(string.Format("{0}x{1}", target.m_Col, target.m_Row));
            if (child != null)
            {
                Widget tmpWidget = child.GetComponent<Widget>();
                if (tmpWidget.loadPath == widget.loadPath && !removeds.Contains(tmpWidget))
                {
                    CheckLink(tmpWidget, ref removeds);
                }
            }
        }
    }

    //标记tmpStatus为1的为悬空球体 or 标记tmpStatus为0的为支撑球体
    private void CheckFloat(Widget widget)
    {
        // Depth-first from the given widget, recursing only into neighbours still marked 1, which
        // also keeps it from revisiting cells.
        widget.tmpStatus = 0;
        for (int i = 0; i < SIX_OFFSET.GetLength(0); i++)
        {
            Pos target = new Pos(SIX_OFFSET[i, 1] + widget.m_Pos.m_Row, SIX_OFFSET[i, 0] + widget.m_Pos.m_Col);
            Transform child = transform.FindChild(string.Format("{0}x{1}", target.m_Col, target.m_Row));
            if (child != null)
            {
                Widget tmpWidget = child.GetComponent<Widget>();
                if (tmpWidget.tmpStatus == 1)
                {
                    CheckFloat(tmpWidget);
                }
            }
        }
    }

    /// <summary>
    /// 更新速度 根据碰撞位置和发射方向
    /// </summary>
    /// <param name="rot">发射方向</param>
    /// <param name="pos">碰撞位置</param>
    private void UpdateSpeed(int rot, Pos pos)
    {
        // Base strength falls with distance from the centre and with the ball count: a hit at
        // column 2, row 0 with 20 balls gives 180 − 2 − 10 = 168. A negative result is replaced by
        // 30.
        float pX = SIZE;
        float pY = pX * Mathf.Sqrt(3);
        Vector2 posVec2 = new Vector2(pX * pos.m_Col, pY * pos.m_Row);
        float dis = Mathf.Sqrt(Mathf.Pow(posVec2.x, 2) + Mathf.Pow(posVec2.y, 2));
        float numPower = 180 - dis * 1f - ballNum * 0.5f;
        if (numPower < 0)
        {
            numPower = 30;
        }
        float degree = Vector2.Angle(Vector2.zero, posVec2);
        // x1 is the integer angle of the vector from the wheel's origin to the hit cell in world
        // x/z, compared below with the firing direction rot.
        Vector3 b = transform.TransformPoint(new Vector3(pX * pos.m_Col, 0, pY * pos.m_Row));
        Vector3 a = transform.TransformPoint(Vector3.zero);
        float x1 = (int)Utils.xAxleVTD(new Vector2((b - a).x, (b - a).z));
        // The difference between x1 and rot, wrapping past 360, scales the push: 90° gives full
        // strength and 0° or 180° gives none, e.g. x1 = 150, rot = 30 gives 1 − 30/90 ≈ 0.67. The
        // side of the firing line the hit lies on sets the sign, and an exact match or an exact
        // 180° leaves no push.
        if (x1 > rot && x1 - rot < 180)
        {
            numPower *= 1 - Mathf.Abs(x1 - rot - 90) / 90;
        }
        else if (x1 < rot && rot - x1 > 180)
        {
            numPower *= 1 - Mathf.Abs(rot - x1 - 180 - 90) / 90;
        }
        else if (x1 > rot && x1 - rot > 180)
        {
            numPower *= -(1 - Mathf.Abs(x1 - rot - 180 - 90) / 90);
        }
        else if (x1 < rot && rot - x1 < 180)
        {
            numPower *= -(1 - Mathf.Abs(rot - x1 - 90) / 90);
        }
        else
        {
            numPower = 0;
        }
        
        // The push is added only while the current speed is under 180 in magnitude. Decay then
        // becomes half the new speed per second, at least 10: a speed of 40 loses 20 per second,
        // and a speed of 10 loses 10.
        if (Mathf.Abs((int)nowPower) < 180)
        {
            nowPower = nowPower + numPower;
        }
        reducePower = Mathf.Abs(nowPower / 2);
        reducePower = reducePower < 10 ? 10 : reducePower;
    }
    

    public void EndSelf(float delayTim)
    {
        // Runs once: setting isEnd halts rotation and hits. The wheel then shrinks while spinning
        // two extra turns over 0.48 seconds plus the delay, and iTween calls Remove at the end to
        // destroy it.
        if (isEnd)
        {
            return;
        }
        isEnd = true;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero,
         "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInCirc, "islocal", true, "time", 0.48f + delayTim));
        iTween.RotateAdd(gameObject, iTween.Hash("x", 0, "y", 720, "z", 0, "looptype", iTween.LoopType.none,
         "easetype", iTween.EaseType.easeInCirc, "islocal", true, "time", 0.48f + delayTim, "oncompletetarget", gameObject, "oncomplete", "Remove"));
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    //用主题数字替换生成一个段
    public void CreateSegment(int ballIndex)
    {
        // Clears all children, then fills each same-parity cell in rows −m_Row..m_Row and columns
        // −m_Col..m_Col; in C# −1 % 2 is −1, so the != 0 test still catches negative odd values.
        // The defaults of 10 give 121 + 100 = 221 cells, and the origin cell gets the centre
        // piece.
        Widget[] widgets = GetComponentsInChildren<Widget>();
        foreach (Widget widgetOne in widgets)
        {
            DestroyImmediate(widgetOne.gameObject);
        }
        for (int i = -m_Row; i <= m_Row; i++)
        {
            for (int j = -m_Col; j <= m_Col; j++)
            {
                if ((i % 2 == 0 && j % 2 == 0) ||
                    (i % 2 != 0 && j % 2 != 0))
                {
                    string str = string.Empty;
                    if (i == 0 && j == 0)
                    {
                        str = "center";
                    }
                    else
                    {
                        str = string.Format("{0}{1}", "ball", ballIndex);
                    }
                    Widget widget = Widget.Create("prefabs/ball", ballThemeIndex, str);
                    widget.Insert(new Pos(i, j), this);
                }
            }
        }
    }
    /// <summary>
    /// 简化gameObject,用于传输到反射预览
    /// </summary>
    public GameObject SimpleGameObject()
    {
        // Builds a bare copy under the same parent: a new Segment that carries only size and
        // theme, with one plain Widget for each existing child, set up from it through Init with
        // true; mode, ballNum and spin stay at their defaults.
        Widget[] widgets = GetComponentsInChildren<Widget>();
        GameObject seg = new GameObject();
        Segment segComponent = seg.AddComponent<Segment>();
        segComponent.m_Col = m_Col;
        segComponent.m_Row = m_Row;
        segComponent.ballThemeIndex = ballThemeIndex;
        seg.transform.parent = transform.parent;
        foreach (Widget widget in widgets)
        {
            GameObject widgetGo = new GameObject();
            Widget widgetComponent = widgetGo.AddComponent<Widget>();
            widgetComponent.Init(widget, segComponent, true);
        }
        return seg;
    }
    public GameObject InsertOne(Pos pos, string str)
    {
        Widget widget = Widget.Create("prefabs/ball", ballThemeIndex, str);
        widget.Insert(pos.Copy(), this);
        return widget.gameObject;
    }

    //以替换路径的方式替换新的颜色
    public void ReplaceTheme(int ballThemeIndex)
    {
        // Same replacement pass as RandomBall, except that ball placeholders keep their own colour
        // and are only re-themed; ballNum is recounted. Create calls this when updateTheme is set.
        this.ballThemeIndex = ballThemeIndex;
        Widget[] widgets = GetComponentsInChildren<Widget>();
        ballNum = 0;
        for (int i = 0; i < widgets.Length; i++)
        {
            if (mode == WheelMode.WheelWhirl && widgets[i].type == Widget.Type.GUIDE)
            {
                Widget widget = Widget.Create("prefabs/ball", ballThemeIndex, "centerWheel");
                widget.Init(widgets[i], this, false);
            }
            else
            {
                widgets[i].ReplaceTheme("prefabs/ball", ballThemeIndex, this);
            }
            if (widgets[i].type == Widget.Type.BALL)
            {
                ballNum++;
            }
            DestroyImmediate(widgets[i].gameObject);
        }
    }

    private void OnDrawGizmos()
    {
        // Draws each grid cell as a hexagon around the wheel's world position, ignoring its
        // rotation and scale, with the centre cell in red. Neighbouring centres along x are 2
        // units apart and each hexagon reaches 0.95 to either side, which leaves a 0.1 gap.
        Vector3 center = transform.position;
        float pX = SIZE;
        float pY = pX * Mathf.Sqrt(3);
        for (int i = -m_Row; i <= m_Row; i++)
        {
            float pz = center.z + i * pY;
            for (int j = -m_Col; j <= m_Col; j++)
            {
                float px = center.x + j * pX;
                if ((i % 2 == 0 && j % 2 == 0) ||
                    (i % 2 != 0 && j % 2 != 0))
                {
                    Gizmos.color = Color.white;
                    if (i == 0 && j == 0)
                    {
                        Gizmos.color = Color.red;
                    }
                    float pSize = 0.95f;
                    float pSizeY = pSize * Mathf.Sqrt(3);
                    Gizmos.DrawLine(new Vector3(-pSize / 2 + px, 0, +pSizeY / 2 + pz), new Vector3(+pSize / 2 + px, 0, +pSizeY / 2 + pz));
                    Gizmos.DrawLine(new Vector3(+pSize / 2 + px, 0, +pSizeY / 2 + pz), new Vector3(+pSize + px, 0, +pz));
                    Gizmos.DrawLine(new Vector3(+pSize + px, 0, +pz), new Vector3(+pSize / 2 + px, 0, -pSizeY / 2 + pz));
                    Gizmos.DrawLine(new Vector3(+pSize / 2 + px, 0, -pSizeY / 2 + pz), new Vector3(-pSize / 2 + px, 0, -pSizeY / 2 + pz));
                    Gizmos.DrawLine(new Vector3(-pSize / 2 + px, 0, -pSizeY / 2 + pz), new Vector3(-pSize + px, 0, +pz));
                    Gizmos.DrawLine(new Vector3(-pSize + px, 0, +pz), new Vector3(-pSize / 2 + px, 0, +pSizeY / 2 + pz));
                }
            }
        }
    }
}
