/// <summary>
/// The project's layer numbers used by the game's code. A coin's mesh (child 0) sits on Collectible
/// while it is on the course and on Movement while it flies to the coin meter, which the GUI camera
/// renders.
/// </summary>
public enum GameLayer
{
	Collectible = 9,
	Movement = 10,
}
