/*
 * Shows and hides tutorial windows, grouped by the hundreds of DateFile.instance.teachingOpening,
 * with six groups keyed 0 to 5. Start maps each group to its prefab array, its parallel holder
 * array and a same-sized array of live copies. SetTeachingWindow swaps in a fresh copy for a slot
 * and RemoveTeachingWindow destroys it, so Start must have run before either call.
 */
using System.Collections.Generic;
using UnityEngine;

public class Teaching : MonoBehaviour
{
    public static Teaching instance;

    /// <summary>
    /// Each teachingNObject array pairs index by index with teachingNHolder, so both arrays of a
    /// group need at least as many entries as any index passed in.
    /// </summary>
    public GameObject[] teaching0Object;

    public Transform[] teaching0Holder;

    public GameObject[] teaching1Object;

    public Transform[] teaching1Holder;

    public GameObject[] teaching2Object;

    public Transform[] teaching2Holder;

    public GameObject[] teaching3Object;

    public Transform[] teaching3Holder;

    public GameObject[] teaching4Object;

    public Transform[] teaching4Holder;

    public GameObject[] teaching5Object;

    public Transform[] teaching5Holder;

    private Dictionary<int, GameObject[]> teachingObject;

    private Dictionary<int, Transform[]> teachingHolder;

    /// <summary>
    /// Live copy per slot, sized from the object array and starting all null.
    /// </summary>
    private Dictionary<int, GameObject[]> removeObject;

    private void Start()
    {
        this.teachingObject = new Dictionary<int, GameObject[]>();
        this.teachingHolder = new Dictionary<int, Transform[]>();
        this.removeObject = new Dictionary<int, GameObject[]>();
        this.teachingObject.Add(0, this.teaching0Object);
        this.teachingHolder.Add(0, this.teaching0Holder);
        this.removeObject.Add(0, new GameObject[this.teaching0Object.Length]);
        this.teachingObject.Add(1, this.teaching1Object);
        this.teachingHolder.Add(1, this.teaching1Holder);
        this.removeObject.Add(1, new GameObject[this.teaching1Object.Length]);
        this.teachingObject.Add(2, this.teaching2Object);
        this.teachingHolder.Add(2, this.teaching2Holder);
        this.removeObject.Add(2, new GameObject[this.teaching2Object.Length]);
        this.teachingObject.Add(3, this.teaching3Object);
        this.teachingHolder.Add(3, this.teaching3Holder);
        this.removeObject.Add(3, new GameObject[this.teaching3Object.Length]);
        this.teachingObject.Add(4, this.teaching4Object);
        this.teachingHolder.Add(4, this.teaching4Holder);
        this.removeObject.Add(4, new GameObject[this.teaching4Object.Length]);
        this.teachingObject.Add(5, this.teaching5Object);
        this.teachingHolder.Add(5, this.teaching5Holder);
        this.removeObject.Add(5, new GameObject[this.teaching5Object.Length]);
    }

    public void SetTeachingWindow(int index)
    {
        // Integer division picks the group, e.g. 250 gives 2; a result outside 0 to 5 makes the
        // dictionary lookup throw KeyNotFoundException.
        int num = DateFile.instance.teachingOpening / 100;
        // Dropping the previous copy first keeps at most one live window per slot.
        Object.Destroy(this.removeObject[num][index]);
        GameObject gameObject = Object.Instantiate<GameObject>(this.teachingObject[num][index], this.teachingObject[num][index].transform.localPosition, Quaternion.identity);
        // With worldPositionStays false, the prefab's localPosition becomes the offset inside the
        // holder.
        gameObject.transform.SetParent(this.teachingHolder[num][index], false);
        this.removeObject[num][index] = gameObject;
    }

    public void RemoveTeachingWindow(int index)
    {
        // Unity's null check also treats an already destroyed copy as null.
        if (this.removeObject[DateFile.instance.teachingOpening / 100][index] != null)
        {
            Object.Destroy(this.removeObject[DateFile.instance.teachingOpening / 100][index]);
        }
    }

    private void Awake()
    {
        // Awake runs before any Start, so other scripts can reach instance during their Start.
        Teaching.instance = this;
    }
}
