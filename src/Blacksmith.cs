/*
 * Makes shop gear from JSON libraries in Resources, and RetrieveBaseGear must run first to fill
 * the static arrays that every smith method indexes. Weapons and armor are copied from a base
 * entry and given a random enchant based on tier. Enchanted items roll for traits from a shared
 * library, then get a moniker and a description listing their traits. Accessories come straight
 * from the loaded array with only their moniker set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Blacksmith {
    static Armor[] armors;
    static Weapon[] weapons;
    static Accessory[] accessories;

    const string ARMOR_PATH = "JSON/armor_library";
    const string WEAPON_PATH = "JSON/weapon_library";
    const string ACCESSORY_PATH = "JSON/accessory_library";
    static Trait.TraitLibrary traitLibrary = new Trait.TraitLibrary();

    public static void RetrieveBaseGear() {
        TextAsset json = (TextAsset)Resources.Load(ARMOR_PATH, typeof(TextAsset));
        ArmorLibrary library = JsonUtility.FromJson<ArmorLibrary>(json.text);
        armors = library.armor;

        json = (TextAsset)Resources.Load(WEAPON_PATH, typeof(TextAsset));
        WeaponLibrary wLibrary = JsonUtility.FromJson<WeaponLibrary>(json.text);
        weapons = wLibrary.weapons;

        json = (TextAsset)Resources.Load(ACCESSORY_PATH, typeof(TextAsset));
        AccessoryLibrary aLib = JsonUtility.FromJson<AccessoryLibrary>(json.text);
        accessories = aLib.accessories;
    }

    public static Weapon[] RestockWeapons(int tier = 0) {
        List<Weapon> newWeapons = new List<Weapon>();
        //Produce a number of weapons
        int numWeapons = Random.Range(2, weapons.Length);
        List<int> indeces = new List<int>();
        for (int i = 0; i < numWeapons; i++) {
            int index = Random.Range(0, weapons.Length);
            // A repeated index is rerolled up to 10 times, and if it still repeats it is kept, so
            // the stock can hold two copies of one base weapon.
            for (int o = 0; indeces.Contains(index) && o < 10; o++) {
                index = Random.Range(0, weapons.Length);
            }
            indeces.Add(index);
        }

        for (int i = 0; i < indeces.Count; i++) {
            newWeapons.Add(SmithWeapon(tier, indeces[i]));
        }

        return newWeapons.ToArray();
    }

    //By default, index is set to less than zero for the random weapon ability
    public static Weapon SmithWeapon(int tier = 0, int index = -1) {

        if(index < 0) {
            index = Random.Range(0, weapons.Length);
        }
        // Stats are copied into a new Weapon, so the enchant, traits and description set below go
        // on the new weapon and leave the loaded entry in weapons unchanged.
        Weapon weapon = new Weapon(weapons[index].name, weapons[index].description, weapons[index].damage, weapons[index].variance) { value = weapons[index].value };
        // enchant is tier or tier + 1, so for tier 0 it is 0 or 1, and only a positive enchant
        // rolls for traits.
        weapon.enchant = Random.Range(tier, tier+2);
        List<Trait.WeaponTrait> traits = new List<Trait.WeaponTrait>();

        if (weapon.enchant > 0) {
            //Get Traits
            int roll = 0;
            int cutOffVal = 14;
            // Each pass draws from 0 to 18 + tier and adds a trait while the draw beats a cutoff
            // that starts at 14 and rises by one per trait. For tier 0 the first trait needs 15 to
            // 18 (4 of 19 draws), the second 16 to 18 (3 of 19), and so on.
            for (roll = Random.Range(0, (19+tier)); roll > cutOffVal; roll = Random.Range(0, (19 + tier)), cutOffVal++) {
                Debug.Log("Adding enchantment");
                // Traits are picked uniformly from the library's dictionary, and the same trait
                // can be added more than once.
                traits.Add(traitLibrary.weaponTraits.ElementAt(Random.Range(0, traitLibrary.weaponTraits.Count)).Value);
            }
        }

        weapon.traits = traits.ToArray();

        weapon.CalculateEnchantVals();
        weapon.moniker = NameWeapon(weapon);

        return weapon;
    }

    //By default, index is set to less than zero for the random weapon ability
    public static Armor SmithArmor(int tier = 0, int index = -1) {

        if (index < 0) {
            index = Random.Range(0, armors.Length);
        }

        Armor armor = new Armor(armors[index].name, armors[index].description, armors[index].health) { value = armors[index].value };
        armor.enchant = Random.Range(tier, tier+2);
        
        List<Trait.ArmorTrait> traits = new List<Trait.ArmorTrait>();
       
        if(armor.enchant > 0) {
            int roll = 0;
            int cutOffVal= 14;
            for(roll= Random.Range(0, (19+tier));roll>cutOffVal; roll = Random.Range(0, (19 + tier)), cutOffVal++) {
                traits.Add(traitLibrary.armorTraits.ElementAt(Random.Range(0, traitLibrary.armorTraits.Count)).Value);

            }
        }

        armor.traits = traits.ToArray();

        armor.CalculateEnchantVals();
        armor.moniker = NameArmor(armor);

        return armor;
    }

    public static Accessory SmithAccessory(int tier = 0, int index = -1) {
        if (index < 0) {
            index = Random.Range(0, accessories.Length);
        }

        Accessory accessory = accessories[index];
        accessory.moniker = NameAccessory(accessory);

        return accessory;
    }

    static string NameWeapon(Weapon weapon) {
        string moniker = weapon.name;

        if (weapon.enchant > 0) {
            moniker = "+" + weapon.enchant + " " + moniker;
        }

        string traitStr = "";

        if (weapon.traits.Length > 0) {
            for (int i = 0; i < weapon.traits.Length; i++) {
                traitStr += "\n-" + weapon.traits[i].name + " " + weapon.traits[i].power;
            }
        }

        // Adds one line per trait, with its name and power, to the description, while the moniker
        // only gains a prefix such as +1 before the name.
        weapon.description += traitStr;
        
        return moniker;
    }

    static string NameArmor(Armor armor) {
        string moniker = armor.name;

        if (armor.enchant > 0) {
            moniker = "+" + armor.enchant + " " + moniker;
        }

        string traitStr = "";

        if (armor.traits.Length > 0) {
            for (int i = 0; i < armor.traits.Length; i++) {
                traitStr += "\n-" + armor.traits[i].name + " " + armor.traits[i].power;
            }
        }

        armor.description += traitStr;

        return moniker;
    }

    static string NameAccessory(Accessory accessory) {
        return accessory.name;
    }


    //Data Classes
    [System.Serializable]
    private class ArmorLibrary {
        /// <summary>
        /// JsonUtility fills these fields by name, so each must match the key that holds the array
        /// in its JSON file.
        /// </summary>
        public Armor[] armor;
    }

    [System.Serializable]
    private class WeaponLibrary {
        public Weapon[] weapons;
    }

    [System.Serializable]
    private class AccessoryLibrary {
        public Accessory[] accessories;
    }



}
