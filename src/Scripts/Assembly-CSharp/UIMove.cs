/*
 * Slides seven UI panels on and off screen with DOTween and keeps one boolean per panel recording
 * whether it was last sent in or out. Each *Uimove(bool) method compares the request with that
 * flag and returns early if nothing would change. Otherwise it tweens the panel's anchored
 * position to 0 (shown) or to the panel's stored off-screen coordinate, then updates the flag.
 * CloseGUI sends every panel out. ShowGUI brings back the top and bottom bars plus whichever
 * content panels suit the active system. Awake stores the component in the static instance field.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIMove : MonoBehaviour
{
	/// <summary>
	/// Because every mover checks its flag first, calling this again while the panels are already
	/// out starts no new tweens.
	/// </summary>
	public void CloseGUI()
	{
		this.TopUimove(false);
		this.BottomUimove(false);
		this.HomeListUimove(false);
		this.StoryUimove(false);
		this.MiniMapUimove(false);
		this.ChoosePlaceUimove(false);
		this.PlaceActorUimove(false);
	}

	public void ShowGUI()
	{
		this.TopUimove(true);
		this.BottomUimove(true);
		// The checks run in priority order: the home view beats the story view, and the story view
		// beats the world map. Only when neither home nor story is active does the map holder get
		// reactivated and the map panels return.
		if (HomeSystem.instance.homeSystem.activeSelf)
		{
			this.HomeListUimove(true);
			return;
		}
		if (StorySystem.instance.storySystem.activeSelf)
		{
			this.StoryUimove(true);
			return;
		}
		WorldMapSystem.instance.worldMapSystemHolder.gameObject.SetActive(true);
		this.MiniMapUimove(true);
		if (WorldMapSystem.instance.showChoosePlaceButton)
		{
			this.ChoosePlaceUimove(true);
		}
		// The actor panel returns only when HaveActor yields at least one entry for the chosen
		// part and place.
		if (DateFile.instance.HaveActor(WorldMapSystem.instance.choosePartId, WorldMapSystem.instance.choosePlaceId, true, true, true, true).Count > 0 && !this.movePlaceActorIn)
		{
			this.PlaceActorUimove(true);
		}
	}

	/// <summary>
	/// true moves anchoredPosition.y to 0 with an OutBack overshoot, and false moves it to
	/// moveTopPoint linearly. Both tweens wait 0.3s and then run for 0.3s. SetUpdate(true) runs
	/// them on unscaled time, so they still play while Time.timeScale is 0. The flag flips at once
	/// rather than when the tween ends, so a reverse call within that 0.6s window starts a second
	/// tween on the same RectTransform.
	/// </summary>
	public void TopUimove(bool inTo)
	{
		if (this.moveTopIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			this.moveTopUI.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.moveTopIn = true;
			return;
		}
		this.moveTopUI.GetComponent<RectTransform>().DOAnchorPosY(this.moveTopPoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.moveTopIn = false;
	}

	public void BottomUimove(bool inTo)
	{
		if (this.moveBottomIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			// The home map display is refreshed before the bottom bar starts sliding in.
			DateFile.instance.UpdateHomeMapShow();
			this.moveBottomUI.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.moveBottomIn = true;
			return;
		}
		this.moveBottomUI.GetComponent<RectTransform>().DOAnchorPosY(this.moveBottomPoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.moveBottomIn = false;
	}

	public void MiniMapUimove(bool inTo)
	{
		if (this.moveMiniMapIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			this.moveMiniMapUI.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.moveMiniMapIn = true;
			return;
		}
		this.moveMiniMapUI.GetComponent<RectTransform>().DOAnchorPosY(this.moveMiniMapPoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.moveMiniMapIn = false;
	}

	public void StoryUimove(bool inTo)
	{
		if (this.moveStoryIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			this.moveStoryUI.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.moveStoryIn = true;
			return;
		}
		this.moveStoryUI.GetComponent<RectTransform>().DOAnchorPosY(this.moveStoryPoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.moveStoryIn = false;
	}

	public void HomeListUimove(bool inTo)
	{
		if (this.moveHomeListIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			this.moveHomeListUI.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.moveHomeListIn = true;
			return;
		}
		this.moveHomeListUI.GetComponent<RectTransform>().DOAnchorPosY(this.moveHomeListPoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.moveHomeListIn = false;
	}

	public void ChoosePlaceUimove(bool inTo)
	{
		if (this.moveChoosePlaceIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			this.moveChoosePlaceUI.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.moveChoosePlaceIn = true;
			return;
		}
		// Any open work window is closed before the choose-place panel slides away.
		if (WorldMapSystem.instance.workWindowIsShow)
		{
			WorldMapSystem.instance.CloseWorkWindow(true);
		}
		this.moveChoosePlaceUI.GetComponent<RectTransform>().DOAnchorPosY(this.moveChoosePlacePoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.moveChoosePlaceIn = false;
	}

	public void PlaceActorUimove(bool inTo)
	{
		// The panel's active state follows the world map holder on every call, even when the flag
		// check below returns early.
		this.movePlaceActorUI.gameObject.SetActive(WorldMapSystem.instance.worldMapSystemHolder.gameObject.activeInHierarchy);
		if (this.movePlaceActorIn == inTo)
		{
			return;
		}
		if (inTo)
		{
			// Only this panel moves along X; the others all move along Y.
			this.movePlaceActorUI.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.OutBack);
			this.movePlaceActorIn = true;
			return;
		}
		this.movePlaceActorUI.GetComponent<RectTransform>().DOAnchorPosX(this.movePlaceActorPoint, 0.3f, false).SetUpdate(true).SetDelay(0.3f).SetEase(Ease.Linear);
		this.movePlaceActorIn = false;
	}

	private void Awake()
	{
		UIMove.instance = this;
	}

	private void Start()
	{
		// Six flags are cleared so the calls below register a change and slide the top bar, bottom
		// bar and mini map in. movePlaceActorIn is left as serialized.
		this.moveTopIn = false;
		this.moveBottomIn = false;
		this.moveMiniMapIn = false;
		this.moveStoryIn = false;
		this.moveHomeListIn = false;
		this.moveChoosePlaceIn = false;
		this.TopUimove(true);
		this.BottomUimove(true);
		this.MiniMapUimove(true);
	}

	public static UIMove instance;

	public GameObject moveTopUI;

	public GameObject moveBottomUI;

	public GameObject moveMiniMapUI;

	public GameObject moveStoryUI;

	public GameObject moveHomeListUI;

	public GameObject moveChoosePlaceUI;

	public GameObject movePlaceActorUI;

	/// <summary>
	/// The *Point fields hold each panel's hidden coordinate: a Y value for most panels and an X
	/// value for movePlaceActorPoint.
	/// </summary>
	public float moveTopPoint;

	public float moveBottomPoint;

	public float moveMiniMapPoint;

	public float moveStoryPoint;

	public float moveHomeListPoint;

	public float moveChoosePlacePoint;

	public float movePlaceActorPoint;

	/// <summary>
	/// The *In flags record the last requested state, not whether the tween has finished.
	/// </summary>
	public bool moveTopIn;

	public bool moveBottomIn;

	public bool moveMiniMapIn;

	public bool moveStoryIn;

	public bool moveHomeListIn;

	public bool moveChoosePlaceIn;

	public bool movePlaceActorIn;
}
