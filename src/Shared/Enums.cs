namespace ObmeRa.Shared.Enums;

/// <summary>
/// The modes of the master's page. The first one is where the page opens.
/// </summary>
public enum MainPageModes
{
	PlayersManagementMenu,
	RunningGame,
	NPC,
	CharacterSheet
}

public enum AvailableGames
{
	Undefined,
	DW
}
