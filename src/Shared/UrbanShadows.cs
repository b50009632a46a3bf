using ObmeRa.Shared.PbtA;

namespace ObmeRa.Shared.UrbanShadows;

public enum MovementIDs
{
	aLookingGlance
}

public enum Characteristics
{
	swift
}

/// <summary>
/// A move of the Urban Shadows kind: it always rolls its characteristic and always carries a
/// precondition.
/// </summary>
public class USMovement : IMovement
{
	readonly MovementIDs id;
	readonly Characteristics characteristic;

	public USMovement(MovementIDs id, Characteristics characteristic)
	{
		this.id = id;
		this.characteristic = characteristic;
	}

	public string Tittle => id.ToString();
	public MovementText PreCondition { get; set; } = new();
	public MovementText ConsequencesOn6 { get; set; }
	public MovementText ConsequencesOn79 { get; set; }
	public MovementText ConsequencesOn10 { get; set; }
	public MovementText AvancedConsequences { get; set; }
	public bool IsImproved { get; set; }
	public HowOften HowOften => HowOften.NeverUsed;

	public bool HasRoll() => true;

	public string ToUI() => "+" + characteristic;
}
