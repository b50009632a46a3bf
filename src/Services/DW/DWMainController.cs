using System.Text.Json;
using ObmeRa.Shared.DW;
using ObmeRa.Shared.PbtA;
using VikingShared.mqtt;

namespace VikingShared.DW;

/// <summary>
/// The game as one browser tab sees it: the tab's player, the stored sheets (one JSON file per
/// owner in the sheets folder) and the rolls, which travel through the broker.
/// </summary>
public partial class DWMainController
{
	readonly DWPlayer Player;
	readonly MQTTClient messages;
	readonly ILogger<DWMainController> logger;
	readonly string folder;

	public List<DWPlayer> Players { get; private set; }
	public string FullJson { get; private set; } = "";

	/// <summary>
	/// Raised for every roll that arrives from the broker, the player's own included.
	/// </summary>
	public event EventHandler<RollMessage> ShowRol;

	public DWMainController(DWPlayer player, MQTTClient messages, IConfiguration configuration, ILogger<DWMainController> logger)
	{
		Player = player;
		this.messages = messages;
		this.logger = logger;
		folder = configuration["SheetsFolder"];
		Directory.CreateDirectory(folder);
		messages.NewMQTTMessage += (sender, message) => ShowRol?.Invoke(this, message);
		LoadPlayers();
	}

	string FileOf(string owner) => Path.Combine(folder, owner + ".json");

	List<DWPlayer> ReadSheets() => Directory.GetFiles(folder, "*.json")
		.Select(file => JsonSerializer.Deserialize<DWPlayer>(File.ReadAllText(file)))
		.ToList();

	public void LoadPlayers()
	{
		Players = ReadSheets();
	}

	public async Task StoreChangesOn(DWPlayer player, string details)
	{
		await File.WriteAllTextAsync(FileOf(player.PlayerName), JsonSerializer.Serialize(player));
		logger.LogInformation("{Owner}: {Details}", player.PlayerName, details);
	}

	public async Task CreateASheetFor_as_(string owner, DWClasses profession)
	{
		var player = StartSheet(profession);
		player.PlayerName = owner;
		await StoreChangesOn(player, $"Nueva ficha de {profession.ToUI()}");
		Players.RemoveAll(p => p.PlayerName == owner);
		Players.Add(player);
	}

	public async Task RequestFullPlayersJson()
	{
		FullJson = JsonSerializer.Serialize(ReadSheets());
	}

	public void DeleteSheetOf(DWPlayer player)
	{
		File.Delete(FileOf(player.PlayerName));
		Players.Remove(player);
	}

	/// <summary>
	/// Fills the tab's player, the object every control of the page holds, with the stored sheet of
	/// that owner, or with a blank sheet under that name.
	/// </summary>
	public void LoadSheetOf(string owner)
	{
		var stored = File.Exists(FileOf(owner))
			? JsonSerializer.Deserialize<DWPlayer>(File.ReadAllText(FileOf(owner)))
			: new DWPlayer { PlayerName = owner };
		foreach (var property in typeof(DWPlayer).GetProperties().Where(p => p.CanWrite))
		{
			property.SetValue(Player, property.GetValue(stored));
		}
	}

	/// <summary>
	/// Rolls 2d6 plus the player's modifier for the move's stat.
	/// </summary>
	public async Task RequestRoll(IMovement movement, RollTypes type)
	{
		int result = Random.Shared.Next(1, 7) + Random.Shared.Next(1, 7) + Player.getBonus(movement);
		await messages.Publish(new RollMessage { PlayerName = Player.PlayerName, CustomMessage = movement.Tittle, Result = result });
	}

	/// <summary>
	/// Rolls each die once and adds them up, as damage.
	/// </summary>
	public async Task RequestRawRol(DWPlayer player, List<DiceTypes> dice)
	{
		int result = dice.Sum(die => Random.Shared.Next(1, (int)die + 1));
		await messages.Publish(new RollMessage { PlayerName = player.PlayerName, CustomMessage = $"Daño ({string.Join(" + ", dice)})", isDamage = true, Result = result });
	}
}
