using UnityEngine;

public class GlobalVar {

	// players a session holds (PlayerManager keeps 3 PlayerData)
	public const int MAX_PLAYER = 3;

	// enemies are placed within +-this of a lane's depth centre
	public const float ENEMY_RANDOM_Z = 3.0f;
}
