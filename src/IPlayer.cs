/// <summary>
/// Exposes a player's number, an interaction-time setter and a flag-capture callback.
/// </summary>
public interface IPlayer
{
    int GetPlayerNumber();
    void SetInteractTime(float time);
    void FlagCaptured();
}
