using System.IO;
using Xunit;

public class LevelTests
{
	[Fact]
	public void L15_DialogueContainerLoadsItsXml()
	{
		string file = Path.Combine(Host.NewDataFolder(), "dialogue.xml");
		File.WriteAllText(file, @"<DialogueCollection><Dialogues>
<Dialogue name=""intro""><timeSinceStart>2</timeSinceStart><characterLeftName>dusty</characterLeftName><portraitLeftMessage>Hi</portraitLeftMessage></Dialogue>
<Dialogue name=""reply""><characterRightName>darg</characterRightName><portraitRightMessage>Go</portraitRightMessage></Dialogue>
</Dialogues></DialogueCollection>");
		DialogueContainer c = DialogueContainer.Load(file);
		Assert.Equal(2, c.dialogues.Count);
		Assert.Equal("intro", c.dialogues[0].Name);
		Assert.Equal(2, c.dialogues[0].timeSinceStart);
		Assert.Equal("Hi", c.dialogues[0].portraitLeftMessage);
		Assert.Equal("darg", c.dialogues[1].characterRightName);
	}
}
