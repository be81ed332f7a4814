/*
 * Round-trips the script's settings store: a deleted key reads as an empty string, other keys and
 * sections stay, and Settings still reads NPC Weapons as 0 from the copied file.
 */
using Xunit;

public class SettingsTests {
	[Fact]
	public void KeysAreWrittenReadAndDeleted() {
		var script = GameFolder.Start();
		script.Write("Colour", "red", "Test");
		script.Write("Size", "2", "Test");
		Assert.Equal("red", script.Read("Colour", "Test"));
		Assert.True(script.KeyExists("Colour", "Test"));

		script.DeleteKey("Colour", "Test");
		Assert.Equal("", script.Read("Colour", "Test"));
		Assert.False(script.KeyExists("Colour", "Test"));
		Assert.Equal("2", script.Read("Size", "Test"));

		script.DeleteSection("Test");
		Assert.False(script.KeyExists("Size", "Test"));
		Assert.Equal("0", script.Read("NPC Weapons", "Settings"));
	}
}
