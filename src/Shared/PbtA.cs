namespace ObmeRa.Shared.PbtA;

/// <summary>
/// One block of a move's text: the main text and an optional list of choices.
/// </summary>
public class MovementText
{
	public string MainText { get; set; } = "";
	public List<string> Options { get; set; } = new();
}

public enum HowOften
{
	NeverUsed,
	FewUses,
	LotsOfUses,
	ToMuch
}

public interface IMovement
{
	string Tittle { get; }
	MovementText PreCondition { get; }
	MovementText ConsequencesOn6 { get; }
	MovementText ConsequencesOn79 { get; }
	MovementText ConsequencesOn10 { get; }
	MovementText AvancedConsequences { get; }
	bool IsImproved { get; }
	HowOften HowOften { get; }

	bool HasRoll();

	/// <summary>
	/// The roll's text shown after the title, such as "+FUE".
	/// </summary>
	string ToUI();
}

/// <summary>
/// A row of boxes: Value of them marked, out of Max.
/// </summary>
public class Points
{
	public string Tittle { get; set; } = "";
	public int Value { get; set; }
	public int Max { get; set; } = 5;
}
