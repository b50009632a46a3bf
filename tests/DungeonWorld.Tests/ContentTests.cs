/*
 * Checks the built-in content: each class's starting sheet, backgrounds and motivations, and that
 * every listed move id resolves to a move while no sub-option id does.
 */
using ObmeRa.Shared.DW;
using VikingShared.DW;
using Xunit;

namespace DungeonWorld.Tests;

public class ContentTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own temporary sheet folder, which
	/// Dispose deletes with its contents.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	static DWMovementsService Moves => DWMovementsService.DWMovsReference;

	public void Dispose() => Directory.Delete(folder, true);

	[Fact]
	public async Task EveryClassStartsWithItsDieHitPointsLoadMovesKitBackgroundsAndMotivations()
	{
		using var master = new Tab(folder);
		foreach (var profession in Enum.GetValues<DWClasses>())
		{
			// The owner name is the class name, so each assertion message below names the failing
			// class.
			await master.Game.CreateASheetFor_as_(profession.ToString(), profession);
		}

		foreach (var sheet in master.Game.Players)
		{
			var equip = sheet.Equip;
			Assert.True(sheet.MaxHP > 0 && sheet.CurrentHP == sheet.MaxHP && sheet.MaxLoad > 0, sheet.PlayerName);
			var moves = sheet.ClassMovments.Select(Moves.GetMovement).ToList();
			Assert.True(moves.Count >= 2 && moves.All(m => m != null && m.PreCondition.MainText != ""), sheet.PlayerName);
			Assert.Contains(moves, m => m.HasSubMovements);
			Assert.True(Moves.GetAdvancedMovementsFor(sheet.Profession).Count >= 3, sheet.PlayerName);
			Assert.Equal(3, DWPlayer.ProvideAvailableMotivations(sheet.Profession).Count);
			var backgrounds = DWPlayer.ProvideAvailableBackgrounds(sheet.Profession);
			Assert.Equal(2, backgrounds.Count);
			Assert.All(backgrounds, b => Assert.True(b.Title != "" && b.Movements.Contains("**") && b.InitialQuestions.Count > 0));
			Assert.True(equip.GoodWeapons.Count > 0 && equip.ArmorItems.Count > 0 && equip.OtherItems.Count > 0, sheet.PlayerName);
			Assert.True(equip.Things.MaxUses > 0 && equip.MoreThings.MaxUses > 0, sheet.PlayerName);
			// Two or three blank editable rows are expected for each class.
			Assert.InRange(equip.EditableItems.Count(item => item.Name == ""), 2, 3);
		}
		var all = master.Game.Players.SelectMany(p => p.Equip.AllItems());
		Assert.Contains(all, item => item.Weight == 2);
		var ranger = master.Game.Players.Single(p => p.Profession == DWClasses.Ranger);
		Assert.Contains(ranger.Equip.GoodWeapons, item => item.IsAmunitionWeapon && item.MaxUses == 2);
	}

	[Fact]
	public void EveryListedMoveIdResolvesToAMoveAndOnlyMovesDo()
	{
		Assert.Equal(8, Moves.BasicMovements.Count);
		Assert.True(Moves.AdvancedMovements.Count >= 3);
		var listed = Moves.BasicMovements.Concat(Moves.AdvancedMovements)
			.Concat(Enum.GetValues<DWClasses>().SelectMany(Moves.GetAdvancedMovementsFor));
		// The null-conditional makes a missing move fail as null against the id instead of
		// throwing.
		Assert.All(listed, id => Assert.Equal(id, Moves.GetMovement(id)?.ID));

		var options = Enum.GetValues<DWMovementIDs>().Select(Moves.GetMovement)
			.Where(m => m != null).SelectMany(m => m.SelectableOptions).ToList();
		Assert.NotEmpty(options);
		// Sub-options are stored among the class moves, but none may resolve to a move of its own.
		Assert.All(options, option => Assert.Null(Moves.GetMovement(option.ID)));
	}
}
