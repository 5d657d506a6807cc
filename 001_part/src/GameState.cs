/*
 * Holds game-wide progress in static fields, which outlive scene loads and are reset by
 * MainMenu.NewGame. ChangeDay advances time and applies the daily effects in a fixed order:
 * advertising income from the current fame, then fame decay, then fatigue recovery for every team
 * member.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GameState : MonoBehaviour
{
	[NonSerialized]
	public static GameObject myRobot;

	[NonSerialized]
	public static GameObject opponentRobot;

	[NonSerialized]
	public static UnityScript.Lang.Array myTeam = new UnityScript.Lang.Array();

	[NonSerialized]
	public static float day;

	[NonSerialized]
	public static float cash;

	[NonSerialized]
	public static float fame;

	[NonSerialized]
	public static bool gameOver;

	public const float DEFAULTELO = 1050f;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public static void ReduceFatigue(object deltaDay)
	{
		foreach (object fighterObj in myTeam)
		{
			// Team entries are used dynamically; each only needs to answer GetComponent with a
			// Fighter.
			Fighter fighter = (Fighter)UnityScript.Lang.UnityRuntimeServices.Invoke(fighterObj, "GetComponent", new object[] { typeof(Fighter) }, typeof(MonoBehaviour));
			UnityScript.Lang.UnityRuntimeServices.Invoke(fighter, "ReduceFatigue", new object[] { Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", 0.05f, deltaDay) }, typeof(MonoBehaviour));
		}
	}

	public static float getAdvertisingMoney()
	{
		if (fame <= 0)
		{
			return 0;
		}
		return 35f * fame;
	}

	public static void ChangeDay(object deltaDay)
	{
		// A zero or negative delta changes nothing.
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_GreaterThan", deltaDay, 0)))
		{
			day = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", day, deltaDay));
			// Income uses fame before ChangeFame lowers it. Example: fame 10 and deltaDay 2 add
			// 700 cash, leave fame at 8 and reduce each fighter's fatigue by 0.1.
			cash = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", cash, Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", getAdvertisingMoney(), deltaDay)));
			ChangeFame(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Multiply", -1f, deltaDay));
			ReduceFatigue(deltaDay);
		}
	}

	public static void ChangeFame(object deltaFame)
	{
		fame = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(Boo.Lang.Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", fame, deltaFame));
		if (!(fame >= 0))
		{
			fame = 0;
		}
	}

	public virtual void Main()
	{
	}
}
