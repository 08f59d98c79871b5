/*
 * Tests the menu screens, the in-game pause, the HUD, the upgrade screen and the debug overlay.
 * Most tests pass a script to Host.Run in a child process and check its printed output. The tests
 * that must open a screen no command reaches use Host.RunHere instead, where Open runs as an
 * Action between two command chunks in this same process. Saved profile files are checked in one
 * of two ways. Either the test creates the data folder and passes it to Run, or it reads the
 * GAME_DATA variable that RunHere has just set in this process.
 */
using System;
using System.IO;
using Xunit;

// Menus and screens (M1-M19) on the menu rig (host/scenes/menu.txt): the main menu comes up in "loader".
public class MenuTests
{
	// The host's commands run in this process, with calls between them for what no command or scene reaches:
	// opening the screens nothing in the code opens, and what a Player would send the in-game screens.
	static void Open(int playerID, string screen)
	{
		// Activates the named screen for playerID on the ScreenManager instance. This only reaches
		// the loaded scene when passed to RunHere, because Run's scene lives in another process.
		ScreenManager.GetInstance().ScreenActivate(playerID, screen, true);
	}

	static void Log(string text)
	{
		UnityEngine.Debug.Log(text);
	}

	// Right x2 (arrow, then WASD) selects "Profiles" on the main menu; with a fresh save folder ProfileScreen has
	// created and loaded "ffseven" by itself.
	const string ToProfiles = @"load menu.txt
run 5
key press Right
run 2
key press D
run 2
key press Return
run 5
";

	[Fact]
	public void M1_KeysMoveTheSelectorAndPushAndPopScreens()
	{
		// D moves the main-menu selector like Right, and Return pushes the selected Options
		// screen. Escape with a one-second wait pops it again.
		string output = Host.Run(@"load menu.txt
run 5
print UI.ScreenManager.screenStack
key press D
run 2
print UI/MainMenuScreen/Selector.tk2dSelector.highlightedObject
key press Return
run 5
print UI.ScreenManager.screenStack
key press Down
run 2
print UI/OptionScreen/Selector0.tk2dSelector.highlightedObject
key press Escape
wait 1
print UI.ScreenManager.screenStack");
		Assert.Contains("UI.ScreenManager.screenStack = [MainMenuScreen]\n", output);
		Assert.Contains("highlightedObject = Options", output);
		// The stack lists screens bottom first, so OptionScreen is on top of the main menu.
		Assert.Contains("UI.ScreenManager.screenStack = [MainMenuScreen; OptionScreen]", output);
		Assert.Contains("Selector0.tk2dSelector.highlightedObject = Bgm", output);
		Assert.EndsWith("UI.ScreenManager.screenStack = [MainMenuScreen]\n", output);
	}

	[Fact]
	public void M2_MessageBoxWarningAcceptsOnOk()
	{
		// From the profile screen, the first Return opens the create screen and the second submits
		// an empty name, which brings up a warning box.
		string output = Host.Run(ToProfiles + @"key press Return
run 5
key press Return
run 5
print UI/MessageBox/Description.tk2dTextMesh.text
print UI/MessageBox/Selector0.tk2dSelector.highlightedObject
print UI.ScreenManager.mbExist
key press Return
wait 1
print UI.ScreenManager.mbExist
print UI.ScreenManager.screenStack");
		Assert.Contains("Description.tk2dTextMesh.text = Empty name is not allowed", output);
		// The warning's selector starts on Ok, so the next Return accepts it.
		Assert.Contains("highlightedObject = Ok", output);
		Assert.Contains("mbExist = true", output);
		Assert.Contains("mbExist = false", output);
		// Accepting the box returns to the profile screen, with the main menu still beneath it.
		Assert.EndsWith("screenStack = [MainMenuScreen; ProfileScreen]\n", output);
	}

	[Fact]
	public void M3_ProfileCreatedWithNameChecksSelectedAndDeleted()
	{
		// RunHere is needed because the final step opens ProfileCreateScreen directly. The script
		// creates "al", retries the same name, tries a name with '-', selects "al", then deletes
		// it.
		string output = Host.RunHere(ToProfiles + @"key press Delete
run 5
print UI.ScreenManager.mbExist
key press Return
run 5
key press A
run 2
key press L
run 2
key press Return
run 5
print UI/ProfileScreen.tk2dUIToggleButtonGroup.toggleBtns[1].descriptionTextMesh.text
key press Return
run 5
key press Return
run 5
print UI/MessageBox/Description.tk2dTextMesh.text
key press Escape
wait 1
key press Return
run 5
key press Minus
run 2
key press Return
run 5
print UI/MessageBox/Description.tk2dTextMesh.text
key press Return
wait 1
key press Down
run 2
key press Return
run 5
key press Return
run 5
print UI/MainMenuScreen/ProfileName.tk2dTextMesh.text
key press Return
run 5
key press Return
run 5
key press Right
run 2
key press Return
run 5
print UI/MessageBox/Description.tk2dTextMesh.text
key press Left
run 2
key press Return
wait 1
print UI/ProfileScreen.tk2dUIToggleButtonGroup.toggleBtns
key press Escape
wait 1", (System.Action)(() => Open(0, "ProfileCreateScreen")), @"run 2
key press B
run 2
key press O
run 2
key press Return
run 5
print UI.ScreenManager.screenStack");
		// Delete on the Create row (no profile) asks nothing
		Assert.Contains("UI.ScreenManager.mbExist = false\n", output);
		Assert.Contains("toggleBtns[1].descriptionTextMesh.text = al", output);
		// Creating a second profile with an existing name is refused with this message.
		Assert.Contains("Profile al already exist!", output);
		// A '-' in the name is rejected as an invalid character.
		Assert.Contains("Invalid character: -", output);
		Assert.Contains("Current Profile: al", output);
		Assert.Contains("Deleting al...", output);
		// After the deletion the profile list holds the Create row and one clone row.
		Assert.Contains("toggleBtns = [Create; Create(Clone)]\n", output);
		// The directly opened create screen saves "bo" from the B and O key presses.
		Assert.Contains("profilename : bo\n", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
		// RunHere set GAME_DATA in this process, so this reads the same folder the profiles were
		// saved to.
		string profiles = Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA"), "profiles");
		// The created profile has a file and the deleted one has none.
		Assert.True(File.Exists(Path.Combine(profiles, "bo.txt")) && !File.Exists(Path.Combine(profiles, "al.txt")));
	}

	[Fact]
	public void M4_OptionsVolumesResolutionFullscreenSavedToTheProfile()
	{
		// The test creates the folder itself so it can read the saved profile after the child
		// process exits.
		string data = Host.NewDataFolder();
		string output = Host.Run(@"load menu.txt
run 5
key press Right
run 2
key press Return
run 5
key press Escape
wait 1
print Network.GameSaveManager.profileList[0].system.resolution
key press Return
run 5
key press Left
run 2
key press Down
run 2
key press Down
run 2
key press Right
run 2
key press Down
run 2
key press Return
wait 1
key press Down
run 2
key press Left
run 2
key press Escape
wait 1
print UI.ScreenManager.screenStack", data);
		// The freshly created profile starts at 1280,720.
		Assert.Contains("system.resolution = 1280,720\n", output);
		// The resolution change is applied through a logged "set resolution" call.
		Assert.Contains("set resolution 1920 1080", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
		// Each saved setting is a tab-separated line of name, type and value.
		string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(data, "profiles", "ffseven.txt"));
		Assert.Contains("sfxVol\tfloat\t0.9", saved);
		Assert.Contains("resolution\tvector2\t1920%3B1080", saved);
		Assert.Contains("fullScreen\tbool\ttrue", saved);
	}

	[Fact]
	public void M5_MainMenuSocialLinkAndQuitThroughTheMessageBox()
	{
		// Clicking the social button logs an Application.OpenURL call. Escape on the bare main
		// menu then opens the exit message box, where Left and Return confirm.
		string output = Host.Run(@"load menu.txt
run 5
click UI/MainMenuScreen/Facebook
key press Escape
run 3
print UI.ScreenManager.screenStack
print UI/MessageBox/TitleExitGame
key press Left
run 2
key press Return
wait 1
print UI.ScreenManager.screenStack");
		Assert.Contains("Application.OpenURL https://www.facebook.com/examplegamespage", output);
		Assert.Contains("screenStack = [MainMenuScreen; MessageBox]", output);
		Assert.Contains("TitleExitGame: active=true", output);
		// Application.Quit must be the last line printed.
		Assert.EndsWith("Application.Quit\n", output);
	}

	[Fact]
	public void M6_CreditsOpenAndCloseOnCancel()
	{
		string output = Host.Run(@"load menu.txt
run 5
click UI/MainMenuScreen/Credits
run 2
print UI.ScreenManager.screenStack
key press Escape
wait 1
print UI.ScreenManager.screenStack");
		Assert.Contains("screenStack = [MainMenuScreen; CreditsScreen]", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
	}

	[Fact]
	public void M7_IdleMainMenuPlaysTheVideoToItsEndOrUntilCancel()
	{
		// After 15.5 idle seconds the video screen is open. One second later, a further 15 idle
		// seconds, and an Escape, it is printed again.
		string output = Host.Run(@"load menu.txt
run 5
wait 15.5
print UI.ScreenManager.screenStack
print Network.AudioSource.volume
wait 1
print UI.ScreenManager.screenStack
print Network.AudioSource.volume
wait 15
key press Escape
run 3
print UI.ScreenManager.screenStack
print Network.AudioSource.volume");
		// While the video plays, the menu audio volume is 0.
		Assert.Contains("screenStack = [MainMenuScreen; VideoScreen]\nNetwork.AudioSource.volume = 0\n", output);
		// closed at the movie's end, then on Cancel
		Assert.Equal(2, output.Split("screenStack = [MainMenuScreen]\nNetwork.AudioSource.volume = 1\n").Length - 1);
		Assert.EndsWith("screenStack = [MainMenuScreen]\nNetwork.AudioSource.volume = 1\n", output);
	}

	// The keyboard starts the game (player 0) and OUYA pad 1 joins it (player 1) on the character select.
	const string PadJoins = @"load menu.txt
run 5
key press Return
wait 2
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 1
";

	[Fact]
	public void M9_CharacterSelectTwoPlayersThenStageSelect()
	{
		// The keyboard player presses Right twice and confirms. The pad then presses D-pad right
		// twice and confirms with BUTTON_O, which leads to stage select.
		string output = Host.Run(PadJoins + @"key press Right
run 2
key press Right
run 2
key press Return
wait 1
button 1 BUTTON_DPAD_RIGHT down
run 1
button 1 BUTTON_DPAD_RIGHT up
run 2
button 1 BUTTON_DPAD_RIGHT down
run 1
button 1 BUTTON_DPAD_RIGHT up
run 2
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 2
print UI.ScreenManager.screenStack
print Network.PlayerManager.playerDataList");
		Assert.Contains("Network ? True Server CharacterSelectScreen activate? True", output);
		Assert.Contains("screenStack = [CharacterSelectScreen; StageSelectScreen]", output);
		// The keyboard player has joystickID -1 and charID 2, and both players carry the profile
		// name.
		Assert.Contains("{controlType=Control_Keyboard playerID=0 charID=2 joystickID=-1 networkPlayer=0 playerObject=null profileName=ffseven isOccupied=true", output);
		Assert.Contains("{controlType=Control_Joystick playerID=1 charID=0 joystickID=1 networkPlayer=0 playerObject=null profileName=ffseven isOccupied=true", output);
		// a keyboard joins (Shift+1) a game a pad started
		string join = Host.Run(@"load menu.txt
run 5
button 1 BUTTON_O down
run 1
button 1 BUTTON_O up
wait 2
key down LeftShift
key press Alpha1
key up LeftShift
run 2
print Network.PlayerManager.playerDataList[1]");
		// The joining keyboard has no character chosen (charID -1) and an empty profile name.
		Assert.Contains("{controlType=Control_Keyboard playerID=1 charID=-1 joystickID=-1 networkPlayer=0 playerObject=null profileName= isOccupied=true", join);
		// a pad that joined leaves again on Cancel
		string leave = Host.Run(PadJoins + @"button 1 BUTTON_A down
run 1
button 1 BUTTON_A up
run 2
print Network.PlayerManager.playerDataList[1]");
		Assert.DoesNotContain("Exception", leave);
		// The freed slot reads Control_None with playerID -1.
		Assert.Contains("playerDataList[1] = {controlType=Control_None playerID=-1", leave);
	}

	[Fact]
	public void M10_StageMovieThenTheStageLoads()
	{
		string data = Host.NewDataFolder();
		// An empty .ogv file in the data folder's Movies folder is enough for the stage list to
		// show "mylevel" and for a movie screen to open.
		string movies = System.IO.Path.Combine(data, "Data", "Streaming Assets", "Movies");
		System.IO.Directory.CreateDirectory(movies);
		System.IO.File.WriteAllText(System.IO.Path.Combine(movies, "mylevel.ogv"), "");
		string output = Host.Run(@"load menu.txt
run 5
key press Return
wait 2
key press Return
wait 2
print UI/StageSelectScreen/Stage0/Text.tk2dTextMesh.text
key press Return
run 30
print UI.ScreenManager.screenStack
wait 2
print UI.ScreenManager.screenStack
print Game", data);
		Assert.Contains("Stage0/Text.tk2dTextMesh.text = mylevel", output);
		Assert.Contains("screenStack = [CharacterSelectScreen; StageSelectScreen; VideoScreen]", output);
		// The loaded level is reported with number 3 and the name mylevel.
		Assert.Contains("on level was loaded 3 mylevel", output);
		// Once the stage has loaded, the stack is empty and the Game object is active.
		Assert.Contains("screenStack = []\nGame: active=true", output);
	}

	[Fact]
	public void M12_LevelCompleteShowsTheInformationScreenThenTheMainMenu()
	{
		// Moving Walker to x = 20 on the menu-to-level rig reaches the level end within 5 frames.
		string output = Host.Run(@"load menu_tolevel.txt
pos Walker 20 0 0
run 5
print UI.ScreenManager.screenStack
print UI/InformationScreen/Sprite.tk2dSprite.CurrentSprite.name
print UI/InformationScreen/Sprite.tk2dSprite.scale
wait 3
print UI.ScreenManager.screenStack");
		Assert.Contains("screenStack = [InformationScreen]", output);
		Assert.Contains("CurrentSprite.name = lvl complete", output);
		// The sprite's scale is compared exactly as printed.
		Assert.Contains("tk2dSprite.scale = 10.01,10.01,1", output);
		// Three seconds later the information screen has given way to the main menu.
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
	}

	[Fact]
	public void M18_LoadingBarFillsWhileTheStageLoads()
	{
		// 19 frames after the stage is chosen, eight single frames each print the loading bar's
		// material properties.
		string output = Host.Run(@"load menu.txt
run 5
key press Return
wait 2
key press Return
wait 2
key press Return
run 19
" + string.Concat(System.Linq.Enumerable.Repeat(@"run 1
print Network/Loading/Bar.MeshRenderer.material.props
", 8)) + @"wait 1
print Network/Loading/Bar.MeshRenderer.material.props
print Network/Loading/BarEnd.SpriteRenderer.enabled");
		// Consecutive samples go from _Cutoff 1 to 0.39999998, the float nearest 0.4 as printed,
		// so the bar fills as _Cutoff falls.
		Assert.Contains("props = [[_Cutoff, 1]]\nNetwork/Loading/Bar.MeshRenderer.material.props = [[_Cutoff, 0.39999998]]", output);
		// After one more second _Cutoff is 0 and the bar's end sprite is shown.
		Assert.EndsWith("props = [[_Cutoff, 0]]\nNetwork/Loading/BarEnd.SpriteRenderer.enabled = true\n", output);
	}

	[Fact]
	public void M15_KeyboardRebindCapturedAndSaved()
	{
		// Both rebinding screens are opened with Open between chunks. On each screen, Return
		// starts capturing, the next key or pad button becomes the new binding, and Escape closes
		// the screen.
		string output = Host.RunHere(@"load menu.txt
run 5", (System.Action)(() => Open(0, "KeyboardScreen")), @"run 2
print UI/KeyboardScreen/Left/Text.tk2dTextMesh.text
key press Return
wait 1
key press J
wait 1
print UI/KeyboardScreen/Left/Text.tk2dTextMesh.text
key press Escape
wait 2
print UI.ScreenManager.screenStack", (System.Action)(() => Open(0, "JoystickScreen")), @"run 2
print UI/JoystickScreen/Attack0/Text.tk2dTextMesh.text
key press Return
wait 1
button 1 BUTTON_Y down
run 1
button 1 BUTTON_Y up
wait 1
print UI/JoystickScreen/Attack0/Text.tk2dTextMesh.text
key press Escape
wait 2
print UI.ScreenManager.screenStack");
		// The Left binding starts as A and becomes J.
		Assert.Contains("Left/Text.tk2dTextMesh.text = A\n", output);
		Assert.Contains("Left/Text.tk2dTextMesh.text = J\n", output);
		// The pad's Attack0 binding starts as U and becomes Y.
		Assert.Contains("Attack0/Text.tk2dTextMesh.text = U\n", output);
		Assert.Contains("Attack0/Text.tk2dTextMesh.text = Y\n", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
		// The bindings are saved to the profile as integer codes, not as the letters shown on
		// screen.
		string saved = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA"), "profiles", "ffseven.txt"));
		Assert.Contains("keyLeft\tint\t106", saved);
		Assert.Contains("joyAttack0\tint\t100", saved);
	}

	[Fact]
	public void M16_LobbyListsNoHostsAndCannotConnect()
	{
		// The lobby is opened directly. After 1.5 s every host row, from Host0 to Host7, still
		// reads empty.
		string output = Host.RunHere(@"load menu.txt
run 5", (System.Action)(() => Open(0, "LobbyScreen")), @"wait 1.5
print UI/LobbyScreen/Host0/Text.tk2dTextMesh.text
print UI/LobbyScreen/Host7/Text.tk2dTextMesh.text
key press Return
run 3
key press Escape
run 5
print UI.ScreenManager.screenStack");
		Assert.Contains("Host0/Text.tk2dTextMesh.text = --Empty--", output);
		Assert.Contains("Host7/Text.tk2dTextMesh.text = --Empty--", output);
		// Return on an empty row logs a warning that room 0 has no connection.
		Assert.Contains("Warning: No connection for room 0", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
	}

	[Fact]
	public void M8_PauseStopsTimeOpensOptionsAndExitsToTheMenu()
	{
		// Escape in a running session pauses the game. Down and Return open options above the
		// pause screen, and two Escapes close both. A second pause then reaches exit-stage, where
		// Left and Return leave the level.
		string output = Host.Run(@"load session.txt
key press Escape
run 3
print Dusty(Clone)Local0.Player.isPause
key press Down
run 3
key press Return
wait 1
print UI.ScreenManager.screenStack
key press Escape
wait 1
key press Escape
wait 1
print UI.ScreenManager.screenStack
print Dusty(Clone)Local0.Player.isPause
key press Escape
run 3
key press Down
run 3
key press Down
run 3
key press Return
wait 1
print UI/MessageBox/TitleExitStage
key press Left
run 3
key press Return
wait 2
print UI.ScreenManager.screenStack");
		Assert.Contains("Player.isPause = true\n", output);
		Assert.Contains("screenStack = [PauseScreen; OptionScreen]", output);
		// Closing both screens empties the stack and unpauses the player.
		Assert.Contains("screenStack = []\nDusty(Clone)Local0.Player.isPause = false\n", output);
		Assert.Contains("TitleExitStage: active=true", output);
		// Leaving the stage logs a disconnect and ends on the main menu.
		Assert.Contains("NetworkLevelLoad: Disconnected from server!", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
	}

	[Fact]
	public void M17_HudShowsThePlayersValues()
	{
		// Every path below is under the first HUD clone in the player HUD group.
		const string Hud = "_PlayerHudGroup/HudPrefab(Clone)/";
		// Builds one "print" line per HUD field after loading the session, with no frames run in
		// between.
		string output = Host.Run("load session.txt\n" + string.Join("\n", Array.ConvertAll(new[] { "Portrait.tk2dSprite.CurrentSprite.name",
			"ProfileText.tk2dTextMesh.text", "Health.tk2dSlicedSprite.dimensions", "Health/Fill.tk2dSlicedSprite.dimensions",
			"Support0.tk2dUIProgressBar.Value", "ElementFrameSwf.SwfexPlayer.currentLabel" }, f => "print " + Hud + f)));
		Assert.Contains("Portrait.tk2dSprite.CurrentSprite.name = hud_portraitDusty", output);
		// The profile label is two lines, with the name on the second.
		Assert.Contains("ProfileText.tk2dTextMesh.text = Profile:\nffseven", output);
		Assert.Contains("Health.tk2dSlicedSprite.dimensions = 25,50\n", output);
		Assert.Contains("Health/Fill.tk2dSlicedSprite.dimensions = 25,50\n", output);
		// The support bar's value is compared as printed.
		Assert.Contains("Support0.tk2dUIProgressBar.Value = 0.089\n", output);
		Assert.Contains("ElementFrameSwf.SwfexPlayer.currentLabel = ice\n", output);
	}

	[Fact]
	public void M14_UpgradeSpendsTheXpPoolIntoLevels()
	{
		// The upgrade screen is opened over the loaded session. Return is held for 70 frames to
		// spend experience on the character, then held for 30 frames on the selection reached with
		// Left.
		string output = Host.RunHere(@"load session.txt", (System.Action)(() => Open(0, "UpgradeScreen")), @"run 2
print UI/UpgradeScreen/Char0/LvlTxtMesh.tk2dTextMesh.text
print UI/UpgradeScreen/Ice/lock
key down Return
run 70
key up Return
run 2
print UI/UpgradeScreen/Char0/LvlTxtMesh.tk2dTextMesh.text
print UI/UpgradeScreen/XpText.tk2dTextMesh.text
key press Left
wait 1
key down Return
run 30
key up Return
run 2
print Network.PlayerManager.playerDataList[0].playerObject.testSdCharacter
key press Escape
run 3
print UI.ScreenManager.screenStack");
		// The character starts at level 1 with the Ice upgrade locked.
		Assert.Contains("Char0/LvlTxtMesh.tk2dTextMesh.text = level 1\n", output);
		Assert.Contains("Ice/lock: active=true", output);
		Assert.Contains("Char0/LvlTxtMesh.tk2dTextMesh.text = level 2\n", output);
		Assert.Contains("XpText.tk2dTextMesh.text = Current Level 8992\n", output);
		// Spending leaves the character at level 2 with no experience left.
		Assert.Contains("testSdCharacter = {characterlevel=2 experiencePt=0 ", output);
		// The second hold feeds the supporter entries.
		Assert.Contains("supporterExp=[481; 1]", output);
		// Escape closes the screen, leaving an empty stack, because no menu lies beneath it in a
		// session.
		Assert.EndsWith("screenStack = []\n", output);
	}

	[Fact]
	public void M19_DebugOverlayAppliesItsTimeScale()
	{
		// No scene is loaded. The overlay object is created with both components, and its time
		// scale is set before 3 frames run.
		string output = Host.Run(@"object Overlay DebugScript WebTestDebugGUI
set Overlay.DebugScript.debugOn true
set Overlay.DebugScript.timeScale 0.5
run 3
print Overlay.DebugScript.fps");
		// Assert.Equal requires the fps line to be the only output of the script.
		Assert.Equal("Overlay.DebugScript.fps = 120\n", output);
	}
}
