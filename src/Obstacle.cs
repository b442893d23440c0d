/*
 * Plain data holding the tile transform and index assigned to an obstacle.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public Transform assignedTile;
    public int obstacleIndex;
}
