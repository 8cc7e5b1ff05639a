/*
 * Holds a serialized list of Player references and has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayersSystem : MonoBehaviour
{
    public List<Player> players = new List<Player>();
}
