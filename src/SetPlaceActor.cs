/*
 * Fills one row of a place's actor list with the actor's face, name and age and the main actor's
 * favor toward that actor, and sets whether its talk button can be pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 地格人物列表中的一人 (WorldMapSystem.UpdatePlaceActor), 名为 "Actor,actorId"
public class SetPlaceActor : MonoBehaviour
{
    public ActorFace actorFace;
    public Text actorNameText;
    public Text actorAgeText;
    public Text actorFavorText;
    public Button actorButton;

    // canTalk: 所选地格是主角所在或相邻的地格, 才能与此人交谈; 主角不与自己交谈
    public void SetActor(int actorId, bool canTalk)
    {
        actorFace.SetActorFace(actorId, false);
        actorNameText.text = DateFile.instance.GetActorName(actorId, false, false);
        actorAgeText.text = DateFile.instance.ShowActorAge(actorId);
        int favor = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorId, false, false);
        // A favor of -1 from GetActorFavor shows text 2 of message 303 in colour 20002 instead of
        // a coloured value.
        actorFavorText.text = (favor != -1) ? ActorMenu.instance.Color5(favor, true, -1) : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false);
        actorButton.interactable = canTalk && actorId != DateFile.instance.MianActorID();
    }
}
