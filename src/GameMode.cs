/// <summary>
/// Game modes; None is 0, the enum's default value.
/// </summary>
public enum GameMode
{
    None,
    Score,
    Flags,
    CaptureTheFlag,
    Football
}
