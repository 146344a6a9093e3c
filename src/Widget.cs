/*
 * A board piece loaded from Resources by theme and placed on a Segment's grid by its Pos. Create
 * loads folder plus theme index, then /name, and keeps name as loadPath. Init takes another
 * widget's place, and ReplaceTheme uses both to swap a piece for its version in another theme.
 */
using UnityEngine;

public class Widget : MonoBehaviour
{
    public enum Type
    {
        ENV,
        BALL,
        LINE,
        GUIDE
    }

    public Type type;
    public string loadPath;
    public Pos m_Pos;
    [HideInInspector]
    public int tmpStatus;

    public static Widget Create(string folder, int themeIndex, string name)
    {
        GameObject obj = Instantiate(Resources.Load(string.Format("{0}{1}/{2}", folder, themeIndex, name))) as GameObject;
        Widget widget = obj.GetComponent<Widget>();
        widget.loadPath = name;
        return widget;
    }

    public void Insert(Pos pos, Segment seg)
    {
        m_Pos = pos;
        name = string.Format("{0}x{1}", pos.m_Col, pos.m_Row);
        transform.parent = seg.transform;
        // Rows lie SIZE·√3 apart along z and columns SIZE apart along x, so cell 2x1 sits at
        // (2·SIZE, 0, 1.732·SIZE).
        transform.localPosition = new Vector3(Segment.SIZE * pos.m_Col, 0, Segment.SIZE * Mathf.Sqrt(3) * pos.m_Row);
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    //占据from在段中的位置, simple为只带数据的副本
    public void Init(Widget from, Segment seg, bool simple)
    {
        if (simple)
        {
            type = from.type;
            loadPath = from.loadPath;
        }
        Insert(from.m_Pos.Copy(), seg);
        BallBase ball = GetComponent<BallBase>();
        if (!simple && ball != null)
        {
            // Only a full copy of a ball is locked in place.
            ball.Lock();
        }
    }

    public void ReplaceTheme(string folder, int themeIndex, Segment seg)
    {
        Create(folder, themeIndex, loadPath).Init(this, seg, false);
    }
}
