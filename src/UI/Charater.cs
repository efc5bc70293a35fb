/*
 * Declares the Charater enumeration, whose only member is Moss.
 */
namespace ITCrowdGame.UI
{
    public enum Charater
    {
        Moss
    }
}
