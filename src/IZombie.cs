/// <summary>
/// What every networked zombie does when a bot or player catches it.
/// </summary>
public interface IZombie
{
    void Catched();
}
