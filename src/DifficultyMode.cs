// How much of the flight model the player flies, saved as PlayerPrefs "DifficultyMode" 0, 1 or 2.
// Idealistic is the name the HUD and medal code use for arcade: the same value under both names.
public enum DifficultyMode { Arcade = 0, Idealistic = 0, SemiSimulation = 1, TrueSimulation = 2 }
