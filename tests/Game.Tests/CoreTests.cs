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
	public void C2_ProfileSavedByOneRunIsLoggedInAndReadByTheNext()
	{
		string data = Host.NewDataFolder();
		Host.Run(@"load menu.txt
run 5
key press Right
run 2
key press Return
run 5
key press Left
run 2
key press Escape
wait 1", data);
		string output = Host.Run(@"load menu.txt
run 30
print UI/MainMenuScreen/ProfileName.tk2dTextMesh.text
print Network.GameSaveManager.profileList[0].system.sfxVol", data);
		Assert.DoesNotContain("creating profile", output);
		Assert.Contains("ProfileName.tk2dTextMesh.text = Current Profile: ffseven", output);
		Assert.Contains("profileList[0].system.sfxVol = 0.9", output);
	}

	[Fact]
	public void C2_DeletedProfileLeavesItsSlotAndIsNotWrittenBack()
	{
		// create "al" (logged in), delete it, then close the options, which save the logged-in profile
		string data = Host.NewDataFolder();
		string output = Host.Run(@"load menu.txt
run 5
key press Right
run 2
key press D
run 2
key press Return
run 5
key press Return
run 5
key press A
run 2
key press L
run 2
key press Return
run 5
key press Down
run 2
key press Return
run 5
key press Right
run 2
key press Return
run 5
key press Left
run 2
key press Return
wait 1
key press Escape
wait 1
print UI/MainMenuScreen/ProfileName.tk2dTextMesh.text
key press Left
run 2
key press Return
run 5
key press Escape
wait 1", data);
		Assert.Contains("ProfileName.tk2dTextMesh.text = Current Profile: \n", output);
		Assert.Equal(new[] { "ffseven.txt" }, System.Array.ConvertAll(System.IO.Directory.GetFiles(System.IO.Path.Combine(data, "profiles")), System.IO.Path.GetFileName));
	}

	[Fact]
	public void C3_SlotsFilledByTheSessionAndResetWhenThePlayerLeaves()
	{
		string output = Host.Run(@"load session.txt
print Network.PlayerManager.playerDataList[0]
print Network.PlayerManager.playerAliveList
key press Escape
run 5
key press Down
run 2
key press Down
run 2
key press Return
run 30
key press Left
run 2
key press Return
wait 2
print UI.ScreenManager.screenStack
print Network.PlayerManager.playerDataList[0]
print Network.PlayerManager.playerAliveList");
		Assert.Contains("playerDataList[0] = {controlType=Control_Keyboard playerID=0 charID=0 joystickID=-1 networkPlayer=0 playerObject=Dusty(Clone)Local0 profileName=ffseven isOccupied=true", output);
		Assert.Contains("playerAliveList = [Dusty(Clone)Local0]", output);
		Assert.Contains("on level was loaded 0 loader", output);
		Assert.Contains("screenStack = [MainMenuScreen]", output);
		Assert.Contains("playerDataList[0] = {controlType=Control_None playerID=-1 charID=-1 joystickID=-1 networkPlayer=0 playerObject=null profileName= isOccupied=false", output);
		Assert.EndsWith("playerAliveList = []\n", output);
	}

	// pad 1 starts a game from the menu of a session stage
	const string PadStarts = @"load prefabs.txt
load menu.txt
level mylevel session_stage.txt
run 5
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 2
";

	[Fact]
	public void C4_KeysAndOuyaControlsReachThePlayer()
	{
		string output = Host.Run(@"load session.txt
key down D
run 30
key up D
run 2
print Dusty(Clone)Local0
key press Space
run 3
print Dusty(Clone)Local0.Player.currentState
run 60
key press LeftArrow
run 3
print Dusty(Clone)Local0.Player.currentState");
		Assert.Contains("Dusty(Clone)Local0: active=true pos=3.4", output);
		Assert.Contains("currentState = Jump", output);
		Assert.Contains("currentState = MeleeAttack", output);
		string ouya = Host.Run(PadStarts + @"button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 2
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 2
print Network.PlayerManager.playerDataList[0]
axis 1 LX 1
run 30
axis 1 LX 0
run 2
print Dusty(Clone)Local0
button 1 BUTTON_L3 down
run 1
button 1 BUTTON_L3 up
wait 1
button 1 BUTTON_Y down
run 10
print Dusty(Clone)Local0.Player.actorInputState
button 1 BUTTON_Y up
run 10
button 1 BUTTON_O down
run 3
print Dusty(Clone)Local0.Player.currentState");
		Assert.Contains("{controlType=Control_Joystick playerID=0 charID=0 joystickID=1", ouya);
		// a click of the left stick alone leaves the pad's attack (Y, Input_Attack1) reaching the player
		uint state = uint.Parse(System.Text.RegularExpressions.Regex.Match(ouya, @"actorInputState = (\d+)").Groups[1].Value);
		Assert.NotEqual(0u, state & (uint)ActorInputEnum.Input_Attack1);
		Assert.Contains("Dusty(Clone)Local0: active=true pos=3.6", ouya);
		Assert.EndsWith("currentState = Jump\n", ouya);
		// two pads in one game: one's attack1 and the other's attack2 at once reach each player as its own attack
		string pads = Host.Run(PadStarts + @"button 2 BUTTON_O down
run 1
button 2 BUTTON_O up
wait 1
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 1
button 2 BUTTON_DPAD_RIGHT down
run 1
button 2 BUTTON_DPAD_RIGHT up
run 2
button 2 BUTTON_O down
run 1
button 2 BUTTON_O up
wait 2
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 2
run 30
button 1 BUTTON_Y down
button 2 BUTTON_A down
run 10
print Dusty(Clone)Local0.Player.actorInputState
print Dusty(Clone)Local1.Player.actorInputState");
		Assert.Contains("Local0.Player.actorInputState = " + (uint)ActorInputEnum.Input_Attack1 + "\nDusty(Clone)Local1.Player.actorInputState = " + (uint)ActorInputEnum.Input_Attack2 + "\n", pads);
	}

	[Fact]
	public void C5_AllPlayersDeadIsGameOverThenTheLevelRestartsWithThePlayer()
	{
		string output = Host.Run(@"load session.txt
load hack.txt
run 2
key press J
run 70
print UI.ScreenManager.screenStack
wait 1
print UI/InformationScreen/Sprite.tk2dSprite.CurrentSprite.name
wait 4
print Dusty(Clone)Local0
print Dusty(Clone)Local0.Player.currentState");
		Assert.Contains("~~~~~~~~ create player True Dusty(Clone)Local0 (0.0, 1.0, 0.0)", output);
		Assert.Contains("Game Over!!", output);
		Assert.Contains("screenStack = [InformationScreen]", output);
		Assert.Contains("CurrentSprite.name = game over", output);
		Assert.Contains("on level was loaded 3 mylevel True", output);
		Assert.Equal(2, output.Split("create player True Dusty(Clone)Local0 (0.0, 1.0, 0.0)").Length - 1);
		Assert.EndsWith("Dusty(Clone)Local0.Player.currentState = Idle\n", output);
	}

	[Fact]
	public void C5_PlayerStartsAtItsSlotsStartPositionWhateverItsCharacter()
	{
		// player 0 takes the third character (Deer, charID 2): it starts at Start0, not Start2 (-4,1,0)
		string output = Host.Run(@"load prefabs.txt
load menu.txt
level mylevel session_stage.txt
run 5
key press Return
wait 2
key press Right
run 2
key press Right
run 2
key press Return
wait 2
key press Return
wait 2
print Network.PlayerManager.playerDataList[0].charID
print Dusty(Clone)Local0");
		Assert.Contains("playerDataList[0].charID = 2", output);
		Assert.Contains("Dusty(Clone)Local0: active=true pos=0,0,0", output);
	}

	[Fact]
	public void C6_MenusLoadByNameAndTheStageByIndexBehindTheLoadingScreen()
	{
		string output = Host.Run(@"load session.txt
print Network/Loading");
		Assert.Contains("on level was loaded 2 SelectionScreen", output);
		Assert.Contains("Waiting .... Loading level mylevel with prefix 2", output);
		int loaded = output.IndexOf("Scene done loading!!!");
		Assert.True(output.IndexOf("on level was loaded 3 mylevel False") < loaded);
		Assert.True(loaded < output.IndexOf("create player True Dusty(Clone)Local0"));
		Assert.Contains("Network/Loading: active=true pos=0,25,0", output);
	}

	[Fact]
	public void C7_CameraFollowsZoomsLocksShakesAndFliesAPath()
	{
		string output = Host.Run(@"load session.txt
load camera.txt
key down D
run 90
key up D
run 30
print MainCamera
print MainCamera.Camera.fieldOfView
key down A
run 60
key up A
run 30
print Dusty(Clone)Local0
print MainCamera
key press LeftArrow
run 9
print MainCamera.CameraController.shakeOffset
key down D
run 170
print MainCamera.CameraController.isEventControlled
print Dusty(Clone)Local0
print MainCamera
wait 2
print PathZone
print MainCamera.CameraController.isEventControlled");
		Assert.Contains("MainCamera: active=true pos=14.21,0,-40", output);
		Assert.Contains("fieldOfView = 30", output);
		Assert.Contains("Dusty(Clone)Local0: active=true pos=5,0,0", output);
		Assert.Contains("MainCamera: active=true pos=14.936,0,-40", output);
		Assert.DoesNotContain("shakeOffset = 0,0,0", output);
		Assert.Contains("isEventControlled = true", output);
		Assert.Contains("MainCamera: active=true pos=35.266,2.301", output);
		Assert.Contains("PathZone: active=false", output);
		Assert.EndsWith("isEventControlled = false\n", output);
		string path = Host.Run(@"load waypoints.txt
run 30
key down D
run 150
print DustyMenu
print MainCamera");
		Assert.Contains("MainCamera: active=true pos=19.026,4.516,-30.969", path);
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
print Network/CustomOneShotAudio.AudioSource.clip
wait 0.4
print Network/CustomOneShotAudio
wait 0.2
print Network/CustomOneShotAudio");
		Assert.Contains("PLAY MUSIC", output);
		Assert.Contains("Network.AudioSource.clip = Blank", output);
		Assert.Contains("Network.AudioSource.isPlaying = true", output);
		Assert.Contains("Grunt.EnemyLite.healthPoint = 25", output);
		Assert.Contains("Network/CustomOneShotAudio: active=true pos=12,10,-40", output);
		Assert.Contains("CustomOneShotAudio.AudioSource.clip = Blank", output);
		Assert.EndsWith("host: print Network/CustomOneShotAudio: no object in Network/CustomOneShotAudio\n", output);
	}

	[Fact]
	public void C8_OneShotLeavesTheProfilesEffectsVolumeToTheListener()
	{
		// the profile's effects volume (0.9) goes to AudioListener.volume at login; the one-shot itself plays at 1
		string data = Host.NewDataFolder();
		Host.Run(@"load menu.txt
run 5
key press Right
run 2
key press Return
run 5
key press Left
run 2
key press Escape
wait 1", data);
		string output = Host.Run(@"load sound.txt
run 30
object Blast Explosion BoxCollider
pos Blast 12 0 0
set Blast.BoxCollider.isTrigger true
set Blast.BoxCollider.size 4,4,4
set Blast.Explosion.attackableTypes [EnemyBodyBox]
run 3
print Network.GameSaveManager.profileList[0].system.sfxVol
print Network/CustomOneShotAudio.AudioSource.volume", data);
		Assert.Contains("sfxVol = 0.9", output);
		Assert.EndsWith("CustomOneShotAudio.AudioSource.volume = 1\n", output);
	}

	[Fact]
	public void C10_SummonFreezesTimeThenStrikesTheEnemiesInRange()
	{
		string output = Host.Run(@"load session.txt
load enemy.txt
load summon.txt
run 2
set Dusty(Clone)Local0.Player.specialAttackUnit 1
key press RightArrow
run 10
print Summoner.Camera.enabled
print Dusty(Clone)Local0.Player.specialAttackUnit
print Grunt.EnemyLite.healthPoint
wait 3
print Grunt.EnemyLite.currentState
print Summoner.Camera.enabled
print Dusty(Clone)Local0.Player.currentState");
		Assert.Contains("Summoner.Camera.enabled = true", output);
		Assert.Contains("specialAttackUnit = 0", output);
		Assert.Contains("Grunt.EnemyLite.healthPoint = 30", output);
		Assert.Contains("Grunt.EnemyLite.currentState = Die", output);
		Assert.Contains("Summoner.Camera.enabled = false", output);
		Assert.EndsWith("Dusty(Clone)Local0.Player.currentState = Idle\n", output);
	}

	[Fact]
	public void C11_PlayerEventsTakeTheControlWalkAndGiveItBack()
	{
		string output = Host.Run(@"load session.txt
load playerevent.txt
key down D
run 40
key up D
run 5
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0.Player.isEventControlled
print _PlayerHudGroup
wait 3
print Dusty(Clone)Local0
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0.Player.isEventControlled
print _PlayerHudGroup");
		Assert.Contains("Dusty(Clone)Local0.Player.currentState = Event", output);
		Assert.Contains("isEventControlled = true", output);
		Assert.Contains("_PlayerHudGroup: active=true pos=0,2,0", output);
		Assert.Contains("Dusty(Clone)Local0: active=true pos=10.", output);
		Assert.Contains("Dusty(Clone)Local0.Player.currentState = Idle", output);
		Assert.Contains("isEventControlled = false", output);
		Assert.EndsWith("_PlayerHudGroup: active=true pos=0,0,0 tag=Untagged components=[Transform]\n", output);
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
	public void C13_CheatsRaiseThePlayersHealthAndKillTheVisibleEnemies()
	{
		string output = Host.Run(@"load session.txt
load enemy.txt
load hack.txt
run 2
key press H
run 2
print Dusty(Clone)Local0.Player.healthPoint
pos Grunt 200 0 0
key press K
run 2
print Grunt.EnemyLite.healthPoint
pos Grunt 12 0 0
key press K
run 60
print Grunt.EnemyLite.currentState");
		Assert.Contains("Attempt to set player health to : 99999", output);
		Assert.Contains("Dusty(Clone)Local0.Player.healthPoint = 99999", output);
		Assert.Contains("Grunt.EnemyLite.healthPoint = 30", output);
		Assert.Contains("Grunt Die!", output);
		Assert.EndsWith("Grunt.EnemyLite.currentState = Die\n", output);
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
}
