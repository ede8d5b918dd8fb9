/*
 * Fills one actor-list row from game data: team and building icons, favor, name, goodness, a skill
 * or attribute label with its level, and the face. When favorChange is set, the skill columns show
 * fixed texts instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SetWorkActorIcon : MonoBehaviour {
    public GameObject isInTeamIcon;

    public GameObject isInBuildingIcon;

    public Text listActorNameText;

    public Text listActorGoodnessText;

    public Text listActorFavorText;

    public Text skillNameText;

    public Text skillLevelText;

    public ActorFace mianActorFace;

    public void SetActor(int key, int skillTyp, bool favorChange) {
        if (DateFile.instance.acotrTeamDate.Contains(key)) {
            this.isInTeamIcon.SetActive(true);
        }
        this.isInBuildingIcon.SetActive(DateFile.instance.ActorIsWorking(key) != null);
        int favor = DateFile.instance.GetActorFavor(false,DateFile.instance.MianActorID(), key, false, favorChange);
        // A favor of -1 shows a message text colored with key 20002 instead of a colored favor
        // number.
        this.listActorFavorText.text = ((favor == -1) ? DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false) : ActorMenu.instance.Color5(favor,true,-1));
        this.listActorNameText.text = DateFile.instance.GetActorName(key,false,false);
        // The goodness value indexes into a '|'-separated list of names.
        this.listActorGoodnessText.text = DateFile.instance.massageDate[9][0].Split('|')[DateFile.instance.GetActorGoodness(key)];
        if (favorChange) {
            this.skillNameText.text = DateFile.instance.massageDate[303][1];
            this.skillLevelText.text = DateFile.instance.moodTypDate[0][0];
        } else {
            int num = int.Parse(DateFile.instance.GetActorDate(key, skillTyp, true));
            // Picks color keys 20002 to 20010 in steps of ten points: 75 gives 20007, and 10
            // clamps to 20002.
            int key2 = 20002 + Mathf.Clamp((num - 20) / 10, 0, 8);
            // Types below 501 name attributes at skillTyp + 1; types from 501 index base skills
            // from zero.
            if (skillTyp < 501) {
                this.skillNameText.text = DateFile.instance.actorAttrDate[skillTyp + 1][0];
                this.skillLevelText.text = ActorMenu.instance.Color7(num);
            }
            else {
                this.skillNameText.text = DateFile.instance.baseSkillDate[skillTyp - 501][0];
                this.skillLevelText.text = DateFile.instance.SetColoer(key2, DateFile.instance.massageDate[2002][0] + num, false);
            }
        }
        this.mianActorFace.SetActorFace(key, false);
    }
}
