/*
 * Connects named InputField objects in the scene to game settings, so that each edit is written
 * into a settings object the moment the field finishes editing. Start runs the registration once,
 * and each field gets its own handler. Every handler parses the text as an int or a float and
 * hands the number to one of three objects held by the GameDirector.Instance singleton:
 * playgroundSetting, stage or touchController. Parse failures and exceptions thrown by the setters
 * are caught and logged, so bad input leaves the earlier setting in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameSettingPanel : MonoBehaviour
{
	/// <summary>
	/// Registration happens in Start, after the scene's objects have been created, because
	/// GameObject.Find only returns objects that exist and are active at that moment.
	/// </summary>
	private void Start()
	{
		SettingPanelRegistHandler();
	}

	/// <summary>
	/// Each looked-up name must match an active GameObject that carries an InputField. If one is
	/// missing, Find returns null and GetComponent throws a NullReferenceException. That ends this
	/// method, so the fields after it stay unwired.
	/// </summary>
	private void SettingPanelRegistHandler()
	{
		/* playground setting */
		InputField input = GameObject.Find("InputField_cell").GetComponent<InputField>();
		// A fresh SubmitEvent is built for every field. Reusing one instance would give every
		// field that shares it every listener added so far. Assigning onEndEdit replaces the whole
		// event, which drops any listeners attached to that field elsewhere, such as in the
		// Inspector.
		InputField.SubmitEvent submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitCell);
		// onEndEdit fires when editing ends, either on submit or on losing focus. Clicking away
		// from an unchanged field therefore applies its current text again.
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_columns").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitColumns);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_rows").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitRows);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_LTX").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitLTX);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_LTY").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitLTY);
		input.onEndEdit = submitEvent;

		/* stage setting */
		input = GameObject.Find("InputField_balls").GetComponent<InputField>();
		// The fields in this group write to GameDirector.Instance.stage, and the wiring is the
		// same for each one.
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitBalls);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_minV").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitMinV);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_maxV").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitMaxV);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_radiusBall").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitBallRadius);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_radiusBrick").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitBrickRadius);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_interval").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitInterval);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_stage").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitStage);
		input.onEndEdit = submitEvent;

		/* guide setting */
		input = GameObject.Find("InputField_guide").GetComponent<InputField>();
		// The guide fields write to GameDirector.Instance.touchController instead of stage.
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitGuideLength);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_angle").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitGuideMinAngle);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_bound").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitGuideBound);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_sensitive").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitGuideSensitive);
		input.onEndEdit = submitEvent;

		/* objects probability setting */
		input = GameObject.Find("InputField_genBrick").GetComponent<InputField>();
		// The probability fields all parse as float. Nothing here checks that the values fall in
		// any range or add up to any total.
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbGenBrick);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_2x").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProb2xBrick);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_15x").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProb15xBrick);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_genItemBall").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemBall);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_genItemETC").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemETC);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_itemBounce").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemBounce);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_itemCross").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemCross);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_itemDouble").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemDouble);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_itemHole").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemHole);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_itemRandom").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbItemRandom);
		input.onEndEdit = submitEvent;
		input = GameObject.Find("InputField_unknownBrick").GetComponent<InputField>();
		submitEvent = new InputField.SubmitEvent();
		submitEvent.AddListener(SubmitProbUnknownBrick);
		input.onEndEdit = submitEvent;
	}

// playground setting handler //
	private void SubmitCell(String text)
	{
		try
		{
			// float.Parse reads the decimal separator from the current culture. Empty text throws
			// a FormatException, which goes to the catch below, so the cell length is not changed.
			float value = float.Parse(text);
			GameDirector.Instance.playgroundSetting.setLengthOfCell(value);
		}
		catch(Exception e)
		{
			// The exception is only logged. The InputField keeps showing the rejected text, even
			// though the setting still holds its earlier value.
			Debug.Log(e);
		}
	}

	private void SubmitColumns(String text)
	{
		try
		{
			// int.Parse rejects fractions and values outside the int range. For example, "12"
			// becomes 12 and reaches setColumns(12), but "12.5" throws a FormatException and
			// "99999999999" throws an OverflowException. Both are logged and leave the column
			// count as it was.
			int value = int.Parse(text);
			GameDirector.Instance.playgroundSetting.setColumns(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitRows(String text)
	{
		try
		{
			// Parsing works the same way as for columns: only whole numbers reach setRows.
			int value = int.Parse(text);
			GameDirector.Instance.playgroundSetting.setRows(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitLTX(String text)
	{
		try
		{
			// The left-top X and Y positions are parsed and submitted separately, so a change to
			// one leaves the other untouched.
			float value = float.Parse(text);
			GameDirector.Instance.playgroundSetting.setPositionLeftTopX(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitLTY(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.playgroundSetting.setPositionLeftTopY(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	// stage setting handler //
	private void SubmitBalls(String text)
	{
		try
		{
			// The ball count must be a whole number. Text such as "3.0" fails int.Parse and is
			// only logged.
			int value = int.Parse(text);
			GameDirector.Instance.stage.setBalls(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitMinV(String text)
	{
		try
		{
			float value = float.Parse(text);
			// Minimum and maximum speed come from separate fields, and nothing in this class
			// compares them. Entering a maxV below minV reaches the stage exactly as typed.
			GameDirector.Instance.stage.setMinV(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitMaxV(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.setMaxV(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitBallRadius(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.setBallRadius(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitBrickRadius(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.setBrickRadius(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitInterval(String text)
	{
		try
		{
			float value = float.Parse(text);
			// The shoot interval is parsed as float, so fractional values such as "0.05" are
			// accepted when the culture uses '.' as its decimal separator.
			GameDirector.Instance.stage.setShootInterval(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitStage(String text)
	{
		try
		{
			int value = int.Parse(text);
			// The stage number takes the int path, so any text that is not a whole number leaves
			// the stage unchanged.
			GameDirector.Instance.stage.setStage(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	// guide setting handler //
	private void SubmitGuideLength(String text)
	{
		try
		{
			float value = float.Parse(text);
			// Guide values go to touchController rather than stage.
			GameDirector.Instance.touchController.setGuideLength(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitGuideMinAngle(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.touchController.setGuideMinAngle(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitGuideBound(String text)
	{
		try
		{
			// The guide bound is the only guide value parsed as int. The other three guide values
			// are floats.
			int value = int.Parse(text);
			GameDirector.Instance.touchController.setGuideBound(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitGuideSensitive(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.touchController.setGuideSensitive(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	// objects probabiliry handler //
	private void SubmitProbGenBrick(String text)
	{
		try
		{
			float value = float.Parse(text);
			// Brick probabilities here go through setter methods on stage, while the item and
			// unknown-brick probabilities further down are assigned directly to fields.
			GameDirector.Instance.stage.setProbGenBrick(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProb2xBrick(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.setProb2xBrick(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProb15xBrick(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.setProb15xBrick(value);
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemBall(String text)
	{
		try
		{
			float value = float.Parse(text);
			// The value is stored straight into the GEN_ITEMBALL_PROB field. No setter method
			// runs, so the float goes in exactly as parsed.
			GameDirector.Instance.stage.GEN_ITEMBALL_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemETC(String text)
	{
		try
		{
			float value = float.Parse(text);
			// This is a direct field write like the item-ball one: the parsed float becomes
			// GEN_ITEMETC_PROB with no further step in between.
			GameDirector.Instance.stage.GEN_ITEMETC_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemBounce(String text)
	{
		try
		{
			float value = float.Parse(text);
			// This write and the four that follow set separate fields (bounce, cross, double,
			// hole, random). Each field is updated only from its own input.
			GameDirector.Instance.stage.ITEMETC_BOUNCE_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemCross(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.ITEMETC_CROSS_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemDouble(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.ITEMETC_DOUBLE_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemHole(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.ITEMETC_HOLE_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbItemRandom(String text)
	{
		try
		{
			float value = float.Parse(text);
			GameDirector.Instance.stage.ITEMETC_RANDOM_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void SubmitProbUnknownBrick(String text)
	{
		try
		{
			float value = float.Parse(text);
			// The unknown-brick probability is also a direct field assignment. Any text that fails
			// float.Parse leaves BRICK_UNKNOWN_PROB at its previous value.
			GameDirector.Instance.stage.BRICK_UNKNOWN_PROB = value;
		}
		catch(Exception e)
		{
			Debug.Log(e);
		}
	}
}
