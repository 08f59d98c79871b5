/*
 * Runs level scripts through Host.Run and checks the text they print. A script is a
 * newline-separated list of commands such as load, key, run, wait, set, pos, active, object and
 * print. Most tests load session.txt and a level file, hold or tap keys so the player reaches
 * triggers, and print object fields at chosen frames. Many assertions join several printed lines
 * with "\n", so they check the values and also that those prints came out in that order with
 * nothing between them. Coord reads one component of the last printed vector when a test only
 * needs to compare it. L15 does not use a script: it writes an XML file and calls
 * DialogueContainer.Load directly.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LevelTests
{
	// coordinate i of the last "KEY = x,y,z" printed
	static float Coord(string output, string key, int i)
	{
		// LastIndexOf finds the last print of the key, and adding key.Length + 3 skips the key and
		// " = ". The text up to the next newline is the value. For example,
		// "Door/Left.Transform.position = 1,0,3.5\n" with i = 2 yields 3.5.
		string line = output.Substring(output.LastIndexOf(key + " = ") + key.Length + 3).Split('\n')[0];
		// InvariantCulture makes '.' the decimal point whatever the machine's culture is. The
		// components are split on commas, so the printed vector must use commas between its
		// values.
		return float.Parse(line.Split(',')[i], CultureInfo.InvariantCulture);
	}

	[Fact]
	public void L1_EventChainRunsItsEventsInOrderAndHandsOn()
	{
		// The waits of 0.5, 0.6, 0.6 and 1 s sample the chain between its events. If the event
		// durations in events.txt change, a different print will catch each state.
		string output = Host.Run(@"load session.txt
load events.txt
key down D
run 50
key up D
print Game.InGameManager.allowAssignPlayer
print Chain/Cam.CameraEvent.isActivated
wait 0.5
print MainCamera.Camera.fieldOfView
print Gate.BoxCollider.enabled
wait 0.6
print Gate.BoxCollider.enabled
wait 0.6
print Dusty(Clone)Local0.Player.currentState
wait 1
print Dusty(Clone)Local0.Player.currentState
print Gate.BoxCollider.enabled
print Game.InGameManager.allowAssignPlayer");
		// Both values are printed right after the walk that starts the chain, and they must come
		// out as adjacent lines.
		Assert.Contains("allowAssignPlayer = false\nChain/Cam.CameraEvent.isActivated = false\n", output);
		// Half a second in, the camera's field of view and an enabled gate collider are printed
		// together. The gate must read disabled 0.6 s later.
		Assert.Contains("fieldOfView = 120\nGate.BoxCollider.enabled = true\nGate.BoxCollider.enabled = false\n", output);
		Assert.Contains("currentState = Event\n", output);
		// By the last prints the player is back to Idle, the gate is enabled again and players can
		// be assigned again. The chain has handed control back.
		Assert.EndsWith("currentState = Idle\nGate.BoxCollider.enabled = true\nGame.InGameManager.allowAssignPlayer = true\n", output);
	}

	[Fact]
	public void L2_M11_DialoguePagesThenMovieThenFlyingObject()
	{
		// D is held for 50 frames to walk into the cutscene. S and Return are then pressed to step
		// through the dialogue and reach the movie, and Escape closes it.
		string output = Host.Run(@"load session.txt
load cutscenes.txt
key down D
run 50
key up D
run 2
print UI/CutSceneDialogueScreen/Left.tk2dSprite.CurrentSprite.name
print UI/CutSceneDialogueScreen/LeftText/Text.tk2dTextMesh.text
key press S
run 2
print UI/CutSceneDialogueScreen/LeftText/Text.tk2dTextMesh.text
key press Return
run 5
print UI.ScreenManager.screenStack
run 30
print Network.AudioSource.volume
print Dusty(Clone)Local0.Transform.position
key down D
run 20
key up D
print Dusty(Clone)Local0.Transform.position
key press Escape
run 5
print UI.ScreenManager.screenStack
run 100
print Lamp.BoxCollider.enabled
key down D
run 20
print Dusty(Clone)Local0.Transform.position");
		Assert.Contains("CurrentSprite.name = dusty\n", output);
		// The text is compared with its trailing space, so the page text must keep that space
		// exactly.
		Assert.Contains("Text.tk2dTextMesh.text = The river leads \n", output);
		Assert.Contains("Network.AudioSource.volume = 1\n", output);
		Assert.Contains("Text.tk2dTextMesh.text = to the old gate.\n", output);
		// This is printed after Return is pressed, when the video screen is the only screen on the
		// stack.
		Assert.Contains("screenStack = [VideoScreen]\n", output);
		// After Escape the stack is empty, and 100 frames later the Lamp collider is printed right
		// after it as enabled.
		Assert.Contains("screenStack = []\nLamp.BoxCollider.enabled = true\n", output);
		// The regex takes the number before the first comma, which is the x of each of the three
		// position prints, in the order they were printed.
		float[] x = Regex.Matches(output, "Local0.Transform.position = ([-0-9.]+),").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		// The first two x values are taken before and after holding D for 20 frames while the
		// video screen is up. Being equal means that walk moved nothing.
		Assert.Equal(x[0], x[1]);
		// The third x is taken after the screen has closed, so the same walk now moves the player
		// right.
		Assert.True(x[2] > x[1]);
	}

	[Fact]
	public void L3_ElementHitsFillTheCrystalAndTheUnlockTriggerGivesElements()
	{
		// Three LeftArrow presses 30 frames apart hit the crystal. Holding D for 60 frames then
		// carries the player into the unlock trigger, and the waits time the logo and notice.
		string output = Host.Run(@"load session.txt
load elements.txt
run 2
key press LeftArrow
run 30
print Crystal.ElementalEventTrigger.currentEnergy
key press LeftArrow
run 30
key press LeftArrow
run 30
print Crystal.ElementalEventTrigger.isActivated
print Gate.BoxCollider.enabled
key down D
run 60
key up D
print Dusty(Clone)Local0.Player.sdCharacter.elementUnlocked
print Dusty(Clone)Local0.Player.sdCharacter.elementExp
wait 0.8
print Unlock/Logo.SwfexPlayer.currentLabel
print Unlock/Notice
wait 2
print Unlock/Notice");
		// This is the energy printed after the first hit alone.
		Assert.Contains("currentEnergy = 8.5\n", output);
		// After the third hit the crystal reports activated, and the gate collider printed next is
		// disabled.
		Assert.Contains("isActivated = true\nGate.BoxCollider.enabled = false\n", output);
		Assert.Contains("elementUnlocked = 71\n", output);
		Assert.Contains("elementExp = [50; 50; 50; 50]\n", output);
		// The logo label reads Save at 0.8 s, and the notice object is active at that moment.
		Assert.Contains("Logo.SwfexPlayer.currentLabel = Save\nUnlock/Notice: active=true", output);
		// Two seconds later the same notice is inactive.
		Assert.Contains("Unlock/Notice: active=false", output);
	}

	[Fact]
	public void L4_BattleLocksTheCameraSpawnsWavesAndUnlocks()
	{
		// Twelve punches with 25 frames between them, 300 frames in all. Both scripts in this test
		// use this block to fight the arena's grunts.
		string fights = string.Concat(System.Linq.Enumerable.Repeat("key press LeftArrow\nrun 25\n", 12));
		// enemy.txt has to be loaded before battle.txt, which refers to the Grunt.
		string output = Host.Run(@"load session.txt
load enemy.txt
load battle.txt
key down D
run 70
key up D
run 2
print Arena.BattleTrigger.activeContainment
print MainCamera.CameraController.blockLimitMax
run 60
print Grunt(Clone).EnemyLite.containment
" + fights + @"print Arena.BattleTrigger.currentWave
print Arena.BattleTrigger.activeContainment
print MainCamera.CameraController.blockLimitMax
print Exit.BoxCollider.enabled");
		// Two frames after the walk in, the arena's containment is on and the camera's upper block
		// limit is set.
		Assert.Contains("activeContainment = true\nMainCamera.CameraController.blockLimitMax = 40,0\n", output);
		Assert.Contains("Grunt(Clone).EnemyLite.containment = Arena\n", output);
		// This substring is logged when a wave starts its delayed spawn.
		Assert.Contains("Enter delay spawn enemies", output);
		// After the fights the second wave is current, containment is off, the camera limit is
		// back to 0,0 and the Exit collider is disabled.
		Assert.EndsWith("currentWave = 2\nArena.BattleTrigger.activeContainment = false\nMainCamera.CameraController.blockLimitMax = 0,0\nExit.BoxCollider.enabled = false\n", output);
		// a wave that comes 3 s after the one before: the arena stays locked until its grunt dies
		string later = Host.Run(@"load session.txt
load enemy.txt
load battle.txt
set Arena.BattleTrigger.spawnInterval 3
key down D
run 70
key up D
run 240
" + fights + "run 300\n");
		// Splitting on the message gives one more piece than the number of times it appears, so 4
		// means three grunt deaths were logged.
		Assert.Equal(4, later.Split("ENTER ENEMY DEAD").Length);
		// The unlock has to be logged after the last death, not when the last wave starts.
		Assert.True(later.IndexOf("UnlockContainment") > later.LastIndexOf("ENTER ENEMY DEAD"));
	}

	[Fact]
	public void L4_WaveWhoseSpawnersRunOutExactlyStillLeadsToTheNextWave()
	{
		string fights = string.Concat(System.Linq.Enumerable.Repeat("key press LeftArrow\nrun 25\n", 12));
		// perWaveLimit 2 and a first-wave list of four entries that alternate between the two
		// spawners test the case where the spawners run out exactly.
		string output = Host.Run(@"load session.txt
load enemy.txt
load battle.txt
set Arena.BattleTrigger.perWaveLimit 2
set Arena.BattleTrigger.waveList[0].enemyList [@Spawn1;@Spawn2;@Spawn1;@Spawn2]
key down D
run 70
key up D
run 60
" + fights + @"print Arena.BattleTrigger.currentWave");
		// A Length of 3 means the delayed spawn was logged twice.
		Assert.Equal(3, output.Split("Enter delay spawn enemies").Length);
		// Even so, the battle still moves on to the second wave.
		Assert.EndsWith("currentWave = 2\n", output);
	}

	[Fact]
	public void L5_LevelCompleteSavesShowsTheScreenAndLoadsTheNextLevel()
	{
		// The level command is given before levelend.txt is loaded, so there is a level2 for the
		// end trigger to load.
		string output = Host.Run(@"load session.txt
level level2 session_stage.txt
load levelend.txt
key down D
run 50
key up D
run 2
print UI.ScreenManager.screenStack
print UI/InformationScreen/Sprite.tk2dSprite._spriteName
print Dusty(Clone)Local0.Player.rejectInput
wait 1.5
print GlobalValue.currentStageID
print Dusty(Clone)Local0
print End");
		// Two frames after the walk, the information screen is on the stack, showing the
		// level-complete sprite.
		Assert.Contains("screenStack = [InformationScreen]\nUI/InformationScreen/Sprite.tk2dSprite._spriteName = lvl complete\n", output);
		Assert.Contains("Loading level level2", output);
		// After 1.5 s the stage id reads 1 and the player is active at the origin in the newly
		// loaded level.
		Assert.Contains("GlobalValue.currentStageID = 1\nDusty(Clone)Local0: active=true pos=0,0,0", output);
		// This is the text printed for a path that no longer leads to an object, so End is gone
		// once the level has been replaced.
		Assert.EndsWith("no object in End\n", output);
	}

	[Fact]
	public void L6_CheckpointSavesItsIdAndRevivesTheDead()
	{
		// A trigger Blast with overwhelming damage against PlayerBodyBox kills player 1 within 30
		// frames. It is then deactivated so that it cannot hit anyone later.
		string output = Host.Run(@"load session_pair.txt
load checkpoint.txt
object Blast Explosion BoxCollider
pos Blast -2 0 0
set Blast.BoxCollider.isTrigger true
set Blast.BoxCollider.size 1,10,40
set Blast.Explosion.damage 1000
set Blast.Explosion.attackableTypes [PlayerBodyBox]
run 30
active Blast false
print Dusty(Clone)Local1.Player.currentState
print Check1.CheckPointTrigger.id
key down D
run 90
key up D
run 2
print Check0.SwfexPlayer.currentLabel
print GlobalValue.tempLastCheckptID
print Dusty(Clone)Local0.Player.sdStage.checkPtID
wait 1
print Dusty(Clone)Local1
print Dusty(Clone)Local1.Player.currentState
print Dusty(Clone)Local1.Player.healthPoint
print Check0.SwfexPlayer.currentLabel");
		// Player 1 must be dead before the walk, and Check1 carries id 1.
		Assert.Contains("Local1.Player.currentState = Die\nCheck1.CheckPointTrigger.id = 1\n", output);
		// After player 0 walks 90 frames, the session value and the stage save both hold
		// checkpoint 0.
		Assert.Contains("GlobalValue.tempLastCheckptID = 0\nDusty(Clone)Local0.Player.sdStage.checkPtID = 0\n", output);
		// One second later the dead player is active again at 6,0,0.
		Assert.Contains("Dusty(Clone)Local1: active=true pos=6,0,0", output);
		// The revived player is Idle with 50 health, and Check0 has settled on its opened idle
		// label.
		Assert.EndsWith("currentState = Idle\nDusty(Clone)Local1.Player.healthPoint = 50\nCheck0.SwfexPlayer.currentLabel = Opened_Idle\n", output);
	}

	[Fact]
	public void L7_SpawnerTriggerSpawnsWhatItsPlayerCountAllows()
	{
		// Walking 50 frames with D reaches the spawner trigger. The 10 s wait then covers the Drop
		// collider's delay.
		string output = Host.Run(@"load session.txt
load spawners.txt
run 1
print CrateA.MeshRenderer.enabled
key down D
run 50
key up D
print Crate(Clone)
print CrateB.Spawner.spawned
print Drop.BoxCollider.enabled
wait 10
print Drop.BoxCollider.enabled");
		// CrateA's renderer is already off one frame after loading, before any trigger has fired.
		Assert.Contains("CrateA.MeshRenderer.enabled = false\n", output);
		// A spawned clone appears at 12,3,0.
		Assert.Contains("Crate(Clone): active=true pos=12,3,0", output);
		// CrateB has not spawned with this session's single player. The Drop collider is disabled
		// at first and enabled after the wait.
		Assert.EndsWith("CrateB.Spawner.spawned = false\nDrop.BoxCollider.enabled = false\nDrop.BoxCollider.enabled = true\n", output);
	}

	[Fact]
	public void L8_DoorsAndPlatformsMoveAsTheirCodeSays()
	{
		// D is held from the start, so every print falls at a fixed total frame count: 60, 140,
		// 200, 250, 260, 263 and 320.
		string output = Host.Run(@"load session.txt
load platforms.txt
key down D
run 60
print Door/Left.Transform.position
print Dusty(Clone)Local0.Transform.position
print Dusty(Clone)Local0.CharacterMotor.movement.collisionFlags
run 80
print Lift.Transform.position
print Rider.Transform.position
print Lift/Wheel.Transform.eulerAngles
print Pendulum.Transform.eulerAngles
run 60
print Trap.BoxCollider.enabled
run 50
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentLabel
run 10
print Crumble/Slab.Rigidbody.useGravity
key up D
key press Space
run 3
print Edge.BoxCollider.enabled
run 57
print Trap.BoxCollider.enabled
print Lift.Transform.position
print Rider.Transform.position
print Lift/Wheel.Transform.eulerAngles
print Door");
		// Component 2 is z. The door's left half has moved beyond 2 on it by frame 60.
		Assert.True(Coord(output, "Door/Left.Transform.position", 2) > 2);
		// The player is stopped at x 6.5 against a side while standing on the ground.
		Assert.Contains("Local0.Transform.position = 6.5,0,0\nDusty(Clone)Local0.CharacterMotor.movement.collisionFlags = Sides, Below\n", output);
		// These values are sampled at frame 140. The rider stays 3 units above the lift in y.
		Assert.Contains("Lift.Transform.position = 99.673,9.673,0\nRider.Transform.position = 99.673,12.673,0\nLift/Wheel.Transform.eulerAngles = 0,0,220\nPendulum.Transform.eulerAngles = 0,0,340.134\nTrap.BoxCollider.enabled = false\n", output);
		// The edge balance label, the crumbling slab's gravity and the Edge collider disabled
		// after the jump must come out in this order.
		Assert.Contains("currentLabel = Lost_Balance\nCrumble/Slab.Rigidbody.useGravity = true\nEdge.BoxCollider.enabled = false\n", output);
		// At frame 320 the trap is back on, and the lift and rider have moved down and left
		// together, still 3 units apart.
		Assert.Contains("Trap.BoxCollider.enabled = true\nLift.Transform.position = 92.206,2.206,0\nRider.Transform.position = 92.206,5.206,0\nLift/Wheel.Transform.eulerAngles = 0,0,324\n", output);
		// The door object is gone by the end of the run.
		Assert.EndsWith("no object in Door\n", output);
		// a lift of constant height arrives at its waypoint and turns back
		string flat = Host.Run(@"load session.txt
load platforms.txt
set Lift.MovingPlatformSetting.isPlatformHeightConstant true
run 600
print Lift.Transform.position");
		// After 600 frames the constant-height lift sits at y 0 and x 91.24.
		Assert.Contains("Lift.Transform.position = 91.24,0,0", flat);
	}

	[Fact]
	public void L9_ExplosionSpikesPistonHurtAndSuctionPulls()
	{
		// Spikes, Press and Vortex are turned off at the start so that Blast alone hits the first
		// walk. Each hazard is then moved under the player and sized before it is switched on.
		string output = Host.Run(@"load session.txt
load hazards.txt
active Spikes false
active Press false
active Vortex false
key down D
run 45
key up D
run 2
print Dusty(Clone)Local0.Player.healthPoint
print Dusty(Clone)Local0.Player.currentState
active Blast false
pos Spikes 4 -1 0
set Spikes.BoxCollider.size 8,2,40
active Spikes true
run 60
print Dusty(Clone)Local0.Player.healthPoint
active Spikes false
pos Press 4 0 0
set Press.BoxCollider.size 8,2,40
active Press true
run 70
print Dusty(Clone)Local0.Player.healthPoint
print MainCamera.CameraController.shakeOffset
active Press false
print Dusty(Clone)Local0.Transform.position
pos Vortex 20 0 0
active Vortex true
run 60
print Dusty(Clone)Local0.CharacterMotor.externalForce
print Dusty(Clone)Local0.Transform.position");
		// The blast alone takes the player to 30 and puts it in the Damaged state.
		Assert.Contains("healthPoint = 30\nDusty(Clone)Local0.Player.currentState = Damaged\n", output);
		// The spikes then take it to 25, and the press to 15.
		Assert.Contains("healthPoint = 25\n", output);
		// The press also leaves a camera shake offset. The assertion fixes its exact value.
		Assert.Contains("healthPoint = 15\nMainCamera.CameraController.shakeOffset = -0.133,-0.224,-0.17\n", output);
		Assert.Contains("externalForce = 4,-4,0\n", output);
		// There are two position prints: one after the press and one after 60 frames with the
		// Vortex at x 20.
		float[] x = Regex.Matches(output, "Local0.Transform.position = ([-0-9.]+),").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		// The suction must have moved the player more than 2 units to the right.
		Assert.True(x[1] > x[0] + 2);
	}

	[Fact]
	public void L10_TutorialPromptAndCaveLight()
	{
		// The first color print is at frame 62 and the second after 40 more frames of walking.
		string output = Host.Run(@"load session.txt
load ambient.txt
run 2
print Hint/Text.tk2dTextMesh.text
run 60
print Hint/Text.tk2dTextMesh.color
key down D
run 40
print Hint/Text.tk2dTextMesh.color
print RenderSettings.ambientLight
run 100
print RenderSettings.ambientLight
run 100
print RenderSettings.ambientLight");
		Assert.Contains("Hint/Text.tk2dTextMesh.text = Press Space to jump\nHint/Text.tk2dTextMesh.color = 1,1,1,1\n", output);
		// Component 3 is alpha. The hint has started to fade once the player walks.
		Assert.True(Coord(output, "Hint/Text.tk2dTextMesh.color", 3) < 1);
		// The first ambient print comes after the 40-frame walk.
		Assert.Contains("ambientLight = 0.2,0.2,0.2,1\n", output);
		// The regex captures the red component of each of the three ambient prints.
		float[] red = Regex.Matches(output, "ambientLight = ([0-9.]+),").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		// Red rises above 0.4 after 100 more frames, then falls by the third print.
		Assert.True(red[1] > 0.4f && red[2] < red[1]);
		// a line on the support key names it
		string support = Host.Run(@"load session.txt
load ambient.txt
set Hint.TutorialTrigger.buttons [Support1]
set Hint.TutorialTrigger.strings [to call a supporter]
run 2
print Hint/Text.tk2dTextMesh.text");
		// The key name in the hint comes from the Support1 button's key, followed by the
		// configured string.
		Assert.Contains("text = Press Q to call a supporter\n", support);
	}

	[Fact]
	public void L11_C9_M13_ChestOrbsComeFromThePoolGiveExperienceAndTheNoticeShows()
	{
		// The orb is printed before anything runs, to show that the pool holds it inactive and
		// parked far away.
		string output = Host.Run(@"load session.txt
load chest.txt
print PoolHolder/OrbPrefab(Clone)
key down D
run 45
key up D
run 5
key press LeftArrow
run 2
print Chest.SwfexPlayer.currentLabel
run 200
print Dusty(Clone)Local0.Player.sdCharacter.experiencePt
print UI.ScreenManager.screenStack
print UI/TreasureNotice/Info/treasuredesc.tk2dTextMesh.text
print Dusty(Clone)Local0.Player.sdStage.chestCollection
print PoolHolder/OrbPrefab(Clone)
key press Return
run 2
print UI.ScreenManager.screenStack");
		// This is the pooled, inactive orb's parked position.
		Assert.Contains("PoolHolder/OrbPrefab(Clone): active=false pos=10000,10000,10000", output);
		Assert.Contains("Chest.SwfexPlayer.currentLabel = Open\n", output);
		// After 200 frames the orbs have given 30 experience, and the treasure notice is up with
		// its description text.
		Assert.Contains("experiencePt = 30\nUI.ScreenManager.screenStack = [TreasureNotice]\nUI/TreasureNotice/Info/treasuredesc.tk2dTextMesh.text = orb obtained Obtained\n", output);
		Assert.Contains("chestCollection = 1\n", output);
		// Return closes the notice and empties the screen stack.
		Assert.EndsWith("UI.ScreenManager.screenStack = []\n", output);
	}

	[Fact]
	public void L11_HealthChestCountsOnceAndShowsOneToThreeOrbs()
	{
		// A chest of type Health is opened by the LeftArrow press, and the wait of 2 s covers its
		// notice. maxChars is raised so the whole description fits in the text mesh.
		string output = Host.Run(@"load session.txt
load chest.txt
set Chest.TreasureChest.type Health
set UI/TreasureNotice/Info/orbdesc.tk2dTextMesh.maxChars 40
key down D
run 45
key up D
run 5
key press LeftArrow
wait 2
print Dusty(Clone)Local0.Player.sdCharacter.healthCollectCount
print UI/TreasureNotice/Info/orbui1
print UI/TreasureNotice/Info/orbui2
print UI/TreasureNotice/Info/orbdesc.tk2dTextMesh.text");
		// One health chest counts once, and only the first orb icon is shown.
		Assert.Contains("healthCollectCount = 1\nUI/TreasureNotice/Info/orbui1: active=true", output);
		Assert.Contains("orbui2: active=false", output);
		// The description names how many health orbs are left to collect.
		Assert.EndsWith("orbdesc.tk2dTextMesh.text = Only 2 Health Orb to collect!\n", output);
	}

	[Fact]
	public void L11_OrbsReachTheSecondPlayerWhileTheFirstIsDead()
	{
		// The chest is moved behind the start. Blast at x 8 kills player 0 as it walks right, and
		// Blast is then turned off.
		string output = Host.Run(@"load session_pair.txt
load chest.txt
pos Chest -2 0 0
object Blast Explosion BoxCollider
pos Blast 8 0 0
set Blast.BoxCollider.isTrigger true
set Blast.BoxCollider.size 2,10,40
set Blast.Explosion.damage 1000
set Blast.Explosion.attackableTypes [PlayerBodyBox]
key down D
run 60
key up D
active Blast false
button 1 BUTTON_U down
run 2
button 1 BUTTON_U up
run 200
print Dusty(Clone)Local0.Player.isDead
print Dusty(Clone)Local1.Player.sdCharacter.experiencePt");
		// The orbs must not throw while their first target is dead.
		Assert.DoesNotContain("Exception", output);
		// Player 0 is still dead, and player 1, who opened the chest with BUTTON_U, gets the 30
		// experience.
		Assert.EndsWith("isDead = true\nDusty(Clone)Local1.Player.sdCharacter.experiencePt = 30\n", output);
	}

	[Fact]
	public void L15_DialogueContainerLoadsItsXml()
	{
		string file = Path.Combine(Host.NewDataFolder(), "dialogue.xml");
		// The first dialogue has a name, a timeSinceStart and left-side fields. The second has
		// only right-side fields.
		File.WriteAllText(file, @"<DialogueCollection><Dialogues>
<Dialogue name=""intro""><timeSinceStart>2</timeSinceStart><characterLeftName>dusty</characterLeftName><portraitLeftMessage>Hi</portraitLeftMessage></Dialogue>
<Dialogue name=""reply""><characterRightName>darg</characterRightName><portraitRightMessage>Go</portraitRightMessage></Dialogue>
</Dialogues></DialogueCollection>");
		DialogueContainer c = DialogueContainer.Load(file);
		// The dialogues load in document order, so index 0 is "intro".
		Assert.Equal(2, c.dialogues.Count);
		Assert.Equal("intro", c.dialogues[0].Name);
		// timeSinceStart is read as a number from its element text.
		Assert.Equal(2, c.dialogues[0].timeSinceStart);
		Assert.Equal("Hi", c.dialogues[0].portraitLeftMessage);
		Assert.Equal("darg", c.dialogues[1].characterRightName);
	}
}
