/*
 * Holds a player's id and color, which the constructor sets.
 */
using UnityEngine;

public class Player
{
    public int id;
    public Color color;

    public Player(int _id, Color _color)
    {
        id = _id;
        color = _color;
    }
}
