/*
 * Checks dice rolls end to end. Each test opens master and player pages as separate Tab instances
 * that share one temporary sheets folder, clicks a move or button, and waits for the toasts that
 * arrive through the broker on the sending tab and on the others. The constructor writes two
 * sheets, with ana's STR at +2, before any tab is opened. Dispose tears down every registered tab
 * and then deletes the folder. The last test renders no page and instead counts the RollMessage
 * events the controller raises, to check the full spread of results.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using DungeonWorld.Pages.DW;
using ObmeRa.Shared.DW;
using VikingShared.mqtt;
using Xunit;

namespace DungeonWorld.Tests;

/// <summary>
/// Rolls through the real broker, between the master's page and players' sheets open in other tabs.
/// </summary>
public class RollTests : IDisposable
{
	/// <summary>
	/// A single timeout used by every wait, and by the message count in the range test.
	/// </summary>
	static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own folder and its own
	/// sheets.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	readonly List<Tab> tabs = new();

	public RollTests()
	{
		// The setup tab is disposed when the constructor ends, so only the sheets it stored in the
		// folder carry over to the tests' tabs. Ana's STR of 2 is what shifts her roll ranges by
		// +2 below.
		using var setup = new Tab(folder);
		setup.Game.CreateASheetFor_as_("ana", DWClasses.Fighter).Wait();
		setup.Game.CreateASheetFor_as_("bob", DWClasses.Thief).Wait();
		setup.Game.LoadSheetOf("ana");
		setup.Player.STR = 2;
		setup.Game.StoreChangesOn(setup.Player, "FUE +2").Wait();
	}

	public void Dispose()
	{
		tabs.ForEach(tab => tab.Dispose());
		Directory.Delete(folder, true);
	}

	Tab Open<TPage>(string url) where TPage : Microsoft.AspNetCore.Components.IComponent
	{
		var tab = new Tab(folder).Open<TPage>(url);
		tabs.Add(tab);
		return tab;
	}

	/// <summary>
	/// Renders each toast as "level: text", with the level taken from its blazored-toast-* class,
	/// for example "success: ana : 11 Golpear". This lets a pattern check the outcome band and the
	/// text together.
	/// </summary>
	static string[] Toasts(Tab tab) => tab.Page.FindAll(".blazored-toast")
		.Select(toast => Regex.Match(toast.ClassName, @"blazored-toast-(\w+)").Groups[1].Value + ": " + toast.TextContent.Trim()).ToArray();

	/// <summary>
	/// Waits for a toast that matches the pattern and gives the number it caught.
	/// </summary>
	static int WaitForToast(Tab tab, string pattern)
	{
		Match match = null;
		// Assert.Contains stops at the first toast whose predicate succeeds, so once the assertion
		// passes, match holds that toast's match. Its first capture group is parsed as the result,
		// or 0 is returned if the pattern has no group.
		tab.Page.WaitForAssertion(() => Assert.Contains(Toasts(tab), toast => (match = Regex.Match(toast, pattern)).Success), Wait);
		return match.Groups.Count > 1 ? int.Parse(match.Groups[1].Value) : 0;
	}

	/// <summary>
	/// 10 and up is success, 7 to 9 is warning, and anything lower is error: 11 gives "success", 8
	/// gives "warning" and 5 gives "error".
	/// </summary>
	static string Band(int result) => result >= 10 ? "success" : result >= 7 ? "warning" : "error";

	/// <summary>
	/// Takes the first move block whose text contains the title and clicks the image whose src
	/// contains the icon name, which chooses which of that move's actions is used.
	/// </summary>
	static Task ClickMove(Tab sheet, string title, string icon) => sheet.Page.FindAll(".MovementViewerMain")
		.First(move => move.TextContent.Contains(title)).QuerySelector($"img[src*='{icon}']").ClickAsync(new());

	[Fact]
	public async Task AMoveRolls2d6PlusTheStatAndReachesTheSheetAndTheMaster()
	{
		var master = Open<DWMaster>("/");
		var sheet = Open<DWPlayerSheet>("/DW/ana");

		await ClickMove(sheet, "Golpear", "dice");

		int result = WaitForToast(sheet, @"^\w+: ana : (-?\d+) Golpear$");
		// With STR +2, a 2d6 roll spans 2+2 to 12+2. The master is shown only the player and the
		// move, without the number.
		Assert.InRange(result, 2 + 2, 12 + 2);
		// Single also requires that the click produced exactly one toast on the sheet.
		Assert.StartsWith(Band(result) + ":", Toasts(sheet).Single());
		WaitForToast(master, "^info: ana: Golpear$");
	}

	[Fact]
	public async Task DanoRollsTheDamageDie()
	{
		var master = Open<DWMaster>("/");
		var sheet = Open<DWPlayerSheet>("/DW/ana");

		await sheet.Page.Find(".DamageOuter").ClickAsync(new());

		Assert.InRange(WaitForToast(sheet, @"^success: ana : (\d+) Daño \(d10\)$"), 1, 10);
		WaitForToast(master, @"^info: ana: Daño \(d10\)$");
	}

	[Fact]
	public async Task AMoveWithoutARollMakesTheSameRequest()
	{
		var sheet = Open<DWPlayerSheet>("/DW/ana");

		await ClickMove(sheet, "Echar una mano", "ComicBubble");

		// No stat is added here, so the range is that of bare 2d6.
		Assert.InRange(WaitForToast(sheet, @"^\w+: ana : (\d+) Echar una mano$"), 2, 12);
	}

	[Fact]
	public async Task TheMastersTestMessageComesBackThroughTheBroker()
	{
		var master = Open<DWMaster>("/");

		await master.Page.FindAll("button").Single(b => b.TextContent == "Test message").ClickAsync(new());

		WaitForToast(master, "^info: Master: message from master$");
	}

	[Fact]
	public async Task TwoSheetsOpenAtOnceKeepSendingAndReceiving()
	{
		var ana = Open<DWPlayerSheet>("/DW/ana");
		var bob = Open<DWPlayerSheet>("/DW/bob");

		await ClickMove(ana, "Golpear", "dice");
		// Each click waits until the other sheet has received it before the next one, so both tabs
		// must keep sending and receiving in turn.
		WaitForToast(bob, @"ana : \d+ Golpear$");
		await ClickMove(bob, "Disparar", "dice");
		WaitForToast(ana, @"bob : \d+ Disparar$");
		await ClickMove(ana, "Observar", "dice");
		WaitForToast(bob, @"ana : \d+ Observar$");
	}

	[Fact]
	public async Task AfterVerEachRollShowsOnceInThatTab()
	{
		var master = Open<DWMaster>("/");
		var bob = Open<DWPlayerSheet>("/DW/bob");

		// Clicks the third button in ana's row on the master page. Follow then either stays in
		// this tab or, on a forced load, disposes it and returns a new one, which is registered
		// for disposal.
		await master.Page.FindAll(".PMSecondColumn > div").First(row => row.TextContent.Contains("[ ana ]")).QuerySelectorAll("button")[2].ClickAsync(new());
		var ana = master.Follow<DWPlayerSheet>();
		tabs.Add(ana);
		await ClickMove(bob, "Sigilo", "dice");
		await ClickMove(ana, "Golpear", "dice");

		WaitForToast(bob, @"ana : \d+ Golpear$");
		WaitForToast(ana, @"ana : \d+ Golpear$");
		// Assert.Single with a predicate fails both when no toast mentions Sigilo and when more
		// than one does.
		Assert.Single(Toasts(ana), toast => toast.Contains("Sigilo"));
	}

	[Fact]
	public async Task AfterTheMonstersSheetAndBackWithinTheTabEachRollShowsOnce()
	{
		var master = Open<DWMaster>("/");
		var bob = Open<DWPlayerSheet>("/DW/bob");

		// Two round trips through the monsters page and back within one tab. Follow's results are
		// dropped, so master stays usable only while these navigations are not forced loads.
		for (int i = 0; i < 2; i++)
		{
			master.Navigation.NavigateTo("DW/Monsters/");
			master.Follow<DWPlayerSheet>();
			master.Navigation.NavigateTo("/");
			master.Follow<DWMaster>();
		}
		await ClickMove(bob, "Sigilo", "dice");
		await ClickMove(bob, "Golpear", "dice");

		WaitForToast(master, "^info: bob: Golpear$");
		Assert.Equal(new[] { "info: bob: Sigilo" }, Toasts(master).Where(toast => toast.Contains("Sigilo")));
	}

	[Fact]
	public async Task RollResultsCoverTheirWholeRange()
	{
		using var tab = new Tab(folder);
		var results = new ConcurrentQueue<RollMessage>();
		// Collects every roll message the controller raises, whichever thread delivers it.
		tab.Game.ShowRol += (sender, message) => results.Enqueue(message);
		tab.Game.LoadSheetOf("ana");
		// No page is rendered here, so the MQTT client is started directly.
		await tab.Context.Services.GetService<MQTTClient>().Init("tests");
		var strike = VikingShared.DW.DWMovementsService.DWMovsReference.GetMovement(DWMovementIDs.Strike);

		for (int i = 0; i < 600; i++)
		{
			await tab.Game.RequestRoll(strike, RollTypes.Normal);
			await tab.Game.RequestRawRol(tab.Player, new List<DiceTypes> { DiceTypes.d4, DiceTypes.d6 });
		}

		// SpinUntil returns false on timeout without failing, so a short count shows up below as
		// missing values.
		SpinWait.SpinUntil(() => results.Count == 1200, Wait);
		var rolls = results.Where(m => !m.isDamage).Select(m => m.Result).ToHashSet();
		var damage = results.Where(m => m.isDamage).Select(m => m.Result).ToHashSet();
		// 2d6+2 gives 4 to 14, which is eleven values; d4+d6 gives 2 to 10, which is nine. The
		// rarest results come up 1 in 36 and 1 in 24 per roll, so the chance that 600 rolls miss
		// one of them stays under 1e-7 and 1e-10.
		Assert.Equal(Enumerable.Range(2 + 2, 11), rolls.Order());
		Assert.Equal(Enumerable.Range(2, 9), damage.Order());
	}
}
