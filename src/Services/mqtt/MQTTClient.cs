using System.Text.Json;
using MQTTnet;

namespace VikingShared.mqtt;

/// <summary>
/// A client of the MQTT broker named in the settings. Every roll goes to one topic, and every
/// client hears all of them.
/// </summary>
public class MQTTClient
{
	const string RollsTopic = "DungeonWorld/rolls";

	readonly string host;
	readonly int port;
	readonly Queue<IMqttClient> clients = new();
	IMqttClient client;

	public event EventHandler<RollMessage> NewMQTTMessage;

	public MQTTClient(IConfiguration configuration)
	{
		host = configuration["Mqtt:Host"];
		port = configuration.GetValue<int>("Mqtt:Port");
	}

	/// <summary>
	/// Connects and subscribes. The name only starts the client id: the broker drops an older
	/// client when a newer one reuses its id, and pages that pass the same name must stay connected.
	/// </summary>
	public async Task Init(string name)
	{
		client = new MqttClientFactory().CreateMqttClient();
		clients.Enqueue(client);
		client.ApplicationMessageReceivedAsync += e =>
		{
			var message = JsonSerializer.Deserialize<RollMessage>(e.ApplicationMessage.ConvertPayloadToString());
			NewMQTTMessage?.Invoke(this, message);
			return Task.CompletedTask;
		};
		await client.ConnectAsync(new MqttClientOptionsBuilder()
			.WithTcpServer(host, port)
			.WithClientId($"{name}-{Guid.NewGuid()}")
			.Build());
		await client.SubscribeAsync(RollsTopic);
	}

	public async Task SendMessage(string playerName, string text)
	{
		await Publish(new RollMessage { PlayerName = playerName, CustomMessage = text });
	}

	public async Task Publish(RollMessage message)
	{
		await client.PublishStringAsync(RollsTopic, JsonSerializer.Serialize(message));
	}

	/// <summary>
	/// Disconnects the oldest client. A page left by navigating within the tab is disposed after
	/// the next page has connected, so the newest client must stay.
	/// </summary>
	public void Clean_Disconnect()
	{
		if (clients.TryDequeue(out var oldest))
		{
			oldest.DisconnectAsync();
		}
	}
}
