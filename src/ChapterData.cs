using UnityEngine;

/// <summary>
/// One chapter of the game scene: its scripted levels in order (level 1 at index 0).
/// </summary>
public class ChapterData : MonoBehaviour {
    public LevelData[] levelsData;
}
