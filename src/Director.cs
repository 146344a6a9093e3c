/*
 * EffectEnd spins the game camera one full local-z turn over 0.48 s, easing in.
 */
using UnityEngine;

public class Director : MonoBehaviour
{
    public Camera gameCam;

    public void EffectEnd()
    {
        iTween.RotateAdd(gameCam.gameObject, iTween.Hash("z", 360, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInCirc, "islocal", true, "time", 0.48f));
    }
}
