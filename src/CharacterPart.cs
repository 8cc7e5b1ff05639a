/*
 * Copies the main character's center, radius and gravity mass into this part on Start.
 */
using UnityEngine;

public class CharacterPart: Character_Base
{
    public Character_Base main;

    void Start()
    {
        center = main.center;
        radius = main.radius;
        gravityMass = main.gravityMass;
    }
}
