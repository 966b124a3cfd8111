using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Roulette : MonoBehaviour
{

	public const string ROULETTE_MAIN = "main";
	public const string ROULETTE_SHOP = "shop";
	public const string ROULETTE_D7 = "d7";
	public const string ROULETTE_GIFT = "gift";

	public int loopTrigger = 40;
	private int loopCount = 0;
	/// <summary>
	/// Per-pass speed steps. Entry j applies while loopCount is at most loopBounds[j], and the last
	/// entry applies beyond every bound; OnTick needs at least one entry.
	/// </summary>
	public float[] minuss;
	public int[] loopBounds;

	/// <summary>
	/// Tick index (0 to 359) at which the wheel must come to rest, chosen inside the winning cell's
	/// sector by _RunRoulette.
	/// </summary>
	public int StopAt = -1;
	public float initspeed = 30f;
	public float miniSpeed = 3f;

	/// <summary>
	/// Speed captured on the first tick at or below miniSpeed; the final slowdown subtracts a 1/360
	/// share of it per tick.
	/// </summary>
	private float last_speed = 0f;
	private bool is_last = true;
	public GameObject CongPref;

	private RouletteEventArgs resultEvent = null;
	private GameObject CongInitiated = null;

	private string rouletteKind = ROULETTE_MAIN;

	private int _confirmedReward = 0;

	public AudioClip runClip;

	private class RouletteCell
	{
		public string name;
		public float prob;
		public int reward;

		public RouletteCell(string _name, float _prob, int _reward)
		{
			this.name = _name;
			this.prob = _prob;
			this.reward = _reward;
		}
	}

	/// <summary>
	/// Order matters: cell i labels text object T(i+1) and owns the i-th sixth of the 360 ticks.
	/// </summary>
	private List<RouletteCell> cells = new List<RouletteCell>();

	public class RouletteEventArgs : EventArgs
	{
		public int coins;
	}

	public void AddCell(string name, float prob, int reward)
	{
		cells.Add(new RouletteCell(name, prob, reward));
	}

	public void PrintCells()
	{
		int cnt = 0;
		foreach (var cell in cells)
		{
			cnt += 1;
		}
	}

	void Awake()
	{
		transform.position = new Vector2(0f, transform.position.y);
	}

	void SetText()
	{
		// Assumes at least six cells; fewer throws when indexing.
		transform.Find("T1").GetComponent<Text>().text = cells[0].name;
		transform.Find("T2").GetComponent<Text>().text = cells[1].name;
		transform.Find("T3").GetComponent<Text>().text = cells[2].name;
		transform.Find("T4").GetComponent<Text>().text = cells[3].name;
		transform.Find("T5").GetComponent<Text>().text = cells[4].name;
		transform.Find("T6").GetComponent<Text>().text = cells[5].name;
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		
	}

	void OnDestroy()
	{
		if (CongInitiated != null)
		{
			Destroy(CongInitiated);
		}
	}


	public void OnTick(int value)
	{

		Animator ani = this.GetComponent<Animator>();

		// Receives the animation events added in CreateRoulette. Each time the wheel passes StopAt
		// while faster than miniSpeed, speed drops by a step chosen from loopCount. With
		// loopBounds {2,5} and minuss {5,3,1}, passes 1 and 2 subtract 5, passes 3 to 5 subtract
		// 3, and later passes subtract 1.
		if (value == StopAt && ani.speed > this.miniSpeed)
		{
			loopCount += 1;
			float math_minus = minuss[minuss.Length - 1];
			for (int j=0;j< loopBounds.Length; j++)
			{
				if (loopCount <= loopBounds[j])
				{
					math_minus = minuss[j];
					break;
				}
			}
			ani.speed -= math_minus;
		}
		else if (ani.speed <= this.miniSpeed)
		{
			if (is_last)
			{
				is_last = false;
				last_speed = ani.speed;
			}
			// Below miniSpeed every tick slows the wheel linearly, so from last_speed 3 it loses
			// 3/360 per tick. The wheel finishes only when that happens on the StopAt tick.
			float math_minus = last_speed / 360f;
			ani.speed -= math_minus;

			if (ani.speed <= math_minus && value == StopAt)
			{
				StartCoroutine(FinishRoulette());
			}
		};
	}

	public RouletteEventArgs GetResultEvent()
	{
		return resultEvent;
	}
	IEnumerator FinishRoulette()
	{
		yield return new WaitForSeconds(0.3f);
		if (CongPref != null)
		{
			CongInitiated = Instantiate(CongPref, new Vector3(0f, 0.3f, 0f), Quaternion.identity);
			// The "n0" format adds group separators and no decimals, so 1000 shows as "1,000"
			// under an English culture.
			CongInitiated.transform.Find("Canvas").Find("Text").GetComponent<Text>().text = _confirmedReward.ToString("n0");
			AudioSource audio = CongInitiated.GetComponent<AudioSource>();
			float time = 3f;
			if (audio != null && GameDirector.Instance.isSoundON)
			{
				audio.Play();
				// The celebration waits three seconds plus the clip's length before it is
				// destroyed and the result is handed to Close.
				time += audio.clip.length;
			}
			yield return new WaitForSeconds(time);
			Destroy(CongInitiated);
		}

		// Runs even without CongPref, so the parent UIGameRoulette always receives the result.
		this.GetComponentInParent<UIGameRoulette>().Close(resultEvent);

	}

	public void OnLoopFinish(int value)
	{

	}

	private void CreateRouletteMain()
	{
		// The probabilities in each Create method sum to 1, which the cumulative pick in
		// _RunRoulette relies on.
		AddCell("10", 0.15f, 10);
		AddCell("1000", 0.001f, 1000);
		AddCell("30", 0.500f, 30);
		AddCell("100", 0.100f, 100);
		AddCell("50", 0.239f, 50);
		AddCell("500", 0.010f, 500);
	}
	private void CreateRouletteShop()
	{
		AddCell("1", 0.100f, 1);
		AddCell("100", 0.001f, 100);
		AddCell("3", 0.500f, 3);
		AddCell("10", 0.100f, 10);
		AddCell("5", 0.289f, 5);
		AddCell("50", 0.010f, 50);
	}

	private void CreateRouletteD7()
	{
		AddCell("100", 0.84f, 100);
		AddCell("1000", 0.0089f, 1000);
		AddCell("500", 0.05f, 500);
		AddCell("5000", 0.001f, 5000);
		AddCell("50", 0.10f, 50);
		AddCell("10000", 0.0001f, 10000);
	}

	private void CreateRouletteGift()
	{
		AddCell("20", 0.54f, 20);
		AddCell("60", 0.030f, 60);
		AddCell("60", 0.200f, 60);
		AddCell("100", 0.020f, 100);
		AddCell("10", 0.200f, 10);
		AddCell("200", 0.010f, 200);
}

	public string GetMaxName()
	{
		// A zero-reward sentinel. The strict comparison keeps the first of equal rewards, and an
		// empty list returns "".
		RouletteCell r = new RouletteCell("", 0, 0);
		foreach (var cell in cells)
		{
			if (cell.reward > r.reward) r = cell;
		}
		return r.name;
	}

	public void CreateRoulette(string kind)
	{
		Debug.Log ("CreateRoulette kind:" + kind);
		// AddCell appends to any existing cells, and SetText shows only the first six.
		rouletteKind = kind;

		switch (kind)
		{
			case ROULETTE_MAIN:
				CreateRouletteMain();
				break;
			case ROULETTE_SHOP:
				CreateRouletteShop();
				break;
			case ROULETTE_D7:
				CreateRouletteD7();
				break;
			case ROULETTE_GIFT:
				CreateRouletteGift();
				break;
			default:
				CreateRouletteMain();
				break;
		}

		SetText();
		Animator ani = this.GetComponent<Animator>();
		if (ani != null)
		{
			AnimationClip acLoop = ani.runtimeAnimatorController.animationClips[0];
			// The guard keeps repeat calls from adding a second set of 360 events to the clip.
			if (acLoop.events.Length < 10)
			{
				for (int i=0;i< 360; i++)
				{
					AnimationEvent newEvent = new AnimationEvent();
					newEvent.functionName = "OnTick";
					// Events fall at i/360 seconds, spread over the first second of the loop clip.
					// Each carries its tick index to OnTick.
					newEvent.time = i / 360f;
					newEvent.intParameter = i;
					acLoop.AddEvent(newEvent);				
				}
			}
		}
	}

	public void RunRoulette()
	{
		this.last_speed = 0f;
		Animator ani = this.GetComponent<Animator>();
		// Zero speed holds the wheel still during the 0.3-second wait in _RunRoulette.
		ani.speed = 0f;

		StartCoroutine(_RunRoulette());
	}

	IEnumerator _RunRoulette()
	{
		yield return new WaitForSeconds(0.3f);

		if (runClip != null)
		{
			GameDirector.Instance.PlaySound(runClip);
		}

		_confirmedReward = 0;

		float acc_prob = 0f;
		float pick_one = UnityEngine.Random.value;
		int pick_cell = -1;

		// The first shop spin with this flag set is forced to cell 5, and the flag is cleared so
		// later spins are random.
		if (GameDirector.Instance.asset.isFirstVideoAds && rouletteKind == Roulette.ROULETTE_SHOP) {
			GameDirector.Instance.asset.isFirstVideoAds = false;
			pick_cell = 5;
			RouletteCell rc = cells [pick_cell];
			_confirmedReward = rc.reward;
		}
		else {
			// Random.value can return exactly 1. Mapping it to 0 keeps it below the cumulative
			// total so that a cell is chosen.
			if (pick_one == 1f) pick_one = 0f;
			for (int i = 0; i < cells.Count; i++) {
				RouletteCell rc = cells [i];
				acc_prob += rc.prob;
				if (pick_one < acc_prob) {
					pick_cell = i;
					_confirmedReward = rc.reward;
					break;
				}
			}
		}


		// Six cells give 60 ticks per sector. For pick_cell 2 the bounds are 123 and 177.
		// Random.Range with ints excludes the maximum, so StopAt falls in 123 to 176, at least 3
		// ticks from either edge.
		int divs = 360 / cells.Count;
		int startBound = pick_cell * divs + 3;
		int endBound = (pick_cell + 1) * divs - 3;

		this.StopAt = UnityEngine.Random.Range(startBound, endBound);

		Animator ani = this.GetComponent<Animator>();
		if (ani != null)
		{
			ani.speed = this.initspeed;
		}

		loopCount = 0;

		// Holds the decided reward for FinishRoulette to pass on to Close.
		resultEvent = new RouletteEventArgs();
		resultEvent.coins = this._confirmedReward;
		is_last = true;
		last_speed = 0f;
	}

}
