/*
 * Fills one UI row for a single gong fa as held by one actor, reading the sprite index, name and
 * size columns from the gongFaDate table and the level values from DateFile helpers. SetGongFa
 * sets every text and the icon, while SetEquipIcon toggles the equipped marker on its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SetGongFaIcon : MonoBehaviour
{
    public void SetGongFa(int gongFaId, int actorId)
    {
        this.gongFaIcon.name = "GongFaIcon," + gongFaId;
        // The icon's object name carries the id after a comma, and column 98 holds the sprite
        // index as text.
        this.gongFaIcon.GetComponent<Image>().sprite = GetSprites.instance.gongFaSprites[int.Parse(DateFile.instance.gongFaDate[gongFaId][98])];
        this.gongFaNameText.text = DateFile.instance.gongFaDate[gongFaId][0];
        this.gongFaLevelText.text = DateFile.instance.GetGongFaLevel(actorId, gongFaId)[0] + "%";
        if (int.Parse(DateFile.instance.gongFaDate[gongFaId][7]) > 0)
        {
            // Column 6 picks a colour from the pipe-separated list in massageDate[2003][2], and
            // column 7 minus one, clamped to 0..2, picks the label, so 1 gives index 0 and 5 gives
            // index 2.
            this.gongFaSizeText.text = DateFile.instance.SetColoer(int.Parse(DateFile.instance.massageDate[2003][2].Split(Convert.ToChar("|"))[int.Parse(DateFile.instance.gongFaDate[gongFaId][6])]), DateFile.instance.massageDate[2003][1].Split(Convert.ToChar("|"))[Mathf.Clamp(int.Parse(DateFile.instance.gongFaDate[gongFaId][7]) - 1, 0, 2)], false);
        }
        else
        {
            this.gongFaSizeText.text = "";
        }
        this.gongFaBookLevelText.text = DateFile.instance.massageDate[2003][0] + DateFile.instance.GetGongFaFLevel(actorId, gongFaId, false);
    }
    public void SetEquipIcon(bool show)
    {
        gongFaEquipIngIcon.SetActive(show);
    }

    public GameObject gongFaIcon;

    public Text gongFaNameText;

    public Text gongFaLevelText;

    public Text gongFaSizeText;

    public GameObject gongFaEquipIngIcon;

    public Text gongFaBookLevelText;
}
