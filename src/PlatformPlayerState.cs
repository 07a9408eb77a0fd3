/// <summary>
/// The platformer player's state; MoveLeft and MoveRight equal the direction, -1 and 1.
/// </summary>
public enum PlatformPlayerState {
	MoveLeft = -1,
	Idle = 0,
	MoveRight = 1,
	Jump,
	Dead
}
