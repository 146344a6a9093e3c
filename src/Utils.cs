/*
 * Degree-based angle and vector helpers, plus a shared random source that can be replaced.
 */
using UnityEngine;

public static class Utils
{
    private static System.Random random = new System.Random();

    public static void setRandomSeed(int seed)
    {
        // Seeding makes the later getRandomBySeed values repeat.
        random = new System.Random(seed);
    }

    public static int getRandomBySeed()
    {
        return random.Next();
    }

    //角度转x轴方向向量
    public static Vector2 xAxleDTV(float degree)
    {
        // 0 gives (1,0) and 90 gives (0,1).
        return new Vector2(Mathf.Cos(degree * Mathf.Deg2Rad), Mathf.Sin(degree * Mathf.Deg2Rad));
    }

    //向量与x轴夹角 0..360
    public static float xAxleVTD(Vector2 vec)
    {
        float degree = Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
        // Atan2 gives -180..180, so (0,-1) gives -90, which is returned as 270.
        return degree < 0 ? degree + 360 : degree;
    }

    public static float angleTo(Vector3 from, Vector3 to)
    {
        return Vector3.Angle(from, to);
    }

    //以边为镜面反射方向
    public static Vector2 vRefraction(Vector2 direction, Vector2 edge)
    {
        Vector2 e = edge.normalized;
        // Mirrors the direction across the edge line: (1,-1) on edge (1,0) gives (1,1). The edge's
        // length does not matter.
        return e * (2 * Vector2.Dot(direction, e)) - direction;
    }
}
