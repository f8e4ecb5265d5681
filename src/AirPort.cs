/*
 * Drives the airport board of aircraft seats. It builds one seat per GridManager grid, turns mouse
 * presses into drag, merge/swap, recycle and package-open requests, and every few seconds pops
 * coin fly-texts over aircraft seats. Update_AirPort is the per-frame entry point: a press on an
 * occupied seat stores its index in HandleAirCraftIndex, and the release resolves the drop against
 * the seat or recycle layer found by a physics raycast into the shared hit field. Board edits are
 * not made here but posted to GridManager as delegates that return the chosen indices. Initial
 * must be called once to build the seats and subscribe Refresh and the ring highlight to
 * OnGridChange, and OnDestroy removes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.UI;
using MergeAirCraft;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AirPort : Singleton<AirPort>
{
	/// <summary>
	/// Upper bound on how many fly-texts are picked from all aircraft seats in one round of
	/// FlyAcionEnqueue.
	/// </summary>
	private const int CountsFlyTextOnece = 5;

	[SerializeField]
	[Header("Resources")] private GameObject AirCraft_Prefab;

	[SerializeField] private GameObject Seat_prefab;
	[SerializeField] private PackageUI package_prefab;
	[SerializeField] private Transform package_prefabParent;
	[SerializeField] private ParticleSystem recycleEffect;

	[SerializeField] private Recycle m_recycle;

	[SerializeField] private RectTransform flyTextContainer;

	[SerializeField] private Transform MainMenuUI;

	[SerializeField] private GraphicRaycaster gr;

	public List<AirCraftSeatUI> Seats = new List<AirCraftSeatUI>();

	/// <summary>
	/// -1 means no aircraft is being dragged; otherwise it is the seat index picked up on mouse
	/// down, read by the release logic and by the grid-change ring highlight.
	/// </summary>
	static int handleAirCraftIndex = -1;

	static int selectAirCraftIndex = -1;

	static public int HandleAirCraftIndex
	{
		get { return handleAirCraftIndex; }
		set { handleAirCraftIndex = value; }
	}


	static public int SelectAirCraftIndex
	{
		get { return selectAirCraftIndex; }
		set { selectAirCraftIndex = value; }
	}

	AirCraftSeatUI[] airCraftSeats;

	[SerializeField]
	Camera uiCamera;

	/// <summary>
	/// Written by both checkIfMouseOverSeat and checkIfMouseOverRecycle, so hit.transform must be
	/// read right after the check that filled it, before the other check overwrites it.
	/// </summary>
	RaycastHit hit;

	[SerializeField]
	LayerMask seat;

	[SerializeField]
	LayerMask recycle;

	public void SetEffect(bool v)
	{
		foreach (var s in Seats)
		{
			s.ShowEffect(v);
		}
	}
	
	/// <summary>
	/// Base seconds between fly-text rounds; Update_AirPort divides it by the Accelerate buffer
	/// value plus one, so a value of 1 gives a round every 1 second instead of 2.
	/// </summary>
	readonly float flyTextInterval = 2f;
	float flyText_t;
	/// <summary>
	/// Candidate actions, one per aircraft seat, rebuilt and cleared each round; genFlyText holds
	/// the chosen ones until the coroutine plays them.
	/// </summary>
	private List<UnityAction> flyTextActions = new List<UnityAction>();
	private Queue<UnityAction> genFlyText = new Queue<UnityAction>();
	private int curClickedQuestionBoxLevel;
	private string UnlockNewAirCraftPopUp = "GetaNewAirCraft";

	public int GetCurClickedQuestionBoxLevel()
	{
		return curClickedQuestionBoxLevel;
	}

	void Awake()
	{
	}

	public void Initial()
	{
		InitAirPort();
		GridManager.Instance.OnGridChange += Refresh;
		GridManager.Instance.OnGridChange += ShowCanMergeSeat;
	}

	private void OnDestroy()
	{
		GridManager.Instance.OnGridChange -= Refresh;
		GridManager.Instance.OnGridChange -= ShowCanMergeSeat;
	}

	private void IfRayCastOnUI()
	{
		PointerEventData data = new PointerEventData(null);
		data.position = Input.mousePosition;
		List<RaycastResult> _results = new List<RaycastResult>();
		gr.Raycast(data, _results);
		for (int i = 0; i < _results.Count; i++)
		{
			Debug.LogFormat("<color=red>{0}</color>", _results[i]);
		}
	}

	int selectedCurSeatId;
	int handleLV;
	int curSeatIndex;
	bool isShowingRing;

	/// <summary>
	/// Input is skipped entirely while the pointer is over a UI-tagged object, while a tutorial
	/// shows for a player whose max level is above 1, or while the new-aircraft state is active.
	/// </summary>
	public void Update_AirPort(float _t)
	{
		if (IfRayCastUI() || (
			    (Tutorials.ShowingTutorial && SaveData.PlayerData.CurPlayerMaxLevel > 1)
			    || Context.showGetNewCraftState))
		{
			return;
		}

		// A press only starts a drag when the seat holds an aircraft; rings are then shown on
		// same-level seats other than this one.
		if (Input.GetMouseButtonDown(0) && checkIfMouseOverSeat())
		{
			var s = hit.transform.GetComponent<AirCraftSeatUI>();
			if (s.Type == ContentType.AirCraft && s.GetCraftInSeat() != null)
			{
				HandleAirCraftIndex = s.IndexInList;
				selectedCurSeatId = HandleAirCraftIndex;
				AirCraftFollowFinger.Instance.StartFollow(s);
				s.GetCraftInSeat().Transparentize();
				ShowCanMergeSeat(s.Level, HandleAirCraftIndex);
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			// selectedCurSeatId keeps the seat of the last drag start; its AirCraftUI child is the
			// one whose opacity is restored or marked changed below.
			var current_seat_obj = transform.GetChild(selectedCurSeatId);

			var comp_AirCraftUI = current_seat_obj.GetComponentInChildren<AirCraftUI>();
			if (HandleAirCraftIndex != -1)
			{
				if (checkIfMouseOverSeat())
				{
					var s = hit.transform.GetComponent<AirCraftSeatUI>();
					// Dropping on a different seat posts the (from, to) pair and asks GridManager
					// whether it combined or swapped; dropping on the same seat or outside any
					// seat just restores the dragged aircraft's opacity.
					if (s.IndexInList != HandleAirCraftIndex)
					{
						GridChange(HandleAirCraftIndex, s.IndexInList);
						bool result = false;
						GridManager.Instance.Check(HandleAirCraftIndex, s.IndexInList, out result);
						if (result)
						{
							comp_AirCraftUI?.Changed();
						}
						else
						{
							comp_AirCraftUI?.RecoverOpacity();
						}
					}
					else
					{
						comp_AirCraftUI?.RecoverOpacity();
					}
				}
				else
				{
					comp_AirCraftUI?.RecoverOpacity();
				}

				// The recycle raycast runs after the seat raycast, so it refills hit; recycling is
				// refused while a tutorial shows or when the dragged grid no longer holds an
				// aircraft.
				if (checkIfMouseOverRecycle() &&
				    GridManager.Instance.Grids[HandleAirCraftIndex].M_ContentType == ContentType.AirCraft &&
				    !Tutorials.ShowingTutorial)
				{
					Delete(HandleAirCraftIndex);
					comp_AirCraftUI?.Changed();
				}
			}
			else if (checkIfMouseOverSeat())
			{
				var s = hit.transform.GetComponent<AirCraftSeatUI>();
				var index = s.IndexInList;
				if (s.Type == ContentType.Package || s.Type == ContentType.StorePackage ||
				    s.Type == ContentType.ClickedPackage)
				{
					if (!GridManager.Instance.Grids[index].HideContent)
					{
						if (s.Type == ContentType.ClickedPackage)
						{
							EventPush.PushEvent("Click_QuestionMark_Box ");
							var l = s.Level;
							curClickedQuestionBoxLevel = l;
							PopUp.PopUpADGetMoreCraft(l);
						}

						ManullyOpenPackage(index);

					}
				}
			}

			// These run on every release, whether or not a drag happened, so the follow, the rings
			// and the recycle animation never outlive the press.
			AirCraftFollowFinger.Instance.StopFollow();
			HideCanMergeSeat();
			m_recycle.StopAnima();
		}

		// check fly text end ---->
		flyText_t += Time.deltaTime;
		if (flyText_t > flyTextInterval / (BufferManager.Instance.GetBuffer(BufferType.Accelerate).value + 1f))
		{
			FlyAcionEnqueue();
			flyText_t = 0;
		}
	}

	internal void DropPackage(int index, Action p, int spId)
	{
		Instantiate(package_prefab, package_prefabParent).Init(index, p, spId);
	}

	/// <summary>
	/// Joins the tags of every UI raycast result into one string and searches it for "UI" as a
	/// substring, so any tag containing those letters blocks board input.
	/// </summary>
	bool IfRayCastUI()
	{
		bool blockUI = false;

		PointerEventData eventData = new PointerEventData(null);
		eventData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);
		if (results.Count > 0)
		{
			string tag = string.Empty;
			for (int i = 0; i < results.Count; i++)
			{
				var name = results[i].gameObject.tag;
				tag = tag + name + ";";
			}

			blockUI = tag.Contains("UI");
		}

		return blockUI;
	}

	/// <summary>
	/// Picks up to CountsFlyTextOnece aircraft seats at random without repeats; with 8 aircraft, 5
	/// distinct ones are queued and the other 3 are dropped by Clear. Each label uses the grid's
	/// earnings at the moment of collection.
	/// </summary>
	private void FlyAcionEnqueue()
	{
		var count = GridManager.Instance.Grids.Count;
		for (int i = 0; i < count; i++)
		{
			if (GridManager.Instance.Grids[i].M_ContentType == ContentType.AirCraft)
			{
				AddFlyTextAction(Helper.GetNumForUI(GridManager.Instance.Grids[i].PerCraftActualEarnUI()), i);
			}
		}

		for (int i = 0; i < CountsFlyTextOnece && flyTextActions.Count>0; i++)
		{
			int index = Random.Range(0, flyTextActions.Count);
			var action = flyTextActions[index];
			if (action != null)
			{
				genFlyText.Enqueue(action);
				flyTextActions.Remove(action);
			}
		}

		flyTextActions.Clear();
		StartCoroutine(popOutFlyText());
	}

	/// <summary>
	/// Plays queued fly-texts one every 0.2 seconds until the queue is empty.
	/// </summary>
	private IEnumerator popOutFlyText()
	{
		while (genFlyText.Count > 0)
		{
			genFlyText.Dequeue().Invoke();
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void AddFlyTextAction(string coinNum, int index)
	{
		flyTextActions.Add(() =>
		{
			CreatFlyNum(coinNum, index);
			Seats[index].PlayCoinEffect();
		});
	}

	/// <summary>
	/// The content type is checked when the action runs, which can be later than when it was
	/// queued, so a seat whose aircraft left in between gets no text.
	/// </summary>
	private void CreatFlyNum(string coinNum, int index)
	{
		var gridContentType = GridManager.Instance.Grids[index].M_ContentType;
		if (gridContentType != ContentType.AirCraft)
			return;

		// Converts the seat child's position to world space, then to screen space through
		// uiCamera, then to local coordinates of flyTextContainer so the text appears over the
		// seat.
		var worldPosition = transform.TransformPoint(transform.GetChild(index).transform.localPosition);
		var screenPoint = RectTransformUtility.WorldToScreenPoint(uiCamera, worldPosition);
		var out_pos = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(flyTextContainer, screenPoint, uiCamera, out out_pos);
		var createdOb = FlyTextContainer.Instance.GenFlyTextObject();
		createdOb.transform.GetComponent<RectTransform>().localPosition = out_pos;

		createdOb.Init(coinNum);
	}

	/// <summary>
	/// Only stores a delegate on GridManager that flags the grid for its open animation and returns
	/// the index; the captured index is fixed when this runs.
	/// </summary>
	void ManullyOpenPackage(int indexInList)
	{
		GridManager.Instance.openPackage = () =>
		{
			GridManager.Instance.Grids[indexInList].ShowOpenAnima = true;

			return indexInList;
		};
	}

	/// <summary>
	/// h is the dragged seat index and s the drop seat index, returned in that order.
	/// </summary>
	void GridChange(int h, int s)
	{
		GridManager.Instance.checkCombineOrSwap = () => { return new int[] { h, s }; };
	}

	/// <summary>
	/// Posts the index for deletion the same way as the other requests, then plays the recycle
	/// effect and refreshes the asset display.
	/// </summary>
	void Delete(int index)
	{
		GridManager.Instance.deleteGrid = () => { return index; };
		Debug.LogFormat("<color=red>{0}</color>", "返还金币");
		recycleEffect.Play();
		PlayerAssetsUI.Instance.RefreshAsset();
	}

	private void PopUpUnlock(string title, string message)
	{
		var popup = UIPopup.GetPopup(UnlockNewAirCraftPopUp);
		if (popup == null)
		{
			return;
		}

		UnityAction okCallback = delegate
		{
			if (popup != null)
			{
				popup.Hide(false);
			}
		};

		popup.Data.SetButtonsCallbacks(new UnityAction[] {okCallback});
		popup.Data.SetLabelsTexts(new[] {title, message});

		popup.Show(false);
	}

	/// <summary>
	/// Returns false for cursor positions outside the screen; otherwise raycasts from uiCamera
	/// against the seat layer with unlimited distance.
	/// </summary>
	bool checkIfMouseOverSeat()
	{
		//check if mouse over seat
		var cursorPosition = Input.mousePosition;
		if (cursorPosition.x < 0f ||
		    cursorPosition.x >= Screen.width ||
		    cursorPosition.y < 0f ||
		    cursorPosition.y >= Screen.height)
		{
			return false;
		}

		bool mouseOverSeat = false;
		Ray ray = uiCamera.ScreenPointToRay(cursorPosition);

		Debug.DrawRay(ray.origin, ray.direction * 1000, Color.red);
		if (Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, seat))
		{
			mouseOverSeat = true;
		}

		return mouseOverSeat;
	}

	bool checkIfMouseOverRecycle()
	{
		//check if mouse over recycle
		var cursorPosition = Input.mousePosition;
		if (cursorPosition.x < 0f ||
		    cursorPosition.x >= Screen.width ||
		    cursorPosition.y < 0f ||
		    cursorPosition.y >= Screen.height)
		{
			return false;
		}

		bool mouseOverRecycle = false;
		Ray ray = uiCamera.ScreenPointToRay(cursorPosition);

		Debug.DrawRay(ray.origin, ray.direction * 1000, Color.red);
		if (Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, recycle))
		{
			mouseOverRecycle = true;
		}

		return mouseOverRecycle;
	}

	public void InitAirPort()
	{
		Clean();
		
		generateAirCrafts();
	}

	private void generateAirCrafts()
	{
		var gridCount = GridManager.Instance.Grids.Count;
		for (int i = 0; i < gridCount; i++)
		{
			var newSeat = GenASeat();
			newSeat.gameObject.name = "seat" + i;
			var gridState = GridManager.Instance.Grids[i];
			
			newSeat.IsEmpty = gridState.IsEmpty;
			newSeat.Level = gridState.ContentLevel;
			newSeat.Type = gridState.M_ContentType;
			newSeat.SeatIn(gridState, i);
			
			Seats.Add(newSeat);
		}
	}

	/// <summary>
	/// Runs on every grid change: clears old seat content, adds at most one empty seat per call
	/// when the grid list grew, then re-seats every grid in order. With 12 seats and 13 grids,
	/// "seat12" is added before the loop.
	/// </summary>
	void Refresh()
	{
		Clean();

		if (GridManager.Instance.Grids.Count > Seats.Count)
		{
			var n = GridManager.Instance.Grids.Count - 1;
			var newSeat = GenASeat();
			newSeat.gameObject.name = "seat" + n;
			newSeat.IsEmpty = true;
			newSeat.Level = 0;
			newSeat.Type = ContentType.Empty;
			Seats.Add(newSeat);
		}

		var gridStates = GridManager.Instance.Grids;
		for (int i = 0; i < gridStates.Count; i++)
		{
			Seats[i].SeatIn(gridStates[i], i);
		}
	}

	void Clean()
	{
		foreach (var s in Seats)
		{
			s.RemoveOld();
		}
	}

	public AirCraftSeatUI GenASeat()
	{
		return Instantiate(Seat_prefab, transform).GetComponent<AirCraftSeatUI>();
	}

	/// <summary>
	/// Grid-change variant: reuses the level and seat index stored by the two-argument overload,
	/// and does nothing when no aircraft is being dragged.
	/// </summary>
	private void ShowCanMergeSeat()
	{
		if (HandleAirCraftIndex == -1)
		{
			return;
		}

		isShowingRing = true;
		var sameLevelSeats = GridManager.Instance.GetSameLevelsIndex(handleLV);
		foreach (var seatIndex in sameLevelSeats)
		{
			if (seatIndex != curSeatIndex)
			{
				Seats[seatIndex].ShowRing();
			}
		}
	}

	private void ShowCanMergeSeat(int handleLV, int curSeatIndex)
	{
		this.handleLV = handleLV;
		this.curSeatIndex = curSeatIndex;

		isShowingRing = true;
		var sameLevelSeats = GridManager.Instance.GetSameLevelsIndex(handleLV);
		foreach (var seatIndex in sameLevelSeats)
		{
			if (seatIndex != curSeatIndex)
			{
				Seats[seatIndex].ShowRing();
			}
		}
	}

	/// <summary>
	/// The loop over all seats runs only when a ring was shown since the last hide.
	/// </summary>
	private void HideCanMergeSeat()
	{
		if (isShowingRing)
		{
			for (var index = 0; index < Seats.Count; index++)
			{
				Seats[index].HideRing();
			}
		}

		isShowingRing = false;
	}
}
