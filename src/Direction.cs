/// <summary>
/// Where the enemy car's target lies; Left and Right equal the steering direction, -1 and 1.
/// </summary>
public enum Direction {
	Left = -1,
	Front = 0,
	Right = 1,
	Back = 2
}
