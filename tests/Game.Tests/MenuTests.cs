using Xunit;

// Menus and screens (M1-M19) on the menu rig (host/scenes/menu.txt): the main menu comes up in "loader".
public class MenuTests
{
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
		Assert.Contains("UI.ScreenManager.screenStack = [MainMenuScreen; OptionScreen]", output);
		Assert.Contains("Selector0.tk2dSelector.highlightedObject = Bgm", output);
		Assert.EndsWith("UI.ScreenManager.screenStack = [MainMenuScreen]\n", output);
	}

	[Fact]
	public void M2_MessageBoxWarningAcceptsOnOk()
	{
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
		Assert.Contains("highlightedObject = Ok", output);
		Assert.Contains("mbExist = true", output);
		Assert.Contains("mbExist = false", output);
		Assert.EndsWith("screenStack = [MainMenuScreen; ProfileScreen]\n", output);
	}

	[Fact]
	public void M3_ProfileCreatedWithNameChecksSelectedAndDeleted()
	{
		string data = Host.NewDataFolder();
		string output = Host.Run(ToProfiles + @"key press Return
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
print UI/ProfileScreen.tk2dUIToggleButtonGroup.toggleBtns", data);
		Assert.Contains("toggleBtns[1].descriptionTextMesh.text = al", output);
		Assert.Contains("Profile al already exist!", output);
		Assert.Contains("Invalid character: -", output);
		Assert.Contains("Current Profile: al", output);
		Assert.Contains("Deleting al...", output);
		Assert.EndsWith("toggleBtns = [Create; Create(Clone)]\n", output);
		Assert.Equal(new[] { "ffseven.txt" }, System.Array.ConvertAll(System.IO.Directory.GetFiles(System.IO.Path.Combine(data, "profiles")), System.IO.Path.GetFileName));
	}

	[Fact]
	public void M4_OptionsVolumesResolutionFullscreenSavedToTheProfile()
	{
		string data = Host.NewDataFolder();
		string output = Host.Run(@"load menu.txt
run 5
key press Right
run 2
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
		Assert.Contains("set resolution 1920 1080", output);
		Assert.EndsWith("screenStack = [MainMenuScreen]\n", output);
		string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(data, "profiles", "ffseven.txt"));
		Assert.Contains("sfxVol\tfloat\t0.9", saved);
		Assert.Contains("resolution\tvector2\t1920%3B1080", saved);
		Assert.Contains("fullScreen\tbool\ttrue", saved);
	}
}
