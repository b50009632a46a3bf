using ObmeRa.Shared.PbtA;

namespace ObmeRa.Shared.DW;

public enum DWClasses
{
	Barbarian,
	Bard,
	Cleric,
	Druid,
	Ranger,
	Fighter,
	Wizard,
	Paladin,
	Thief,
	Bearer
}

public enum DWStats
{
	STR,
	DEX,
	CON,
	INT,
	WIS,
	CHA
}

/// <summary>
/// Each die's value is its number of sides.
/// </summary>
public enum DiceTypes
{
	d4 = 4,
	d6 = 6,
	d8 = 8,
	d10 = 10,
	d12 = 12
}

public enum RollTypes
{
	Normal
}

/// <summary>
/// Every move and every sub-option a move lets the player tick.
/// </summary>
public enum DWMovementIDs
{
	// Basic moves
	Strike, Shoot, Endure, Dodge, Recall, Scout, Persuade, Assist,
	// Special moves
	LastBreath, MakeCamp, LevelUp,
	// Barbarian
	Rage, Appetite, AppetiteGlory, AppetiteRiches, AppetiteBlood, Roar, Unbreakable, TwoHands,
	// Bard
	Song, Repertoire, RepertoireLove, RepertoireWar, RepertoireSorrow, Echo, Rumor, Encore,
	// Cleric
	Prayer, Domain, DomainLight, DomainHarvest, DomainDeath, Blessing, Sanctuary, Miracle,
	// Druid
	Shapeshift, BornOf, BornForest, BornSea, BornMountain, Beastspeech, Thornwall, RootsDeep,
	// Ranger
	Track, Companion, CompanionWolf, CompanionHawk, CompanionBear, SwiftShot, CampCraft, TwinArrows,
	// Fighter
	SignatureWeapon, WeaponHeavy, WeaponSharp, WeaponLong, Shatter, Veteran, IronHide, Cleave,
	// Wizard
	Spellbook, SpellLight, SpellShield, SpellBolt, Cast, Ritual, Counterspell, Familiar,
	// Paladin
	Oath, OathJustice, OathMercy, OathValor, LayOnHands, Aura, Smite, Vigil,
	// Thief
	Sneak, Tools, ToolsPicks, ToolsPoison, ToolsDisguise, Shadowstep, Pickpocket, Ambush,
	// Bearer
	Burden, Pack, PackRope, PackLantern, PackCookpot, Mule, Scrounge, Loyal
}

public static class DWExtensions
{
	public static string ToUI(this DWClasses profession) => profession switch
	{
		DWClasses.Barbarian => "Bárbaro",
		DWClasses.Bard => "Bardo",
		DWClasses.Cleric => "Clérigo",
		DWClasses.Druid => "Druida",
		DWClasses.Ranger => "Explorador",
		DWClasses.Fighter => "Guerrero",
		DWClasses.Wizard => "Mago",
		DWClasses.Paladin => "Paladin",
		DWClasses.Thief => "Ladron",
		_ => "Portador"
	};

	public static string ToUI(this DWStats stat) => stat switch
	{
		DWStats.STR => "FUE",
		DWStats.DEX => "DES",
		DWStats.CON => "CON",
		DWStats.INT => "INT",
		DWStats.WIS => "SAB",
		_ => "CAR"
	};

	/// <summary>
	/// The die's image file under imgs/DW/.
	/// </summary>
	public static string ToImagePath(this DiceTypes dice) => dice + ".svg";
}

/// <summary>
/// An option of a move that the player ticks; ticked options are kept among the class moves.
/// </summary>
public class SubMovement
{
	public DWMovementIDs ID { get; set; }
	public string Tittle { get; set; } = "";
	public string Description { get; set; } = "";
}

public class DWMovement : IMovement
{
	public DWMovementIDs ID { get; set; }

	/// <summary>
	/// The stat the move rolls; null for a move without a roll.
	/// </summary>
	public DWStats? Stat { get; set; }
	public string Tittle { get; set; } = "";
	public MovementText PreCondition { get; set; } = new();
	public MovementText ConsequencesOn6 { get; set; } = new();
	public MovementText ConsequencesOn79 { get; set; } = new();
	public MovementText ConsequencesOn10 { get; set; } = new();
	public MovementText AvancedConsequences { get; set; } = new();
	public bool IsImproved { get; set; }
	public int NumUsedTimes { get; set; }
	public List<SubMovement> SelectableOptions { get; set; } = new();
	public bool HasSubMovements => SelectableOptions.Count > 0;

	public HowOften HowOften => NumUsedTimes switch
	{
		0 => HowOften.NeverUsed,
		<= 2 => HowOften.FewUses,
		<= 5 => HowOften.LotsOfUses,
		_ => HowOften.ToMuch
	};

	public bool HasRoll() => Stat != null;

	public string ToUI() => HasRoll() ? "+" + Stat.Value.ToUI() : "";
}

public class Background
{
	public string Title { get; set; } = "";

	/// <summary>
	/// The background's moves, in DecodedString's markup.
	/// </summary>
	public string Movements { get; set; } = "";
	public List<string> InitialQuestions { get; set; } = new();
}

public class EquipementItem
{
	public string Name { get; set; } = "";
	public string Explanation { get; set; } = "";
	public bool IsLoaded { get; set; }
	public int Weight { get; set; } = 1;

	/// <summary>
	/// The uses spent so far; -1 for an item without use boxes.
	/// </summary>
	public int Uses { get; set; } = -1;
	public int MaxUses { get; set; }
	public bool IsAmunitionWeapon { get; set; }
}

public class Equipment
{
	public List<EquipementItem> GoodWeapons { get; set; } = new();
	public List<EquipementItem> ArmorItems { get; set; } = new();
	public List<EquipementItem> OtherItems { get; set; } = new();
	public List<EquipementItem> Misc { get; set; } = new();
	public List<EquipementItem> EditableItems { get; set; } = new();
	public EquipementItem Things { get; set; }
	public EquipementItem MoreThings { get; set; }
	public string SmallThings { get; set; } = "";

	public IEnumerable<EquipementItem> AllItems() =>
		GoodWeapons.Concat(ArmorItems).Concat(OtherItems).Concat(Misc).Concat(EditableItems)
			.Append(Things).Append(MoreThings).Where(item => item != null);
}
