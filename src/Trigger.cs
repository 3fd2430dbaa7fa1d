using UnityEngine;

public enum TriggerRefresh { None, OnSceneLoad, OnScreenChange }

/// <summary>
/// Calls Activate when the player stands inside this object's collider, then switches itself off
/// (visual triggers) or its GameObject off until FadeLoader refreshes it.
/// </summary>
public class Trigger : MonoBehaviour
{
    public TriggerRefresh refresh;
    public bool isVisual;

    void Update()
    {
        if (NewPlayer.p && GetComponent<Collider2D>().OverlapPoint(NewPlayer.p.transform.position))
        {
            Activate();
            FadeLoader.AddRefreshTrigger(this);
            if (isVisual) { enabled = false; }
            else { gameObject.SetActive(false); }
        }
    }

    protected virtual void Activate() { }

    protected void OnDrawGizmos()
    {
        Bounds b = GetComponent<Collider2D>().bounds;
        Gizmos.DrawWireCube(b.center, b.size);
    }
}
