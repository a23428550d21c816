namespace Defines
{
	public enum STATE
	{
		Standing,
		Attaking,
		SAttaking,
		Winning,
		Losing,
		Moving,
		Hitting,
		Dying,
		Dead,
	}

	// Moving first: a new monster walks.
	public enum MON_STATE
	{
		Moving,
		Hitting,
		Stunning,
		Casting,
		Dying,
		Dead,
	}

	public enum MOVE_TYPE
	{
		WalkOneWay,
		WalkClever,
		FlyCurve,
		FlyDirect,
		FlyZigZag,
	}

	public enum ACTIVATION_TYPE
	{
		ATYPE_USE,
		ATYPE_USE_TARGET,
		ATYPE_SWITCH,
		ATYPE_TOGGLE,
	}

	// Friends fire by themselves; the player aims by touch.
	public enum AIM_MODE
	{
		AIM_AUTO,
		AIM_MANUAL,
	}

	public enum TARGETTING_TYPE
	{
		FIRST_TARGET,
		WEAKEST_TARGET,
		STRONGEST_TARGET,
		RANDOM_TARGET,
	}

	public enum ITEM_TYPE
	{
		CHAR,
		PIXIE,
	}
}
