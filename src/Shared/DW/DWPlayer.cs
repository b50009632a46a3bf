using ObmeRa.Shared.PbtA;

namespace ObmeRa.Shared.DW;

/// <summary>
/// One player's character sheet, stored under its owner, PlayerName.
/// </summary>
public partial class DWPlayer
{
	public string PlayerName { get; set; } = "";
	public string CharacterName { get; set; } = "Sin nombre";
	public DWClasses Profession { get; set; }
	public string Motivation { get; set; } = "";
	public Background Background { get; set; }
	public List<DWMovementIDs> ClassMovments { get; set; } = new();
	public List<DWMovementIDs> ClassAdvancedMovments { get; set; } = new();

	// Stat modifiers.
	public int STR { get; set; }
	public int DEX { get; set; }
	public int CON { get; set; }
	public int INT { get; set; }
	public int WIS { get; set; }
	public int CHA { get; set; }

	public int Armor { get; set; }
	public int CurrentHP { get; set; }
	public int MaxHP { get; set; }
	public DiceTypes Damage { get; set; } = DiceTypes.d6;
	public bool IsWeak { get; set; }
	public bool IsStun { get; set; }
	public bool IsMiserable { get; set; }
	public Points PX { get; set; } = new() { Tittle = "PX", Max = 10 };
	public List<Points> Tracks { get; set; } = new() { new Points { Tittle = "Track" } };
	public string PhysicialDescription { get; set; } = "";
	public int MaxLoad { get; set; }
	public Equipment Equip { get; set; } = new();

	/// <summary>
	/// The total weight of the carried items.
	/// </summary>
	public int Load => Equip == null ? 0 : Equip.AllItems().Where(item => item.IsLoaded).Sum(item => item.Weight);

	public int GetStat(DWStats stat) => stat switch
	{
		DWStats.STR => STR,
		DWStats.DEX => DEX,
		DWStats.CON => CON,
		DWStats.INT => INT,
		DWStats.WIS => WIS,
		_ => CHA
	};

	public void SetStat(DWStats stat, int value)
	{
		switch (stat)
		{
			case DWStats.STR: STR = value; break;
			case DWStats.DEX: DEX = value; break;
			case DWStats.CON: CON = value; break;
			case DWStats.INT: INT = value; break;
			case DWStats.WIS: WIS = value; break;
			default: CHA = value; break;
		}
	}

	/// <summary>
	/// The modifier a roll of this move adds: the player's value of the move's stat, 0 for a move
	/// without one.
	/// </summary>
	public int getBonus(IMovement movement) =>
		movement is DWMovement { Stat: DWStats stat } ? GetStat(stat) : 0;
}
