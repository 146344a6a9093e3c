/*
 * Tiles a material's main texture to match the object's world scale, so the texture repeats
 * instead of stretching.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class TillRepeat : MonoBehaviour {
    public Material shareMaterial;
    private Material useMat;
    public Vector2 spriteScale = new Vector2(0, 0);

    // Use this for initialization
    void Start () {
        // A per-instance copy, so changing its tiling leaves shareMaterial untouched.
        useMat = new Material(shareMaterial);
        GetComponent<MeshRenderer>().material = useMat;
    }
	
	// Update is called once per frame
	void Update () {
        if(useMat == null)
        {
            return;
        }
        Vector3 lossyScale = transform.lossyScale;
        Vector2 drawScale = Vector2.one;
        // Tiling on each axis is world scale divided by spriteScale, e.g. a scale of 4 over 2
        // repeats twice; a zero spriteScale component keeps tiling at 1.
        drawScale.x = spriteScale.x == 0 ? drawScale.x : lossyScale.x / spriteScale.x;
        drawScale.y = spriteScale.y == 0 ? drawScale.y : lossyScale.y / spriteScale.y;
        useMat.SetTextureScale("_MainTex", drawScale);
	}
}
