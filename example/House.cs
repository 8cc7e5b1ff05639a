// The House scene: the world (floor, pooler, audio, portals, help zone, chair, small helpers), the players
// with their weapons, and the animals, each built in its own file.
using UnityEngine;

public static partial class Scenes
{
	static void BuildHouse()
	{
		BuildWorld();
		BuildPlayers();
		BuildAnimals();
	}

	static partial void BuildWorld();
	static partial void BuildPlayers();
	static partial void BuildAnimals();
}
