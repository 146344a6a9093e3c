/*
 * Integer row and column pair, compared by value through Equal; addition and subtraction work per
 * component and return new instances.
 */
using UnityEngine;

[System.Serializable]
public class Pos
{
    /// <summary>
    /// A single shared mutable instance; editing its fields changes it for every user, so Copy it
    /// first.
    /// </summary>
    public static Pos zero = new Pos(0, 0);

    public int m_Row;
    public int m_Col;

    public Pos(int m_Row, int m_Col)
    {
        this.m_Row = m_Row;
        this.m_Col = m_Col;
    }

    public bool Equal(Pos target)
    {
        return m_Row == target.m_Row && m_Col == target.m_Col;
    }

    public Pos Copy()
    {
        return new Pos(m_Row, m_Col);
    }

    public static Pos operator +(Pos lhs, Pos rhs)
    {
        return new Pos(lhs.m_Row + rhs.m_Row, lhs.m_Col + rhs.m_Col);
    }

    public static Pos operator -(Pos lhs, Pos rhs)
    {
        return new Pos(lhs.m_Row - rhs.m_Row, lhs.m_Col - rhs.m_Col);
    }
}
