/*
 * For one edge of the play field, decides whether a moving object should bounce and which 2D
 * vector that bounce uses. arrow sets the edge side. CENTER edges decide by whether the position
 * lies above or below the edge's z.
 */
using UnityEngine;

public class LineEdge : MonoBehaviour
{
    public enum Arrow
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        CENTER
    }

    public Arrow arrow;

    Game game;

    public bool isJudge = true;

    /// <summary>
    /// True when direct points out through this edge, such as TOP with direct.z above 0. On CENTER,
    /// a position above the edge bounces when moving down and one below it when moving up.
    /// </summary>
    public bool NeedBonuce(Vector3 pos, Vector3 direct)
    {
        switch (arrow)
        {
            case Arrow.TOP:
                return direct.z > 0;
            case Arrow.BOTTOM:
                return direct.z < 0;
            case Arrow.RIGHT:
                return direct.x > 0;
            case Arrow.LEFT:
                return direct.x < 0;
            case Arrow.CENTER:
                if (pos.z > transform.position.z)
                {
                    return direct.z < 0;
                }
                else
                {
                    return direct.z > 0;
                }
        }
        return true;
    }

    /// <summary>
    /// Each side has a fixed vector; CENTER gives right above the edge and left below it.
    /// </summary>
    public Vector2 BonuceVector(Vector3 pos)
    {
        switch (arrow)
        {
            case Arrow.TOP:
                return Vector2.left;
            case Arrow.BOTTOM:
                return Vector2.right;
            case Arrow.RIGHT:
                return Vector2.up;
            case Arrow.LEFT:
                return Vector2.down;
            case Arrow.CENTER:
                if (pos.z > transform.position.z)
                {
                    return Vector2.right;
                }
                else
                {
                    return Vector2.left;
                }
        }
        return Vector2.up;
    }

    void Start()
    {
        game = FindObjectOfType<Game>();
    }
}
