// Sent as an int between the players of a network game.
public enum PlayMode
{
	NotSet,
	SinglePlayer,
	MultiplayerVSLocal,
	MultiplayerCOOPLocal,
	MultiplayerVSOnline,
	MultiplayerCOOPOnline,
	MultiplayerVSSteam,
	MultiplayerCOOPSteam
}

// The index into PlayerController.ActivePerk and the "PERK_" + n prefs.
public enum PerkType
{
	None,
	Hopper,
	DoubleJump,
	SlowMotion,
	Honey,
	Speed
}

// The names go into the loading screen statistics pref keys.
public enum MonsterType
{
	Goblin,
	Bat,
	FlyingSkeleton,
	Eyeball,
	FleshSoldierKamikaze,
	Mummy,
	IceSpikes,
	IceBlockMonster,
	IceSpider,
	YetiCannon,
	YetiSnowMan,
	YetiSnowMakerSmall,
	YetiSnowMakerBig
}

public enum DevicePerformance
{
	Low,
	Mid,
	High
}

public enum OuyaRequestType
{
	MORE_LEVELS,
	MORE_CHARACTERS,
	BUY_POINTS
}
