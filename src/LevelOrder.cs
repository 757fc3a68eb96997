/*
 * Loads the LevelOrder asset from Resources on first access and returns levels from its list by
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelOrder : ScriptableObject {
    public const string path = "LevelOrder";
    private static LevelOrder _instance;

    //Create Instance
    private static LevelOrder instance {
        get {
            if(_instance == null) {
                // Cached once found; if Resources.Load returns null the next access tries again.
                _instance = Resources.Load<LevelOrder>(path);
            }
            return _instance;
        }
    }

    //Create List of Levels
    public List<Level> levels;
    public static Level GetLevel (int order) {
        // Zero-based; an index outside the list throws ArgumentOutOfRangeException.
        return instance.levels[order];
    }
}
