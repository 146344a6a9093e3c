/*
 * Empty Unity message hooks shared by the game's panels.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    protected void Start()
    {
    }

    protected void OnEnable()
    {
    }

    protected void OnDisable()
    {
    }

    protected void Update()
    {
    }
}
