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

	[Fact]
	public void C12_MenuPlayerRunsOnTheDefaultKeysAndTheCameraTracksIt()
	{
		string output = Host.Run(@"load menuplayer.txt
run 30
key down D
run 60
key up D
print DustyMenu
print DustyMenu.Player.currentState
print MainCamera
key press Space
run 10
print DustyMenu.Player.currentState");
		Assert.Contains("DustyMenu: active=true pos=7.032,0,0", output);
		Assert.Contains("DustyMenu.Player.currentState = Walk", output);
		Assert.Contains("MainCamera: active=true pos=4.133,", output);
		Assert.Contains("DustyMenu.Player.currentState = Jump", output);
	}

	[Fact]
	public void C14_FakeLightsFlickerPulseAndTurnOffThenOnAfterTheDelay()
	{
		string output = Host.Run(@"load light.txt
wait 0.5
print Flicker.tk2dSprite.color
print Pulse.tk2dSprite.color
print Delayed.tk2dSprite.color
wait 0.6
print Delayed.tk2dSprite.color
wait 1.5
print Delayed.tk2dSprite.color");
		float flicker = float.Parse(output.Split("Flicker.tk2dSprite.color = 1,1,1,")[1].Split('\n')[0], System.Globalization.CultureInfo.InvariantCulture);
		Assert.InRange(flicker, 0.2f, 0.8f);
		Assert.Contains("Pulse.tk2dSprite.color = 1,1,1,0.5", output);
		Assert.Contains("Delayed.tk2dSprite.color = 1,1,1,0.517", output);
		Assert.Contains("Delayed.tk2dSprite.color = 1,1,1,0\n", output);
		Assert.EndsWith("Delayed.tk2dSprite.color = 1,1,1,0.55\n", output);
	}

	[Fact]
	public void C15_GizmoTagRemovesItselfAndBlurByDepthKeepsItsStartDepth()
	{
		string output = Host.Run(@"load gizmo.txt
run 1
print Marker
print Backdrop.BlurByDepth.startDepth");
		Assert.Contains("Marker: active=true pos=0,0,0 tag=Untagged components=[Transform]", output);
		Assert.Contains("startDepth = 30", output);
	}

	[Fact]
	public void C8_LevelMusicAndTheGlobalHitSoundOfAStruckEnemy()
	{
		string output = Host.Run(@"load sound.txt
run 3
print Network.AudioSource.clip
print Network.AudioSource.isPlaying
object Blast Explosion BoxCollider
pos Blast 12 0 0
set Blast.BoxCollider.isTrigger true
set Blast.BoxCollider.size 4,4,4
set Blast.Explosion.attackableTypes [EnemyBodyBox]
set Blast.Explosion.damage 5
run 3
print Grunt.EnemyLite.healthPoint
print Network/CustomOneShotAudio
print Network/CustomOneShotAudio.AudioSource.clip
wait 1.1
print Network/CustomOneShotAudio");
		Assert.Contains("PLAY MUSIC", output);
		Assert.Contains("Network.AudioSource.clip = Blank", output);
		Assert.Contains("Network.AudioSource.isPlaying = true", output);
		Assert.Contains("Grunt.EnemyLite.healthPoint = 25", output);
		Assert.Contains("Network/CustomOneShotAudio: active=true pos=12,10,-40", output);
		Assert.Contains("CustomOneShotAudio.AudioSource.clip = Blank", output);
		Assert.EndsWith("host: print Network/CustomOneShotAudio: no object in Network/CustomOneShotAudio\n", output);
	}
}
