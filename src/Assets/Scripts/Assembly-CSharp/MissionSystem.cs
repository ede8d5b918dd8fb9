/*
 * Keeps a top-bar list of active missions. Mission data lives in DateFile.instance.missionDate,
 * keyed by mission id, and the static text and settings live in baseMissionDate. AddMission,
 * RemoveMission(int) and NewActorRemoveMission edit that dictionary and then call
 * UpdateMissionWindow. That method destroys the old rows and instantiates one row from
 * missionGameObject for each mission. LateUpdate shows the panel only while UIMove reports the top
 * bar moved in and at least one mission exists. It fades the panel in each time it turns visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionSystem : MonoBehaviour
{
	public static MissionSystem instance;

	public RectTransform topUITransform;

	public RectTransform miniMapTransform;

	public GameObject missionBack;

	public Text missionName;

	public Transform missionHolder;

	public GameObject missionGameObject;

	private bool missionShow;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		missionName.text = DateFile.instance.massageDate[3][3];
		missionBack.SetActive(false);
		UpdateMissionWindow();
	}

	private void LateUpdate()
	{
		// The panel is toggled only when this flag changes, so the fade-in does not restart every
		// frame.
		bool flag = UIMove.instance.moveTopIn && DateFile.instance.missionDate.Count > 0;
		if (missionShow != flag)
		{
			missionShow = flag;
			ShowMissionWindow(flag);
		}
		if (flag)
		{
			UpdateMission();
		}
	}

	public void NewActorRemoveMission()
	{
		// The keys are copied first because removing from the dictionary while enumerating Keys
		// would throw.
		List<int> list = new List<int>(DateFile.instance.missionDate.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int key = list[i];
			// Drops every mission whose base field 3 is 1.
			if (int.Parse(DateFile.instance.baseMissionDate[key][3]) == 1)
			{
				DateFile.instance.missionDate.Remove(key);
			}
		}
		UpdateMissionWindow();
	}

	public void AddMission(int missionId, int[] missionDate = null)
	{
		if (!DateFile.instance.missionDate.ContainsKey(missionId))
		{
			// Duplicate ids are ignored and keep their first data. The array is cloned, so later
			// edits by the caller do not reach the stored copy. Types 1 and 2 in ShowMissionText
			// read entries [0] and [1], so those missions need an array with at least two entries.
			DateFile.instance.missionDate.Add(missionId, (missionDate != null) ? ((int[])missionDate.Clone()) : null);
			UpdateMissionWindow();
		}
	}

	public void RemoveMission(int missionId)
	{
		DateFile.instance.missionDate.Remove(missionId);
		UpdateMissionWindow();
	}

	private void UpdateMissionWindow()
	{
		// Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
		// runs.
		RemoveMission();
		List<int> list = new List<int>(DateFile.instance.missionDate.Keys);
		for (int i = 0; i < list.Count; i++)
		{
			int num = list[i];
			// Base field 1 picks the icon child to enable; for example, 2 turns on "MissionIcon2".
			int num2 = int.Parse(DateFile.instance.baseMissionDate[num][1]);
			GameObject obj = Object.Instantiate(missionGameObject, Vector3.zero, Quaternion.identity);
			obj.name = "MissionText," + num;
			obj.transform.SetParent(missionHolder, worldPositionStays: false);
			obj.GetComponent<Text>().text = ShowMissionText(num);
			obj.transform.Find("MissionIcon" + num2).gameObject.SetActive(true);
		}
	}

	private void RemoveMission()
	{
		for (int i = 0; i < missionHolder.childCount; i++)
		{
			Object.Destroy(missionHolder.GetChild(i).gameObject);
		}
	}

	private void ShowMissionWindow(bool show)
	{
		Component[] componentsInChildren = missionBack.GetComponentsInChildren<Component>();
		if (show)
		{
			missionBack.SetActive(true);
			Component[] array = componentsInChildren;
			foreach (Component component in array)
			{
				if (component is Graphic)
				{
					(component as Graphic).CrossFadeAlpha(0f, 0f, ignoreTimeScale: false);
					(component as Graphic).CrossFadeAlpha(1f, 0.5f, ignoreTimeScale: false);
				}
			}
		}
		else
		{
			missionBack.SetActive(false);
		}
	}

	private void UpdateMission()
	{
		if (!WorldMapSystem.instance.worldMapSystemHolder.gameObject.activeInHierarchy)
		{
			return;
		}
		List<int> list = new List<int>();
		List<int> list2 = new List<int>(DateFile.instance.missionDate.Keys);
		for (int i = 0; i < list2.Count; i++)
		{
			_ = list2[i];
		}
		if (list.Count <= 0)
		{
			return;
		}
		for (int j = 0; j < list.Count; j++)
		{
			RemoveMission(list[j]);
		}
	}

	private string ShowMissionText(int missionId)
	{
		// Field 99 is the template and field 98 picks the substitution. Type 1 puts the actor name
		// for data[0] in place of D0, and field 1001 of gang group data[1] in place of D1. Type 2
		// puts actor names in place of both. Any other type returns the template unchanged.
		string missionText = DateFile.instance.baseMissionDate[missionId][99];
		switch (int.Parse(DateFile.instance.baseMissionDate[missionId][98]))
		{
		case 1:
			missionText = DateFile.instance.baseMissionDate[missionId][99].Replace("D0", DateFile.instance.GetActorName(DateFile.instance.missionDate[missionId][0])).Replace("D1", DateFile.instance.presetGangGroupDateValue[DateFile.instance.missionDate[missionId][1]][1001]);
			break;
		case 2:
			missionText = DateFile.instance.baseMissionDate[missionId][99].Replace("D0", DateFile.instance.GetActorName(DateFile.instance.missionDate[missionId][0])).Replace("D1", DateFile.instance.GetActorName(DateFile.instance.missionDate[missionId][1]));
			break;
		}
		return missionText;
	}
}
