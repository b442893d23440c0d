/*
 * Keeps one party of units in static fields: Start sets up the first instance, RecruitParty
 * rebuilds the party from the loaded save or recruits four default jobs, and RecruitUnit claims
 * the first free slot, spawns that job's prefab and appends its Unit to currentParty. Start must
 * run before any recruiting, since it allocates UnitSlots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Manager {

public class PartyManager : MonoBehaviour {

	public enum Job { Fighter, Mage, Scout, Archer }
	private static bool initialized = false;

	public Transform[] campFireSlots;
	/// <summary>
	/// Each entry holds the prefab placed in that slot, and a non-null entry marks the slot as
	/// taken. Because the array is static, it survives across instances.
	/// </summary>
	public static GameObject[] UnitSlots;

	public static PartyManager instance;
	public static List<Unit> currentParty = new List<Unit>();
	List<Unit> currentParty_debug;
	private int partySize = 4;

	// Prefabs to instantiate
	public GameObject fighterPrefab;
	public GameObject magePrefab;
	public GameObject scoutPrefab;
	public GameObject archerPrefab;

	private void Start() {
		// The static flag outlives this object, so every later copy is destroyed while the first
		// lives; once a reload has destroyed it (a restarted run), the new one starts a new party.
		if (initialized && instance != null) {
			DestroyImmediate(gameObject);
			return;
		}
		initialized = true;
		currentParty.Clear();
		Blacksmith.RetrieveBaseGear();
		instance = this;
		UnitSlots = new GameObject[campFireSlots.Length];
	}
	private void Update() {
		currentParty_debug = currentParty;
	}
	public void RecruitParty() {
		if (SaveLoadSystem.currentSave != null) {
			SaveLoadSystem.SaveData saveData = SaveLoadSystem.currentSave;
			for (int i = 0; i < saveData.playerUnits.Length; i++) {
				// The health bar and max health are set up before the saved current health is
				// written, so the restored value is the last one set.
				Unit unit = instance.RecruitUnit(saveData.playerUnits[i].unitType).GetComponent<Unit>();
				unit.inventory = saveData.playerUnits[i].inventory;
				unit.SpawnHealthBar();
				unit.UpdateMaxHealth(false);
				unit.healthBar.currentHealth = saveData.playerUnits[i].currentHealth;
				unit.healthBar.UpdateHealthBar();
			}
			return;
		}

		RecruitUnit(Job.Fighter);
		RecruitUnit(Job.Scout);
		RecruitUnit(Job.Mage);
		RecruitUnit(Job.Archer);
	}
	public GameObject RecruitUnit(Job job) {
		// Rejects only when the list holds more than partySize units; below that, the free entries
		// in UnitSlots limit recruiting.
		if (currentParty.Count > partySize) {
			return null;
		}
		GameObject slotUnit = fighterPrefab;
		switch (job) {
			case Job.Fighter:
				slotUnit = fighterPrefab;
				break;
			case Job.Mage:
				slotUnit = magePrefab;
				break;
			case Job.Scout:
				slotUnit = scoutPrefab;
				break;
			case Job.Archer:
				slotUnit = archerPrefab;
				break;
		}
		GameObject unit = null;
		for (int i = 0; i < UnitSlots.Length; i++) {
			if (UnitSlots[i] == null) {
				// The slot is taken even if its campfire transform is missing; in that case no
				// unit spawns and null is returned.
				UnitSlots[i] = slotUnit;
				if (i < campFireSlots.Length) {
					if (campFireSlots[i] != null) {
						unit = Instantiate(slotUnit);
						currentParty.Add(unit.GetComponent<Unit>());
					}
				}
				break;
			}
		}
		if (DungeonMaster.instance.floor == DungeonMaster.FloorType.Campfire) {
			MoveUnitsToCampfire();
		}
		return unit;
	}
	public void MoveUnitsToCampfire() {
		Debug.Log(StackTraceUtility.ExtractStackTrace());
		// Pairs party member i with campfire slot i by index and parents the unit to that slot.
		for (int i = 0; i < currentParty.Count; i++) {
			if (currentParty[i] != null && i < campFireSlots.Length && campFireSlots[i] != null) {
				GameObject unit = currentParty[i].gameObject;
				unit.transform.position = campFireSlots[i].position;
				unit.transform.rotation = campFireSlots[i].rotation;
				unit.transform.SetParent(campFireSlots[i]);
			}
		}
	}
}
}
