/*
 * Fills the attached Text once, in Start, from a DateFile table that nameTyp selects and nameId
 * keys. Any nameTyp outside 0 to 4 leaves the text as it was.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NameText : MonoBehaviour
{
    public int nameTyp;
    public int nameId;
    public int nameIndex;
    public int otherIndex;

    private void Start()
    {
        switch(nameTyp)
        {
            case 0:
                GetComponent<Text>().text = DateFile.instance.actorAttrDate[nameId][0];
                break;
            case 1:
                GetComponent<Text>().text = DateFile.instance.massageDate[nameId][0];
                break;
            case 2:
                GetComponent<Text>().text = DateFile.instance.resourceDate[nameId][1];
                break;
            case 3:
                // Takes the otherIndex-th '|'-separated piece of the entry. For example, 'a|b|c'
                // with otherIndex 1 gives 'b'.
                GetComponent<Text>().text = DateFile.instance.massageDate[nameId][nameIndex].Split('|')[otherIndex];
                break;
            case 4:
                GetComponent<Text>().text = DateFile.instance.massageDate[nameId][nameIndex];
                break;
        }
    }

}
