namespace VikingShared.mqtt;

/// <summary>
/// A roll or a message as it travels through the broker, as JSON.
/// </summary>
public class RollMessage
{
	public string CustomMessage { get; set; } = "";
	public string PlayerName { get; set; } = "";
	public bool isDamage { get; set; }
	public int Result { get; set; }
}
