/*
 * Exercises the player's sheet page. Each test edits one part through the rendered page, then
 * reads the JSON file directly with Stored, and in some cases the state a fresh page loads with
 * Reopened. Clicks and edits find elements by CSS selector and position, so the tests rely on the
 * page's element order.
 */
using System.Text.Json;
using Bunit;
using DungeonWorld.Pages.DW;
using Microsoft.AspNetCore.Components;
using ObmeRa.Shared.DW;
using Xunit;

namespace DungeonWorld.Tests;

/// <summary>
/// The sheet of a Ranger created as the master creates it, opened at /DW/ana.
/// </summary>
public class PlayerSheetTests : IDisposable
{
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	readonly Tab tab;

	public PlayerSheetTests()
	{
		using (var master = new Tab(folder))
		{
			// Wait blocks because a constructor cannot await; the sheet must be in the folder
			// before the page opens.
			master.Game.CreateASheetFor_as_("ana", DWClasses.Ranger).Wait();
		}
		tab = new Tab(folder).Open<DWPlayerSheet>("/DW/ana");
	}

	public void Dispose()
	{
		tab.Dispose();
		Directory.Delete(folder, true);
	}

	IRenderedComponent<Routes> Page => tab.Page;

	DWPlayer Stored() => JsonSerializer.Deserialize<DWPlayer>(File.ReadAllText(Path.Combine(folder, "ana.json")));

	DWPlayer Reopened()
	{
		using var again = new Tab(folder).Open<DWPlayerSheet>("/DW/ana");
		// The tab is disposed on return, but the Player object it loaded is still handed to the
		// caller.
		return again.Player;
	}

	Task Click(string selector, int index = 0) => Page.FindAll(selector)[index].ClickAsync(new());

	/// <summary>
	/// Types a value into a field and leaves it.
	/// </summary>
	async Task Edit(string selector, object value, int index = 0)
	{
		await Page.FindAll(selector)[index].ChangeAsync(new ChangeEventArgs { Value = value });
		await Page.FindAll(selector)[index].FocusOutAsync(new());
	}

	string[] Texts(string selector) => Page.FindAll(selector).Select(e => e.TextContent.Trim()).ToArray();

	/// <summary>
	/// Gives each load box's image source, plus " red" when the box carries a style attribute,
	/// which the over-load test expects once load exceeds MaxLoad.
	/// </summary>
	string[] LoadBoxes() => Page.FindAll(".PaperSheetTittle + div img")
		.Select(box => box.GetAttribute("src") + (box.HasAttribute("style") ? " red" : "")).ToArray();

	[Fact]
	public void ShowsTheOwnersStoredSheet()
	{
		Assert.Equal("Sin nombre", Page.Find(".HeaderName").TextContent);
		Assert.Equal(" - Explorador |", Page.Find(".HeaderProfession").TextContent);
		Assert.Equal(new[] { "FUE", "DES", "CON", "INT", "SAB", "CAR" }, Texts(".StatViewer div"));
		Assert.Contains("/8", Page.Find(".HealthOuter").TextContent);
		Assert.Equal("imgs/DW/d8.svg", Page.Find(".DamageOuter img").GetAttribute("src"));
		Assert.Contains("Track", Page.Find(".TrackButton").ParentElement.TextContent);
		Assert.Contains("Arco largo", Page.Find(".ItemPack").TextContent);
		// A new Ranger shows 11 load boxes, five of them full from the items carried at the start.
		Assert.Equal(11, LoadBoxes().Length);
		// A rolled move's header shows its stat and a count in parentheses; a move without a roll
		// shows only its title.
		Assert.Equal(new[] { "Rastrear - +SAB (0)", "Compañero animal" },
			Page.FindAll(".MovementsGroup")[0].QuerySelectorAll(".MovementHeader").Select(h => h.TextContent.Trim()));
	}

	[Fact]
	public async Task TheNameIsEditedAndStored()
	{
		await Click(".HeaderName");
		Assert.DoesNotContain("Hidden", Page.Find(".HeaderNameInput").ClassName);
		await Edit(".HeaderNameInput", "Arwen");
		Assert.Equal("Arwen", Stored().CharacterName);
		Assert.Equal("Arwen", Reopened().CharacterName);
	}

	[Fact]
	public async Task AMotivationIsPickedFromTheClassesAndStored()
	{
		// The first button on the page opens the motivation selector. Clicking the motivation
		// later reopens it, and clicking the outer area closes it.
		await Click("button");
		Assert.Equal(DWPlayer.ProvideAvailableMotivations(DWClasses.Ranger), Texts(".StringSelectorItem"));
		await Click(".StringSelectorItem", 1);
		Assert.Equal(DWPlayer.ProvideAvailableMotivations(DWClasses.Ranger)[1], Page.Find(".HeaderMotivation").TextContent);
		Assert.Equal(DWPlayer.ProvideAvailableMotivations(DWClasses.Ranger)[1], Stored().Motivation);
		await Click(".HeaderMotivation");
		Assert.Equal(3, Texts(".StringSelectorItem").Length);
		await Click(".SelectorOuter");
		Assert.Empty(Page.FindAll(".SelectorOuter"));
	}

	[Fact]
	public async Task EachStatIsEditedAndStoredAndTheHintGoes()
	{
		int[] values = { 2, 1, 1, 0, 0, -1 };
		for (int i = 0; i < values.Length; i++)
		{
			await Page.FindAll(".StatViewer input")[i].ChangeAsync(new ChangeEventArgs { Value = values[i].ToString() });
		}
		var stored = Stored();
		Assert.Equal(values, new[] { stored.STR, stored.DEX, stored.CON, stored.INT, stored.WIS, stored.CHA });
		Assert.DoesNotContain("Reparte", Page.Markup);
	}

	[Fact]
	public async Task ArmourAndHitPointsAreStored()
	{
		await Edit(".ArmorOuter input", "2");
		await Edit(".HealthOuter input", "5");
		Assert.Equal((2, 5), (Stored().Armor, Stored().CurrentHP));
	}

	[Fact]
	public async Task TheConditionsToggleAndAreStored()
	{
		for (int i = 0; i < 3; i++)
		{
			// The first three transparent checkboxes are, in order, weak, stunned and miserable; a
			// second click clears one.
			await Click("img.CheckBoxTransparent", i);
		}
		Assert.Equal((true, true, true), (Stored().IsWeak, Stored().IsStun, Stored().IsMiserable));
		await Click("img.CheckBoxTransparent", 0);
		Assert.False(Stored().IsWeak);
	}

	[Fact]
	public async Task ExperienceAndTrackBoxesMarkAndUnmarkAndTracksAreAddedAndRemoved()
	{
		// Box 0 then box 1 give a PX of 2, and clicking box 1 again brings it back to 1. PX has
		// ten boxes, so box 10 is the first box of the track.
		await Click("img.CheckBoxWhite", 0);
		await Click("img.CheckBoxWhite", 1);
		Assert.Equal(2, Stored().PX.Value);
		await Click("img.CheckBoxWhite", 1);
		Assert.Equal(1, Stored().PX.Value);
		await Click("img.CheckBoxWhite", 10);
		Assert.Equal(1, Stored().Tracks[0].Value);

		// The track button adds a track; afterwards the first button reads "x" and removes that
		// first track.
		await Click(".TrackButton");
		Assert.Equal(2, Stored().Tracks.Count);
		Assert.Equal(new[] { "x", "+" }, Texts(".TrackButton"));
		await Click(".TrackButton", 0);
		Assert.Equal(new[] { "Track" }, Stored().Tracks.Select(t => t.Tittle));
		// The remaining track is the newly added one, hence its value 0 rather than the marked 1.
		Assert.Equal(0, Stored().Tracks[0].Value);
	}

	[Fact]
	public async Task TheDescriptionAndTheSmallThingsAreStoredWhenLeft()
	{
		await Edit("textarea", "Alta y callada", 0);
		await Edit("textarea", "Una moneda", 1);
		Assert.Equal(("Alta y callada", "Una moneda"), (Stored().PhysicialDescription, Stored().Equip.SmallThings));
	}

	[Fact]
	public async Task ItemsAreCarriedUsedAndNamedAndTheLoadBoxesFollow()
	{
		// Matches each item's carry checkbox while skipping the larger diamond images; the first
		// match belongs to the first good weapon.
		const string carried = "img[src*=Diamond].CheckBoxTransparent:not(.Extrabig)";
		Assert.Equal(5, LoadBoxes().Count(box => box == "imgs/US/DiamondFull.png"));
		await Click(carried, 0);
		Assert.False(Stored().Equip.GoodWeapons[0].IsLoaded);
		// Dropping the first weapon takes the load from 5 to 4, so that weapon weighs 1.
		Assert.Equal(4, LoadBoxes().Count(box => box == "imgs/US/DiamondFull.png"));

		// MaxLoad is set on the page's own player object without storing it, so carrying the
		// weapon again puts a load of 5 over a maximum of 4.
		tab.Player.MaxLoad = 4;
		await Click(carried, 0);
		Assert.Equal(Enumerable.Repeat("imgs/US/DiamondFull.png red", 4), LoadBoxes());

		// As the stored counts show, the first two use circles belong to the first good weapon and
		// the third to Things.
		await Click("img[src*=Circular]", 0);
		await Click("img[src*=Circular]", 1);
		Assert.Equal(2, Stored().Equip.GoodWeapons[0].Uses);
		await Click("img[src*=Circular]", 1);
		Assert.Equal(1, Stored().Equip.GoodWeapons[0].Uses);
		await Click("img[src*=Circular]", 2);
		Assert.Equal(1, Stored().Equip.Things.Uses);

		// The first editable name field belongs to the first blank editable item.
		await Edit(".ItemViewerInput", "Cuerda");
		Assert.Equal("Cuerda", Stored().Equip.EditableItems[0].Name);
	}

	[Fact]
	public async Task ABackgroundIsPickedAndItsEditButtonReopensTheSelector()
	{
		await Page.FindAll("button").Single(b => b.TextContent == "Elejir Trasfondo").ClickAsync(new());
		Assert.Equal(2, Page.FindAll(".BackgroundSelectorItem").Count);
		// Clicking the second background's viewer picks it and closes the selector; the viewer
		// left on the sheet shows its questions.
		await Click(".BackgroundSelectorItem .BackgroundViewer", 1);
		var chosen = DWPlayer.ProvideAvailableBackgrounds(DWClasses.Ranger)[1];
		Assert.Equal(chosen.Title, Stored().Background.Title);
		Assert.Contains(chosen.InitialQuestions[0], Page.Find(".BackgroundViewer").TextContent);
		Assert.Empty(Page.FindAll(".SelectorOuter"));

		await Click(".BackgroundViewer img");
		Assert.Equal(2, Page.FindAll(".BackgroundSelectorItem").Count);
	}

	[Fact]
	public async Task AClassMoveOpensAndClosesAndItsOptionsTick()
	{
		Assert.Contains("Hide", Page.Find(".MovementContentOuter").ClassName);
		// The first move's body starts hidden, and each click on the move toggles it.
		await Click(".MovementViewerMain", 0);
		Assert.DoesNotContain("Hide", Page.Find(".MovementContentOuter").ClassName);
		await Click(".MovementViewerMain", 0);
		Assert.Contains("Hide", Page.Find(".MovementContentOuter").ClassName);

		// The second checkbox of the second move is its hawk option; ticking it adds that id to
		// the stored class moves.
		await Page.FindAll(".MovementViewerMain")[1].QuerySelectorAll("img.CheckBoxWhite")[1].ClickAsync(new());
		Assert.Contains(DWMovementIDs.CompanionHawk, Stored().ClassMovments);
		Assert.Equal("imgs/US/CheckBoxRED.svg", Page.FindAll(".MovementViewerMain")[1].QuerySelectorAll("img.CheckBoxWhite")[1].GetAttribute("src"));
	}

	[Fact]
	public async Task AdvancedMovesAreAddedAndRemovedAndListedWhenReopened()
	{
		// The image in the group title opens the Ranger's advanced-move selector. Adding the first
		// two moves and deleting the second leaves only SwiftShot.
		await Click(".MovementsGroupTittle img");
		Assert.Equal(new[] { "Tiro rápido", "Vida al raso", "Flechas gemelas" }, Texts(".MovementInSelectorItem .MovementHeader"));
		await Click(".MovementInSelectorItem img[src*='Add.svg']", 0);
		await Click(".MovementInSelectorItem img[src*='Add.svg']", 1);
		await Click(".MovementInSelectorItem img[src*='DeleteIcon.svg']", 1);
		Assert.Equal(new[] { DWMovementIDs.SwiftShot }, Stored().ClassAdvancedMovments);

		tab.Dispose();
		using var again = new Tab(folder).Open<DWPlayerSheet>("/DW/ana");
		Assert.Contains("Tiro rápido", again.Page.FindAll(".MovementsGroup")[1].TextContent);
	}

	[Fact]
	public void TheCommonMovesShowTheBasicOnesThenTheSpecialOnesInBold()
	{
		var common = Page.FindAll(".MovementsColum")[1];
		var titles = common.QuerySelectorAll(".MovementHeader").Select(h => h.TextContent.Trim()).ToArray();
		// Eleven headers: eight basic moves, then three special ones. Index 8, the first special
		// move, has no roll, so its header is just the title.
		Assert.Equal(11, titles.Length);
		Assert.Equal("Golpear - +FUE (0)", titles[0]);
		Assert.Equal("Último aliento", titles[8]);
		Assert.Equal("tira+FUE", common.QuerySelector(".MovementContent b").TextContent);
	}
}
