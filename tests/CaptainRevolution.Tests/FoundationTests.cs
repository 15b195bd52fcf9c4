/*
 * Round-trips a small DataTree through its binary form and checks that a stream claiming more
 * entries than it holds is refused. It then checks that the shared Events singleton delivers a
 * raised event only to listeners of that event type. Each listener is called once, however often
 * it was added.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class DataTreeTests
{
	[Fact]
	public void TreeSurvivesItsBinaryFormAndATruncatedStreamIsRefused()
	{
		var tree = new DataTree();
		// Dotted and slashed keys land in the same nested nodes: Settings/Volume is read back as
		// Settings.Volume, and Player.Name is reached through GetNode("Player").
		tree.SetInt32("Player.Coins", 250);
		tree.SetString("Player.Name", "Captain");
		tree.SetFloat("Settings/Volume", 0.5f);
		tree.SetBoolean("Settings/Music", false);
		tree.SetInt64("Leaderboards.Money", 1L << 40);

		var stream = new MemoryStream();
		tree.Serialize(new BinaryWriter(stream));
		var bytes = stream.ToArray();

		var loaded = new DataTree();
		loaded.Deserialize(new BinaryReader(new MemoryStream(bytes)));
		Assert.Equal(250, loaded.GetInt32("Player.Coins", 0));
		Assert.Equal("Captain", loaded.GetNode("Player").GetString("Name", null));
		Assert.Equal(0.5f, loaded.GetFloat("Settings.Volume", 0f));
		Assert.False(loaded.GetBoolean("Settings.Music", true));
		Assert.Equal(1L << 40, loaded.GetInt64("Leaderboards.Money", 0));
		// A key that was never set yields the default passed in, here 7.
		Assert.Equal(7, loaded.GetInt32("Player.Missing", 7));

		var one = new DataTree();
		one.SetInt32("Coins", 1);
		var shortStream = new MemoryStream();
		one.SaveToStream(new BinaryWriter(shortStream));
		var corrupt = shortStream.ToArray();
		corrupt[0] = 2; // says two entries, holds one
		// LoadFromStream reports the short stream by returning false, not by throwing.
		Assert.False(new DataTree().LoadFromStream(new BinaryReader(new MemoryStream(corrupt))));
	}
}

public class EventsTests
{
	private class PingEvent : GameEvent { }
	private class PongEvent : GameEvent { }

	[Fact]
	public void RaiseReachesOnlyTheSubscribersOfThatTypeOnceEach()
	{
		var heard = new List<string>();
		Events.EventDelegate<PingEvent> ping = e => heard.Add("ping");
		Events.EventDelegate<PongEvent> pong = e => heard.Add("pong");
		Events.Instance.AddListener(ping);
		// Added twice on purpose; the single "ping" below shows that a repeated listener is held
		// once.
		Events.Instance.AddListener(ping);
		Events.Instance.AddListener(pong);

		Events.Instance.Raise(new PingEvent());
		Assert.Equal(new[] { "ping" }, heard);

		Events.Instance.RemoveListener(ping);
		Events.Instance.Raise(new PingEvent());
		Events.Instance.Raise(new PongEvent());
		Assert.Equal(new[] { "ping", "pong" }, heard);
		// Events.Instance outlives this test, so the pong listener is removed to keep it out of
		// later tests.
		Events.Instance.RemoveListener(pong);
	}
}
