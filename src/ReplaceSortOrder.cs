/*
 * Applies the inspector's sorting layer and order to the renderer on Start, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class ReplaceSortOrder : MonoBehaviour
{
    public string sortingLayer;
    public int sortingOrderInLayer;
    new Renderer renderer;
    void Start()
    {
        renderer = GetComponent<Renderer>();
        renderer.sortingLayerName = sortingLayer;
        renderer.sortingOrder = sortingOrderInLayer;
    }
}
