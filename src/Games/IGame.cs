namespace ITCrowdGame.Games
{
    /// <summary>
    /// What every game is; nothing is called through it.
    /// </summary>
    public interface IGame
    {
    }
}
