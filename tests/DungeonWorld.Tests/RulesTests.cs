/*
 * Checks the player rules directly on DWPlayer and DWMovement objects: carried load, the stat
 * bonus a move draws on, storing and loading a sheet through DWMainController, and how a move's
 * usage level follows its count. Only the storage test uses the temporary folder, which Dispose
 * deletes afterwards.
 */
using ObmeRa.Shared.DW;
using ObmeRa.Shared.PbtA;
using ObmeRa.Shared.UrbanShadows;
using VikingShared.DW;
using Xunit;

namespace DungeonWorld.Tests;

/// <summary>
/// The rules the sheet and the rolls rest on.
/// </summary>
public class RulesTests : IDisposable
{
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	public void Dispose() => Directory.Delete(folder, true);

	[Fact]
	public void TheLoadIsTheWeightOfTheCarriedItems()
	{
		var player = new DWPlayer
		{
			Equip = new Equipment
			{
				ArmorItems = { new EquipementItem { Weight = 2, IsLoaded = true } },
				OtherItems = { new EquipementItem { IsLoaded = true }, new EquipementItem { Weight = 2 } },
				EditableItems = { new EquipementItem { IsLoaded = true } },
				Things = new EquipementItem { IsLoaded = true }
			}
		};
		// For 5 to hold, the armor counts 2, the three loaded items with no weight set count 1
		// each, and the unloaded weight-2 item counts nothing. A null Equip gives 0 instead of
		// failing.
		Assert.Equal(5, player.Load);
		Assert.Equal(0, new DWPlayer { Equip = null }.Load);
	}

	[Fact]
	public void TheBonusIsThePlayersValueOfTheMovesStat()
	{
		var player = new DWPlayer { STR = 1, DEX = 2, CON = 3, INT = 4, WIS = 5, CHA = -1 };
		var moves = DWMovementsService.DWMovsReference;
		// Dodge draws on DEX just like Shoot, and CHA's -1 shows that negative stats pass through
		// unchanged.
		Assert.Equal(new[] { 1, 2, 3, 2, 4, 5, -1 },
			new[] { DWMovementIDs.Strike, DWMovementIDs.Shoot, DWMovementIDs.Endure, DWMovementIDs.Dodge, DWMovementIDs.Recall, DWMovementIDs.Scout, DWMovementIDs.Persuade }
				.Select(id => player.getBonus(moves.GetMovement(id))));
		// A move with no stat gives 0, and so does a move from another game's type.
		Assert.Equal(0, player.getBonus(moves.GetMovement(DWMovementIDs.Assist)));
		Assert.Equal(0, player.getBonus(new USMovement(MovementIDs.aLookingGlance, Characteristics.swift)));
	}

	[Fact]
	public async Task ASheetIsStoredAndLoadedIntoTheSamePlayerAndAnUnknownOwnerGetsABlankOne()
	{
		using var tab = new Tab(folder);
		await tab.Game.CreateASheetFor_as_("ana", DWClasses.Cleric);
		// Captured before loading, because LoadSheetOf fills this same instance, as the Same check
		// below confirms.
		var player = tab.Player;
		tab.Game.LoadSheetOf("ana");
		player.CharacterName = "Elda";
		player.Equip.EditableItems[1].Name = "Velas";
		player.Tracks.Add(new Points { Tittle = "Deuda", Value = 2 });
		await tab.Game.StoreChangesOn(player, "cambios");

		using var other = new Tab(folder);
		other.Game.LoadSheetOf("ana");
		Assert.Equal(("ana", "Elda", DWClasses.Cleric, "Velas"), (other.Player.PlayerName, other.Player.CharacterName, other.Player.Profession, other.Player.Equip.EditableItems[1].Name));
		// Index 1, because the sheet already holds one track before this one is added, as the
		// blank sheet below also shows.
		Assert.Equal(2, other.Player.Tracks[1].Value);

		tab.Game.LoadSheetOf("nadie");
		Assert.Same(player, tab.Player);
		// An unknown owner resets the same player to a blank sheet, and no file is written for it.
		Assert.Equal(("nadie", "Sin nombre", 1, 0), (player.PlayerName, player.CharacterName, player.Tracks.Count, player.MaxHP));
		Assert.False(File.Exists(Path.Combine(folder, "nadie.json")));
	}

	[Fact]
	public void HowOftenFollowsTheTimesAMoveWasUsed()
	{
		// Samples each boundary: 0 is never used, 1 to 2 is few, 3 to 5 is lots, and 6 is too
		// much.
		Assert.Equal(
			new[] { HowOften.NeverUsed, HowOften.FewUses, HowOften.FewUses, HowOften.LotsOfUses, HowOften.LotsOfUses, HowOften.ToMuch },
			new[] { 0, 1, 2, 3, 5, 6 }.Select(times => new DWMovement { NumUsedTimes = times }.HowOften));
	}
}
