using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ObmeRa.Shared.DW;
using VikingShared.DW;

namespace DungeonWorld.Tests;

/// <summary>
/// One browser tab: the program's services and settings, with the sheets in the given folder, and
/// the program's router showing a page.
/// </summary>
public sealed class Tab : IDisposable
{
	public BunitContext Context { get; } = new();
	public IRenderedComponent<Routes> Page { get; private set; }
	readonly string sheetsFolder;

	public Tab(string sheetsFolder)
	{
		this.sheetsFolder = sheetsFolder;
		Context.Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
			.AddJsonFile("appsettings.json")
			.AddInMemoryCollection(new Dictionary<string, string> { ["SheetsFolder"] = sheetsFolder })
			.Build());
		Context.Services.AddLogging();
		GameServices.Add(Context.Services);
	}

	public NavigationManager Navigation => Context.Services.GetRequiredService<NavigationManager>();
	public DWMainController Game => Context.Services.GetRequiredService<DWMainController>();
	public DWPlayer Player => Context.Services.GetRequiredService<DWPlayer>();

	/// <summary>
	/// Opens the page at that url and waits until its start has finished: a page renders again once
	/// its OnInitializedAsync, which connects to the broker, has completed.
	/// </summary>
	public Tab Open<TPage>(string url) where TPage : IComponent
	{
		Navigation.NavigateTo(url);
		Page = Context.Render<Routes>();
		return Started<TPage>();
	}

	Tab Started<TPage>() where TPage : IComponent
	{
		Page.WaitForState(() => Page.FindComponent<TPage>().RenderCount > 1, TimeSpan.FromSeconds(5));
		return this;
	}

	/// <summary>
	/// Follows the page's last navigation as the browser does: a forced load ends this tab's
	/// circuit and opens the address in a new one; any other navigation stays in this circuit.
	/// </summary>
	public Tab Follow<TPage>() where TPage : IComponent
	{
		if (!((BunitNavigationManager)Navigation).History.First().Options.ForceLoad)
			return Started<TPage>();
		var url = Navigation.Uri;
		Dispose();
		return new Tab(sheetsFolder).Open<TPage>(url);
	}

	public void Dispose() => Context.Dispose();
}
