/// <summary>
/// A soldier's upgradable stats. The names are those of the soldier's SoldierStat children, and
/// the order indexes SoldierData's stats and the squad's max stats (0 accuracy .. 4 gun skill).
/// </summary>
public enum eSoldierStat
{
	ACCURACY = 0,
	ARMOR,
	SPEED,
	RECOVERY,
	GUN_SKILL,
	MAX,
	INVALID,
}
