/*
 * Fills one row of an actor list with a name and face, plus favor and a count from life data entry
 * 801 for anyone but the main actor. Every setter also hides all mood faces.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class SetListActor : MonoBehaviour
{
	public GameObject listActorFavorIcon;
	public GameObject listActorSamsaraIcon;
	public Text listActorNameText;
	public Text listActorFavorText;
	public Text listActorSamsaraText;
	public ActorFace mianActorFace;
	public GameObject[] moodFace;
	public GameObject isInTeamIcon;
	public GameObject isInBuildingIcon;

	public void SetActor(int key)
	{
		// The main actor has no favor or samsara entries, so those icons are hidden and the name
		// moves to local x 25.
		if (key == DateFile.instance.MianActorID())
		{
			this.listActorFavorIcon.SetActive(false);
			this.listActorSamsaraIcon.SetActive(false);
			this.listActorNameText.transform.localPosition = new Vector3(25f, 0f, 0f);
		}
		else
		{
			int num = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), key, false, false);
			// A favor of -1 shows fixed message text (303, 2) in colour 20002 instead of a number.
			this.listActorFavorText.text = ((num != -1) ? ActorMenu.instance.Color5(num, true, -1) : DateFile.instance.SetColoer(20002, DateFile.instance.massageDate[303][2], false));
			this.listActorSamsaraText.text = DateFile.instance.GetLifeDateList(key, 801, false).Count.ToString();
		}
		this.RestMoodFace();
		this.listActorNameText.text = DateFile.instance.GetActorName(key, false, false);
		this.mianActorFace.SetActorFace(key, false);
	}

	public void RestMoodFace()
	{
		for (int i = 0; i < this.moodFace.Length; i++)
		{
			this.moodFace[i].SetActive(false);
		}
	}

	/// <summary>
	/// Changing either status icon also clears the mood faces.
	/// </summary>
	public void SetInTeamIcon(bool show)
	{
		this.isInTeamIcon.SetActive(show);
		this.RestMoodFace();
	}

	public void SetInBuildingIcon(bool show)
	{
		this.isInBuildingIcon.SetActive(show);
		this.RestMoodFace();
	}
}
