// The starting money names for the Settings.Difficulty values (see DifficultyLevel).
public enum Difficulty
{
    Easy = 0,
    Normal = 1,
    Hard = 3,
    Nightmare = 4
}
