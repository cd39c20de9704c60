/// <summary>
/// Global options with defaults: full volumes, smoke on, and difficulty 2, which is Normal in
/// DifficultyLevel.
/// </summary>
public static class Settings
{
    public static float MusicVolume = 1f;
    public static float SoundsVolume = 1f;
    public static bool SmokeEnabled = true;
    public static int Difficulty = 2;
}
