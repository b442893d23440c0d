using System;
using UnityEngine;
using Manager;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

//saves the state of the game when exited mid-dungeon, for reloading upon re-entry of program
public class SaveLoadSystem {
    [Serializable]
    public class SaveData {
        [Serializable]
        public class UnitState {
            public bool takenAction;
            public Position assignedTilePosition;
            public Inventory inventory;
            public int currentHealth;
            public PartyManager.Job unitType;
            /// <summary>
            /// Enemies are rebuilt from spawnIndex; players from unitType.
            /// </summary>
            public int spawnIndex; //only used for enemy units
        }

        [Serializable]
        public class ObstacleState {
            public Position assignedTilePosition;
            public int obstacleIndex; //to be used for accessing the obstacle prop array to recreate the prefab of the obstacle
        }

        /// <summary>
        /// Stores Vector3 as plain floats so the data can be serialized.
        /// </summary>
        [Serializable]
        public class Position {
            public float x, y, z;
            public UnityEngine.Vector3 GetVector() {
                return new UnityEngine.Vector3(x, y, z);
            }

            public Position(UnityEngine.Vector3 vector) {
                x = vector.x;
                y = vector.y;
                z = vector.z;
            }
        }

        public bool loaded;

        public UnitState[] playerUnits;
        public UnitState[] enemyUnits;
        //they will be auto-respawned with the right floor, no storage, but for obstacles there is a combination of items left in the level from the start, plus player-made obstacles
        public ObstacleState[] obstacles;

        public int currentFloor;
        public int turnsLeft;
        public int gold;

        public DungeonMaster.FloorType floor;
    }

    //restricts deserialization of the save file to the game's own data types
    private sealed class SaveDataBinder : SerializationBinder {
        /// <summary>
        /// Every type named in the stream passes IsAllowed or deserialization stops with a
        /// SerializationException.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if(type == null || !IsAllowed(type)) {
                throw new SerializationException("Type not allowed in save data: " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type) {
            // Arrays and generic collections are judged by their element and argument types, so
            // List<T> passes only if T does.
            if(type.IsArray) {
                return IsAllowed(type.GetElementType());
            }
            if(type.IsGenericType) {
                if(type.Assembly != typeof(object).Assembly || type.Namespace != "System.Collections.Generic") {
                    return false;
                }
                foreach(Type argument in type.GetGenericArguments()) {
                    if(!IsAllowed(argument)) {
                        return false;
                    }
                }
                return true;
            }
            if(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) {
                return true;
            }
            // The game's own assembly is accepted as a whole, as are value types from the Unity
            // engine assembly.
            if(type.Assembly == typeof(SaveData).Assembly) {
                return true;
            }
            return type.IsValueType && type.Assembly == typeof(UnityEngine.Vector3).Assembly;
        }
    }

    public static SaveData currentSave;

    //called only during combat, on exiting the game
    public static void Save() {
        currentSave = new SaveData();
        // Party units without a tile keep a null position; enemies and obstacles assume a tile is
        // set.
        currentSave.playerUnits = new SaveData.UnitState[DungeonMaster.instance.party.Count];
        for(int i = 0; i < currentSave.playerUnits.Length; i++) {
            Unit target = DungeonMaster.instance.party[i];
            currentSave.playerUnits[i] = new SaveData.UnitState();
            if(target.assignedTile != null) {
                currentSave.playerUnits[i].assignedTilePosition = new SaveData.Position(target.assignedTile.position);
            }
            currentSave.playerUnits[i].currentHealth = target.healthBar.currentHealth;
            // The inventory object itself goes into the save, so it is serialized with whatever it
            // holds at write time.
            currentSave.playerUnits[i].inventory = target.inventory; //this may be unstable since it is reference
            currentSave.playerUnits[i].takenAction = target.takenAction;
            currentSave.playerUnits[i].unitType = target.unitType;
        }

        currentSave.enemyUnits = new SaveData.UnitState[TurnManager.instance.npcs.Count];
        for(int i = 0; i < currentSave.enemyUnits.Length; i++) {
            Unit target = TurnManager.instance.npcs[i];
            currentSave.enemyUnits[i] = new SaveData.UnitState();
            currentSave.enemyUnits[i].assignedTilePosition = new SaveData.Position(target.assignedTile.position);
            currentSave.enemyUnits[i].currentHealth = target.healthBar.currentHealth;
            currentSave.enemyUnits[i].takenAction = target.takenAction;
            currentSave.enemyUnits[i].spawnIndex = target.spawnLibraryIndex;
        }

        Obstacle[] obstacles = CubeManager.instance.GetComponentsInChildren<Obstacle>();
        currentSave.obstacles = new SaveData.ObstacleState[obstacles.Length];
        for(int i = 0; i < obstacles.Length; i++) {
            currentSave.obstacles[i] = new SaveData.ObstacleState();
            
            currentSave.obstacles[i].obstacleIndex = obstacles[i].obstacleIndex;
            currentSave.obstacles[i].assignedTilePosition = new SaveData.Position(obstacles[i].assignedTile.position);
        }

        //the remaining values are stored from static/ser values on GM or party mngr
        currentSave.gold = PartyInventory.instance.Gold;

        currentSave.currentFloor = DungeonMaster.instance.currentLevel;
        currentSave.turnsLeft = TurnManager.cubeTurnsLeft;

        // loaded starts false for a fresh snapshot.
        currentSave.loaded = false;
        currentSave.floor = DungeonMaster.instance.floor;

        //try actually writing the save
        BinaryFormatter formatter = new BinaryFormatter();

        string path = Path.Combine(Application.persistentDataPath, "saveData.cube"); //the data is ephemeral during a run - the save file is deleted once it has been loaded
 
        // FileMode.Create overwrites any earlier save.
        using(FileStream stream = new FileStream(path, FileMode.Create)) {
            formatter.Serialize(stream, currentSave);
            Debug.Log("Successfully wrote save");
            stream.Close();
        }
    }

    public static void LoadGame() {
        //check if exists
        string path = Path.Combine(Application.persistentDataPath, "saveData.cube");
 
        // Without a file, currentSave keeps any snapshot already in memory and that is what gets
        // applied.
        if(File.Exists(path)) {
            //load the data
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder limits which types the stream may instantiate.
            formatter.Binder = new SaveDataBinder();

            using(FileStream stream = new FileStream(path, FileMode.Open)) {
                currentSave = formatter.Deserialize(stream) as SaveData;
                stream.Close();
            }

            //delete the file
            File.Delete(path);
        }

        //if no save data exists, just ignore and return
        if(currentSave == null) {
            return;
        }

        // Only turnsLeft is applied here; units and obstacles are restored from currentSave
        // elsewhere, e.g. obstacles in SetCubeDimensions.
        TurnManager.cubeTurnsLeft = currentSave.turnsLeft;
    }
}
