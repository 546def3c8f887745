/*
 * Sets terrain pixel error from the saved quality and keeps basemapDistance at 6000.
 */
using UnityEngine;

public class TerrainDist : MonoBehaviour {

    void Start() {
        // A quality of 5 gives 40.
        Terrain.activeTerrain.heightmapPixelError = Mathf.Lerp(75, 5, (PlayerPrefs.GetInt("TerrainQuality")) / 10f); //a value between 5 and 75
    }

    void Update() {
        if (Terrain.activeTerrain.basemapDistance != 6000) {
            Terrain.activeTerrain.basemapDistance = 6000;
        }
    }
}
