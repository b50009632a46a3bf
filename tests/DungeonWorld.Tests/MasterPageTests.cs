/*
 * Drives the master's page with bUnit, each test in its own temporary sheet folder. The tests
 * check creating, listing, deleting, downloading, reloading, exporting to JSON and opening a
 * sheet, against both the rendered page and the stored owner.json files.
 */
using System.Text.Json;
using Bunit;
using DungeonWorld.Pages.DW;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using ObmeRa.Shared.DW;
using Xunit;

namespace DungeonWorld.Tests;

public class MasterPageTests : IDisposable
{
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	readonly Tab master;

	public MasterPageTests()
	{
		master = new Tab(folder).Open<DWMaster>("/");
	}

	public void Dispose()
	{
		master.Dispose();
		Directory.Delete(folder, true);
	}

	IRenderedComponent<Routes> Page => master.Page;

	/// <summary>
	/// A row's text runs the Delete, Download and Ver labels together, with no spaces, before the
	/// "name - class [ owner ]" summary.
	/// </summary>
	string[] Rows() => Page.FindAll(".PMSecondColumn > div.d-flex").Select(row => row.TextContent).ToArray();

	async Task Create(string owner, string classButton)
	{
		await Page.Find(".OwnerInput").ChangeAsync(new() { Value = owner });
		await Page.FindAll(".PMfirstColumn button").Single(b => b.TextContent == classButton).ClickAsync(new());
		// Retries until the new owner's row appears, since the save and rerender may finish after
		// ClickAsync returns.
		Page.WaitForAssertion(() => Assert.Contains($"[ {owner} ]", Page.Find(".PMSecondColumn").TextContent));
	}

	Task ClickButton(string label) => Page.FindAll("button").First(b => b.TextContent == label).ClickAsync(new());

	[Fact]
	public async Task OpensOnPlayerManagementAndTheMenuMovesTheHighlight()
	{
		Assert.Equal("PLAYER MANAGEMENT", Page.Find(".activeMenuButton").TextContent);
		await Page.FindAll(".MenuButton").Single(b => b.TextContent == "RUNNING GAME").ClickAsync(new());
		Assert.Equal("RUNNING GAME", Page.Find(".activeMenuButton").TextContent);
		await Page.FindAll(".MenuButton").Single(b => b.TextContent == "NPCs").ClickAsync(new());
		Assert.Equal("NPCs", Page.Find(".activeMenuButton").TextContent);
	}

	[Fact]
	public async Task AClassButtonStoresANewSheetThatIsStillListedAfterARestart()
	{
		await Create("ana", "Explorador");

		Assert.Equal(new[] { "DeleteDownloadVerSin nombre - Explorador [ ana ]" }, Rows());
		var stored = JsonSerializer.Deserialize<DWPlayer>(File.ReadAllText(Path.Combine(folder, "ana.json")));
		Assert.Equal(DWClasses.Ranger, stored.Profession);
		Assert.Single(stored.Tracks);
		// Opening a new Tab on the same folder checks that the listing is rebuilt from the stored
		// file.
		using var restarted = new Tab(folder).Open<DWMaster>("/");
		Assert.Contains("Sin nombre - Explorador [ ana ]", restarted.Page.Find(".PMSecondColumn").TextContent);
	}

	[Fact]
	public async Task DeleteRemovesTheSheetFromTheListAndTheStore()
	{
		await Create("ana", "Mago");
		await ClickButton("Delete");
		Assert.Empty(Rows());
		Assert.False(File.Exists(Path.Combine(folder, "ana.json")));
	}

	[Fact]
	public async Task DownloadGivesTheOwnersSheetAsItsFile()
	{
		await Create("ana luz", "Bardo");
		await ClickButton("Download");

		// Replays the download link against the real application host, with SheetsFolder set to
		// the test's folder, requesting only the path and query the page navigated to.
		using var program = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SheetsFolder", folder));
		var response = await program.CreateClient().GetAsync(new Uri(master.Navigation.Uri).PathAndQuery);
		// The filename* parameter carries the owner's name, space included, plus .json.
		Assert.Equal("ana luz.json", response.Content.Headers.ContentDisposition.FileNameStar);
		var sheet = JsonSerializer.Deserialize<DWPlayer>(await response.Content.ReadAsStringAsync());
		Assert.Equal(("ana luz", DWClasses.Bard), (sheet.PlayerName, sheet.Profession));
	}

	[Fact]
	public async Task RecargarListsASheetStoredAfterThePageOpened()
	{
		using (var other = new Tab(folder))
		{
			await other.Game.CreateASheetFor_as_("bob", DWClasses.Thief);
		}
		// The sheet was stored after this page opened, so it stays unlisted until Recargar rereads
		// the store.
		Assert.Empty(Rows());
		await ClickButton("Recargar");
		Assert.Equal(new[] { "DeleteDownloadVerSin nombre - Ladron [ bob ]" }, Rows());
	}

	[Fact]
	public async Task CrearJsonShowsEveryStoredSheet()
	{
		await Create("ana", "Druida");
		await Create("bob", "Paladin");
		await ClickButton("Crear Json de todo");
		var sheets = JsonSerializer.Deserialize<List<DWPlayer>>(Page.Find(".JsonBox").TextContent);
		// Sorted so the check doesn't depend on the order of the exported array.
		Assert.Equal(new[] { "ana", "bob" }, sheets.Select(s => s.PlayerName).Order());
	}

	[Fact]
	public async Task VerOpensTheSheetOfThatOwner()
	{
		await Create("ana", "Guerrero");
		await ClickButton("Ver");
		// Ver navigates to /DW/ followed by the owner's name.
		Assert.Equal("http://localhost/DW/ana", master.Navigation.Uri);
		Page.WaitForAssertion(() => Assert.Equal(" - Guerrero |", Page.Find(".HeaderProfession").TextContent));
	}
}
