/*
 * Drives one place tile on the world map. It reads the tile's state from the DateFile singleton,
 * using the current part (mianPartId) and the stored placeId. Initialize stores the id and shows
 * or hides the tile by HaveShow. It may also spawn an overlay and mark neighbouring places shown,
 * then runs each refresh method in turn. Every refresh reads placeId, so Initialize must run
 * first. Each frame, Update reveals newly shown tiles, tracks an enemy face overlay and fades the
 * background colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapPlace : MonoBehaviour
{
	public Image placeImage;

	public Image storyImage;

	public Text storyTime;

	public Image workIcon;

	public Text workManpowerText;

	public Image actorIcon;

	public Text actorSizeText;

	public Image placeBack;

	public GameObject[] resourceIcon;

	public GridLayoutGroup resourceIconHolder;

	/// <summary>
	/// Set only by Initialize; every other method reads it.
	/// </summary>
	private int placeId;

	/// <summary>
	/// Created in Initialize when map field 93 is nonzero; Update toggles its visibility.
	/// </summary>
	private GameObject mianPlaceImage = null;

	private GameObject xxEnemy = null;

	public void Initialize(int basePlaceId)
	{
		placeId = basePlaceId;
		// The resource holder starts hidden; UpdatePaceResource activates it again when icons
		// apply.
		resourceIconHolder.gameObject.SetActive(value: false);
		resourceIconHolder.enabled = false;
		// A transparent start lets Update's fade begin from zero, e.g. 0 rises by 0.05 per frame
		// to 0.3 for distant places.
		placeBack.color = new Color(0f, 0f, 0f, 0f);
		bool flag = DateFile.instance.HaveShow(DateFile.instance.mianPartId, placeId) > 0;
		placeBack.gameObject.SetActive(flag);
		placeImage.gameObject.SetActive(flag);
		// Drops the overlay from any earlier Initialize so re-initialising does not stack copies.
		Object.Destroy(mianPlaceImage);
		if (int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, placeId, 93)) != 0)
		{
			mianPlaceImage = Object.Instantiate(WorldMapSystem.instance.mianPlaceImage, Vector3.zero, Quaternion.identity);
			mianPlaceImage.transform.SetParent(placeBack.transform, worldPositionStays: false);
			// The neighbour list is copied before the loop, which calls SetMapPlaceShow on each
			// neighbour.
			List<int> worldMapNeighbor = new List<int>(DateFile.instance.GetWorldMapNeighbor(DateFile.instance.mianPartId, placeId, 0));
			for (int i = 0; i < worldMapNeighbor.Count; i++)
			{
				DateFile.instance.SetMapPlaceShow(DateFile.instance.mianPartId, worldMapNeighbor[i], isShow: true, -1, mian: true);
			}
		}
		UpdatePlaceImage();
		UpdatePlaceStory();
		UpdatePlaceActors();
		UpdatePlaceWork();
		UpdatePaceResource();
	}

	public void UpdatePlaceImage()
	{
		// Sprite set is 52 for bad places, else map field 83. It becomes 54 when the place's first
		// state entry points at a story whose field 201 is 5001.
		int num = (DateFile.instance.PlaceIsBad(DateFile.instance.mianPartId, placeId) ? 52 : int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, placeId, 83)));
		if (DateFile.instance.worldMapState.ContainsKey(DateFile.instance.mianPartId) && DateFile.instance.worldMapState[DateFile.instance.mianPartId].ContainsKey(placeId) && int.Parse(DateFile.instance.baseStoryDate[DateFile.instance.worldMapState[DateFile.instance.mianPartId][placeId][0]][201]) == 5001)
		{
			num = 54;
		}
		int num2 = int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, placeId, 84));
		// Sets with more than five sprites are shifted by column 5 of today's solar term, e.g.
		// num2 2 plus offset 3 picks sprite 5.
		if (GetSprites.instance.placeBack[num].Length > 5)
		{
			placeBack.sprite = GetSprites.instance.placeBack[num][num2 + int.Parse(DateFile.instance.solarTermsDate[DateFile.instance.GetDayTrun(0)][5])];
		}
		else
		{
			placeBack.sprite = GetSprites.instance.placeBack[num][num2];
			if (mianPlaceImage != null)
			{
				mianPlaceImage.GetComponent<Image>().sprite = GetSprites.instance.placeBack[53][num2];
			}
		}
		// Offset grows with num2: 0 gives (10,-10), 2 gives (40,-40).
		placeImage.rectTransform.localPosition = new Vector3(10 + 15 * num2, -15 * num2 - 10, 0f);
	}

	public void UpdatePlaceStory()
	{
		if (DateFile.instance.HaveShow(DateFile.instance.mianPartId, placeId) > 0)
		{
			if (DateFile.instance.HaveStory(DateFile.instance.mianPartId, placeId))
			{
				storyImage.gameObject.SetActive(value: true);
				int num = DateFile.instance.worldMapState[DateFile.instance.mianPartId][placeId][1];
				// A negative time shows message 303 field 2 instead of a number.
				storyTime.text = ((num < 0) ? DateFile.instance.massageDate[303][2] : num.ToString());
			}
			else
			{
				storyImage.gameObject.SetActive(value: false);
			}
		}
		else
		{
			storyImage.gameObject.SetActive(value: false);
		}
	}

	public void UpdatePlaceActors()
	{
		if (DateFile.instance.HaveShow(DateFile.instance.mianPartId, placeId) > 0)
		{
			// The badge shows the count of actors returned by HaveActor; zero hides it.
			int count = DateFile.instance.HaveActor(DateFile.instance.mianPartId, placeId, true, false, true, true).Count;
			if (count > 0)
			{
				actorIcon.gameObject.SetActive(value: true);
				actorSizeText.text = count.ToString();
			}
			else
			{
				actorIcon.gameObject.SetActive(value: false);
			}
		}
		else
		{
			actorIcon.gameObject.SetActive(value: false);
		}
	}

	public void UpdatePlaceWork()
	{
		if (DateFile.instance.HaveShow(DateFile.instance.mianPartId, placeId) > 0)
		{
			if (DateFile.instance.HaveWork(DateFile.instance.mianPartId, placeId))
			{
				workIcon.gameObject.SetActive(value: true);
				workManpowerText.text = int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, placeId, 12)).ToString();
			}
			else
			{
				workIcon.gameObject.SetActive(value: false);
			}
		}
		else
		{
			workIcon.gameObject.SetActive(value: false);
		}
	}

	public void UpdatePaceResource()
	{
		if (DateFile.instance.HaveShow(DateFile.instance.mianPartId, placeId) > 0)
		{
			// Map field 89 equal to 6 hides all resource icons.
			if (int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, placeId, 89)) != 6)
			{
				resourceIconHolder.gameObject.SetActive(value: true);
				int[] placeResource = DateFile.instance.GetPlaceResource(DateFile.instance.mianPartId, placeId);
				// Expects six entries in both placeResource and resourceIcon; a value of 100 or
				// more shows the icon, so 99 hides it and 100 shows it.
				for (int i = 0; i < 6; i++)
				{
					if (placeResource[i] >= 100)
					{
						resourceIcon[i].SetActive(value: true);
					}
					else
					{
						resourceIcon[i].SetActive(value: false);
					}
				}
			}
			else
			{
				resourceIconHolder.gameObject.SetActive(value: false);
			}
		}
		else
		{
			resourceIconHolder.gameObject.SetActive(value: false);
		}
	}

	public void MapPlaceButton()
	{
		// Only tiles whose image is visible open the choose-place menu.
		if (placeImage.gameObject.activeSelf)
		{
			WorldMapSystem.instance.ShowChoosePlaceMenu(DateFile.instance.mianWorldId, DateFile.instance.mianPartId, placeId, placeImage.transform);
		}
	}

	private void Update()
	{
		// Tiles not yet shown skip all per-frame work.
		if (DateFile.instance.HaveShow(DateFile.instance.mianPartId, placeId) <= 0)
		{
			return;
		}
		// Reveals tiles that became shown after Initialize, restarting the fade from transparent.
		if (!placeImage.gameObject.activeSelf)
		{
			placeBack.color = new Color(0f, 0f, 0f, 0f);
			placeBack.gameObject.SetActive(value: true);
			placeImage.gameObject.SetActive(value: true);
		}
		if (!placeImage.gameObject.activeSelf)
		{
			return;
		}
		// Index 0 must match the current part and index 1 this place. The face is created once and
		// kept while both match; otherwise it is destroyed.
		if (DateFile.instance.xxComeTyp > 0 && DateFile.instance.xxEnemyAtPlace.Count > 0 && DateFile.instance.xxEnemyAtPlace[0] == DateFile.instance.mianPartId && DateFile.instance.xxEnemyAtPlace[1] == placeId)
		{
			if (xxEnemy == null)
			{
				xxEnemy = Object.Instantiate(WorldMapSystem.instance.xxEnemyFace, new Vector3(0f, 200f, 0f), Quaternion.identity);
				// The sprite path ends with xxComeTyp, e.g. 3 loads NPCFace_3.
				xxEnemy.transform.Find("XXEnemyFace").GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/ActorFaceSmall/NPCFace/NPCFace_" + DateFile.instance.xxComeTyp);
				xxEnemy.transform.SetParent(placeBack.transform, worldPositionStays: false);
			}
		}
		else if (xxEnemy != null)
		{
			Object.Destroy(xxEnemy);
		}
		// The player's place and its neighbours brighten by 0.05 per frame until red reaches 1,
		// with the overlay hidden.
		if (placeId == DateFile.instance.mianPlaceId || WorldMapSystem.instance.playerNeighbor.Contains(placeId))
		{
			if (placeBack.color.r < 1f)
			{
				placeBack.color = new Color(placeBack.color.r + 0.05f, placeBack.color.g + 0.05f, placeBack.color.b + 0.05f, 1f);
			}
			if (mianPlaceImage != null && mianPlaceImage.activeSelf)
			{
				mianPlaceImage.SetActive(value: false);
			}
			return;
		}
		// Other places ease toward 0.3 from either side, clamped so 0.32 becomes 0.3, and show the
		// overlay.
		if (placeBack.color.r > 0.3f)
		{
			placeBack.color = new Color(Mathf.Max(placeBack.color.r - 0.05f, 0.3f), Mathf.Max(placeBack.color.g - 0.05f, 0.3f), Mathf.Max(placeBack.color.b - 0.05f, 0.3f), 1f);
		}
		else if (placeBack.color.r < 0.3f)
		{
			placeBack.color = new Color(Mathf.Min(0.3f, placeBack.color.r + 0.05f), Mathf.Min(0.3f, placeBack.color.g + 0.05f), Mathf.Min(0.3f, placeBack.color.b + 0.05f), 1f);
		}
		if (mianPlaceImage != null && !mianPlaceImage.activeSelf)
		{
			mianPlaceImage.SetActive(value: true);
		}
	}
}
