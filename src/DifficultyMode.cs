// How much of the flight model the player flies, saved as PlayerPrefs "DifficultyMode" 0, 1 or 2.
public enum DifficultyMode { Arcade = 0, SemiSimulation = 1, TrueSimulation = 2 }
