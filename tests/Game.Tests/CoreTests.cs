using Xunit;

public class CoreTests
{
	[Fact]
	public void C1_SaveDataDefaultsAndByteArrays()
	{
		SaveDataProfile profile = new SaveDataProfile();
		SaveDataCharacter c = profile.character[0];
		Assert.Equal(1, c.characterlevel);
		Assert.Equal(-1, c.stage[0].checkPtID);
		Assert.Equal(999999, c.stage[11].bestTime);
		Assert.Equal(1f, profile.system.musicVol);
		Assert.Equal(UnityEngine.KeyCode.Space, profile.system.keyboard.jump);

		c.experiencePt = 1234; c.elementUnlocked = 7; c.elementLevel[3] = 5; c.supporterExp[1] = -9;
		byte[] bytes = c.ToByteArray();
		Assert.Equal(76, bytes.Length);
		SaveDataCharacter back = new SaveDataCharacter();
		back.FromByteArray(bytes);
		Assert.Equal(1234, back.experiencePt);
		Assert.Equal(7, back.elementUnlocked);
		Assert.Equal(5, back.elementLevel[3]);
		Assert.Equal(-9, back.supporterExp[1]);

		SaveDataStage s = new SaveDataStage { checkPtID = 3, bestCombo = 42, chestCollection = 5 };
		byte[] sb = s.ToByteArray();
		Assert.Equal(20, sb.Length);
		SaveDataStage s2 = new SaveDataStage();
		s2.FromByteArray(sb);
		Assert.Equal(3, s2.checkPtID);
		Assert.Equal(42, s2.bestCombo);
		Assert.Equal(5, s2.chestCollection);
		Assert.Equal(1234, c.Clone().experiencePt);
	}
}
