using UnityEngine;
using TMPro;
using DG.Tweening;

//text to display when a unit is damaged in combat. This is a pooled object. This class assumes that pool allocation is sufficient to not
// be running out of pooled objects. This can be expanded in the future to create a larger pool.
public class DamageText : MonoBehaviour {
	/// <summary>
	/// Shared by every DamageText; filled by the first Start to run, from all instances in the
	/// scene.
	/// </summary>
	private static DamageText[] pool;

	protected bool inUse;
	protected TextMeshPro text;
	/// <summary>
	/// The gradient of the last instance to start is used for every positive damage number.
	/// </summary>
	private static VertexGradient colors;

	public static void DisplayDamage(int damage, Transform target) {
		DamageText grunt = null;
		// Takes the last free entry; the pool is assumed never to be exhausted.
		for(int i = 0; i < pool.Length; i++) {
			if(!pool[i].inUse) {
				grunt = pool[i];
			}
		}
		// Negative damage changes neither text nor color, so the previous content is shown again.
		if(damage > 0) {
			grunt.text.colorGradient = colors;
			grunt.text.SetText("-" + damage);
		}
		else if(damage == 0) {
			grunt.text.colorGradient = new VertexGradient(Color.grey);
			grunt.text.SetText(damage.ToString());
		}
		grunt.inUse = true;
		grunt.text.alpha = 1;

		grunt.transform.position = target.position + target.up;
		grunt.transform.rotation = target.rotation;

		grunt.text.DOFade(0, 3);
		// The entry becomes free only after the 3.5 second rise, outlasting the 3 second fade.
		grunt.transform.DOLocalMoveY(grunt.transform.localPosition.y + 1f, 3.5f).SetEase(Ease.Linear).OnComplete(() => { grunt.inUse = false; });
	}

	void Update() {
		if(inUse) {
			// Faces the camera only while shown.
			transform.LookAt(Camera.main.transform);
		}
	}

	void Start() {
		text = GetComponent<TextMeshPro>();
		text.alpha = 0;

		colors = text.colorGradient;

		if(pool == null || pool[0] == null) {
			pool = FindObjectsOfType<DamageText>();
		}
	}
}
