/*
 * Sets the game camera's orthographic size to cameraSize when the scene starts.
 */
using UnityEngine;

public class Env : MonoBehaviour {
    public Rect mRect;
    public float cameraSize = 70;

    Game game;
	void Start () {
        game = FindObjectOfType<Game>();
        game.director.gameCam.orthographicSize = cameraSize;
    }
}
