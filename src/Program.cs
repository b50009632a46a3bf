using Blazored.Toast;
using DungeonWorld;
using Microsoft.Extensions.FileProviders;
using ObmeRa.Shared;
using ObmeRa.Shared.DW;
using VikingShared.DW;
using VikingShared.mqtt;

var builder = WebApplication.CreateBuilder(args);
// The packages' and the build's static files are served from where the build leaves them.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
GameServices.Add(builder.Services);

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
// Bootstrap is installed from npm beside the project.
app.UseStaticFiles(new StaticFileOptions
{
	FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules/bootstrap/dist")),
	RequestPath = "/bootstrap"
});
// Download: the browser receives the stored sheet of that owner as {owner}.json.
app.MapGet("/download/{owner}", (string owner) =>
	Results.File(Path.GetFullPath(Path.Combine(app.Configuration["SheetsFolder"], owner + ".json")), "application/json", owner + ".json"));
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

namespace DungeonWorld
{
	public static class GameServices
	{
		/// <summary>
		/// The game's services: one player, controller and broker client per browser tab, shared by
		/// the page and its controls.
		/// </summary>
		public static void Add(IServiceCollection services)
		{
			services.AddScoped<DWPlayer>();
			services.AddScoped<MQTTClient>();
			services.AddScoped<DWMainController>();
			services.AddSingleton(DWMovementsService.DWMovsReference);
			services.AddSingleton<Oracle>();
			services.AddBlazoredToast();
		}
	}
}
