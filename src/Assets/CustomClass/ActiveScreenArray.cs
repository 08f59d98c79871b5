// Which player a screen is activated for; STARTUP is the first player, who starts the game.
public enum ActiveScreenArray
{
	STARTUP = 0
}
