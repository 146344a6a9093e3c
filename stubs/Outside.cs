// Stand-ins for the other outside code the game calls: TextMesh Pro (TMPro.TextMeshPro keeps its text and colour),
// the FMOD audio engine (FmodAudioSystem prints the event that would sound) and the ad service
// (com.vector.VectorAds prints the request and shows nothing).
using System;

namespace TMPro
{
    /// <summary>
    /// Unlike TextMesh Pro, this holds text and colour but renders nothing.
    /// </summary>
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
        public UnityEngine.Color color;
    }
}

namespace com.vector
{
    public static class VectorAds
    {
        public static void invokeAds(int id, string name)
        {
            Console.WriteLine("ad {0}: {1}", id, name);
        }
    }
}

public static class FmodAudioSystem
{
    public static void PlayOneShot(string path)
    {
        Console.WriteLine("sound: {0}", path);
    }
}
