/*
 * Fills one actor list row from a key with the name, gang and rank, fame, goodness label and face.
 * Gang id and level come from actor fields 19 and 20, and together they pick the rank title.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SetSamsaraActor : MonoBehaviour
{
    public void SetActor(int key)
    {
        this.listActorNameText.text = DateFile.instance.GetActorName(key, false, false);
        int gangId = int.Parse(DateFile.instance.GetActorDate(key, 19, false));
        int gangLevel = int.Parse(DateFile.instance.GetActorDate(key, 20, false));
        int gangValueId = DateFile.instance.GetGangValueId(gangId, gangLevel);
        // A non-negative level reads column 1001, while a negative level shifts the column by
        // actor field 14, so a field value of 1 reads column 1002.
        int lvGangValueId = (gangLevel >= 0) ? 1001 : (1001 + int.Parse(DateFile.instance.GetActorDate(key, 14, false)));
        // Gang 0 shows only the gang name, and the rank colour id is 20011 minus the level's
        // absolute value, so level -3 gives 20008.
        this.gangNameText.text = DateFile.instance.SetColoer(10003, DateFile.instance.GetGangDate(gangId, 0), false) + ((gangId == 0) ? "" : DateFile.instance.SetColoer(20011 - Mathf.Abs(gangLevel), DateFile.instance.presetGangGroupDateValue[gangValueId][lvGangValueId], false));
        this.listActorFameText.text = ActorMenu.instance.Color7(DateFile.instance.GetActorFame(key));
        // The goodness value indexes the pipe-separated labels in massageDate[9][0].
        this.listActorGoodnessText.text = DateFile.instance.massageDate[9][0].Split(Convert.ToChar("|"))[DateFile.instance.GetActorGoodness(key)];
        this.mianActorFace.SetActorFace(key, true);
    }

    public Text listActorNameText;

    public Text listActorFameText;

    public Text listActorGoodnessText;

    public Text gangNameText;

    public ActorFace mianActorFace;
}
