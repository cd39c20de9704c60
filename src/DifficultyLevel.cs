// Values of Settings.Difficulty, in the order of the difficulty dropdown.
public enum DifficultyLevel
{
    Noob = 0,
    Easy = 1,
    Normal = 2,
    Intermediate = 3,
    Hard = 4
}
