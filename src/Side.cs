/*
 * Finds the tiles inside a cube face's box collider and turns the camera anchor to show that face.
 * A frame after Start it scans the Tile layer, caches the tiles and tells each tile's unit which
 * face it stands on; callers can rescan at any time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class Side : MonoBehaviour
{
    public RubricTile[] tiles;
    public int id;

    private Vector3 colPosition;
    private Vector3 colSize;

    public Vector3 topRotation;

    void Start()
    {
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart()
    {
        // Resuming a frame later puts the first scan after the other objects' Start calls.
        yield return null;

        GetSide();
    }

    public RubricTile[] GetSide()
    {
        LayerMask mask = 1 << LayerMask.NameToLayer("Tile");

        colPosition = GetComponent<BoxCollider>().bounds.center;
        colSize = GetComponent<BoxCollider>().bounds.size;

        // The box uses the collider's world bounds with identity rotation, so it matches the
        // axis-aligned bounds, not the collider's own orientation.
        Collider[] found = Physics.OverlapBox(colPosition, colSize * 0.5f, Quaternion.identity, mask);
        List<RubricTile> foundTiles = new List<RubricTile>();

        for (int i = 0; i < found.Length; i++)
        {
            RubricTile tile = found[i].GetComponent<RubricTile>();
            if (tile != null)
            {
                foundTiles.Add(tile);
            }

            if (tile != null && tile.assignedUnit != null)
            {
                tile.assignedUnit.AssignSide(this);
            }
        }

        tiles = foundTiles.ToArray();

        return foundTiles.ToArray();
    }

    public void RotateToTop(Action callback = null)
    {
        // The optional callback runs only once the rotation tween completes.
        CameraMovement.instance.anchor.DORotate(topRotation, CameraMovement.instance.moveTime).SetEase(CameraMovement.instance.ease).OnComplete(() =>
        {
            if(callback != null) { callback(); }
        });
    }
}
