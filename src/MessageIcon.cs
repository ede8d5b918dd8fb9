using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageIcon : MonoBehaviour
{
    public static MessageIcon instance;

    // the icon that tells the player there is urgent news, and how many
    public GameObject urgentIcon;
    public Text urgentSizeText;
    private List<int[]> urgentMassages = new List<int[]>();

    private void Awake()
    {
        MessageIcon.instance = this;
    }

    // news of an actor's life (massageTyp, the actor, where it happened) reaches an actor; the player's actor keeps it
    public void GetAIUrgentMassage(int toActorId, int massageTyp, int actorId, int partId, int placeId, int value)
    {
        if (toActorId != DateFile.instance.MianActorID())
        {
            return;
        }
        urgentMassages.Add(new int[] { massageTyp, actorId, partId, placeId, value });
        urgentIcon.SetActive(true);
        urgentSizeText.text = urgentMassages.Count.ToString();
    }
}
