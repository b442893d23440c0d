/*
 * Draws a LineRenderer line between two transforms each frame and destroys itself once either end
 * is gone, or once either end moves 0.5 units locally or their up vectors turn 20 degrees from the
 * first-frame baseline.
 */
using UnityEngine;

public class CombatConnection : MonoBehaviour {
	public Transform start, end;
	private Vector3 startPos = Vector3.zero, endPos = Vector3.zero;
	private float angleDiff = -999;

	LineRenderer rend;

	void Start() {
		rend = GetComponent<LineRenderer>();
	}

	void LateUpdate() {
		if (start == null || end == null) {
			Destroy(gameObject);
			return;
		}

		// -999 marks "not yet recorded", so baselines are taken on the first LateUpdate after both
		// ends exist.
		if(angleDiff == -999) {
			startPos = start.localPosition;
			endPos = end.localPosition;
			angleDiff = Vector3.Angle(start.up, end.up);
		}

		// For example, a baseline angle of 90 and a current angle of 112 differ by 22, so the line
		// leaves the registry and is destroyed.
		if(Vector3.Distance(startPos, start.localPosition) >= 0.5f || Vector3.Distance(end.localPosition, endPos) >= 0.5f || Mathf.Abs(Vector3.Angle(start.up, end.up) - angleDiff) >= 20) {
			CombatConnections.instance.RemoveConnection(this);
			Destroy(gameObject);
		}

		rend.SetPositions(new Vector3[]{start.position, end.position});
	}

}
