/*
 * Keeps a scene-wide singleton list of CombatConnection lines. CollectUnits gathers every Unit and
 * asks each to PaintTargets. AddConnection spawns a line from connectPrefab unless that pair
 * already exists or other Units sit at both endpoints. RemoveConnection is how a breaking line
 * leaves the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatConnections : MonoBehaviour {
	public static CombatConnections instance;

	/// <summary>
	/// Snapshots the world positions of both ends when built; only the overlap test reads them.
	/// </summary>
	public struct Connection {
		public Transform start, end;
		public Vector3 startPos, endPos;

		public Connection(Transform start, Transform end) {
			this.start = start;
			this.end = end;

			startPos = start.position;
			endPos = end.position;
		}
	}

	public GameObject connectPrefab;
	public Unit[] units;

	private List<CombatConnection> connections = new List<CombatConnection>();

	void Awake() {
		instance = this;
	}

	public void CollectUnits() {
		units = FindObjectsOfType<Unit>();
        ScanConnections();
	}

	public void ScanConnections () {
		for(int i = 0; i < units.Length; i++) {
			// Destroyed Units compare equal to null in Unity, so stale array entries are skipped.
			if(units[i] == null) continue;
			units[i].PaintTargets();
		}
	}

	public void AddConnection(Transform start, Transform end) {
		//skip redundancies
		for(int i = 0; i < connections.Count; i++) {
			// Order matters here: an (end, start) pair does not count as a duplicate of (start,
			// end).
			if(connections[i].start == start && connections[i].end == end) {
				return;
			}
		}

		Connection newCon = new Connection(start, end);

		//test for conflicts
		if(IsConnectionPresent(newCon)) {
			return;
		}

		CombatConnection conn = Instantiate(connectPrefab).GetComponent<CombatConnection>();
		conn.start = start;
		conn.end = end;

		connections.Add(conn);
	}

	public void RemoveConnection(CombatConnection connection) {
		for(int i = 0; i < connections.Count; i++) {
			// Entries are matched by their two ends rather than by reference, and only the first
			// match is removed.
			if(connections[i].start == connection.start && connections[i].end == connection.end) {
				connections.RemoveAt(i);

				return;
			}
		}
	}

	/// <summary>
	/// True only when a Unit collider other than the ends' own lies within 0.2 of both endpoints;
	/// AddConnection then creates no line.
	/// </summary>
	private bool IsConnectionPresent(Connection connection) {
		bool start = false, end = false;
		foreach(Collider c in Physics.OverlapSphere(connection.startPos, 0.2f)) {
			if(c.GetComponent<Unit>() != null && c.transform != connection.start) {
				start = true;
			}
		}
		foreach(Collider c in Physics.OverlapSphere(connection.endPos, 0.2f)) {
			if(c.GetComponent<Unit>() != null && c.transform != connection.end) {
				end = true;
			}
		}

		return start && end;
	}
}
