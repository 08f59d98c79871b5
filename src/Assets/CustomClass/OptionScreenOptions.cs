// Item indices of the OptionScreen selector; the two volumes also index OptionScreen.scrollbars.
// Back is what a cancel sends (HandleSelected(-1)).
public enum OptionScreenOptions
{
	OptionScreen_Back = -1,
	OptionScreen_Sfx_Vol = 0,
	OptionScreen_Bgm_Vol = 1,
	OptionScreen_Resolution = 2,
	OptionScreen_Resolution_Btn = 3,
	OptionScreen_Fullscreen = 4,
	OptionScreen_Apply = 5
}
