/// <summary>
/// Names each of the character's states with a fixed number: four movement states, jumping, four
/// deaths, getting up and three victories.
/// </summary>
public enum CharacterState {
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
	Death1 = 5,
	Death2 = 6,
	Death3 = 7,
	Death4 = 8,
	GetUp = 9,
	Victory1 = 10,
	Victory2 = 11,
	Victory3 = 12
}
