/*
 * Shows the remaining cube turns as one child Image per turn, with the maximum read from
 * TurnManager.cubeTurns.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CubeTurnCounter : MonoBehaviour {
    public static CubeTurnCounter instance;

	Image[] images;
	int maxTurns;

	void Start () {
        instance = this;

        maxTurns = TurnManager.cubeTurns;

		images = new Image[transform.childCount];
		for(int i = 0; i < images.Length; i++) {
			images[i] = transform.GetChild(i).GetComponent<Image>();
		}

		SetCurrentCount(maxTurns);
	}

	/// <summary>
	/// Images at or past maxTurns are hidden. The rest fade to full below turnsLeft and to half
	/// otherwise, so maxTurns 3 and turnsLeft 1 give image 0 full and images 1 and 2 half.
	/// </summary>
	public void SetCurrentCount (int turnsLeft) {
		for(int i = images.Length - 1; i >= 0; i--) {
			if(i < maxTurns) {
				images[i].enabled = true;
				if(i >= turnsLeft) {
					images[i].DOFade(0.5f, 0.33f);
				}
				else {
					images[i].DOFade(1f, 0.33f);
				}
			}
			else {
				images[i].enabled = false;
			}
		}
	}

	public void UpdateMaxTurns(int _maxTurns) {
		maxTurns = _maxTurns;
	}
}
