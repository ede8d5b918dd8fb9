// Stand-in for NGUI's NGUITools: only GetChildComponent, as BattleSystem.EndAndAIValues.cs calls it.
using UnityEngine;

public static class NGUITools
{
    /// <summary>The child of that name anywhere below the parent (on a placeholder, made where it is missing).</summary>
    public static Transform GetChildComponent(Transform parent, string childName)
    {
        foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
            if (t != parent && t.name == childName) return t;
        return parent.Find(childName);
    }
}
