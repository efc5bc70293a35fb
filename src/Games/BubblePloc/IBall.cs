/*
 * Common surface for anything a moving ball can hit: Ball or Launcher.
 */
using Microsoft.WindowsMobile.DirectX;

namespace ITCrowdGame.Games.BubblePloc
{
    public interface IBall
    {
        int Impact { get; set; }
        Vector2 Position { get; }
        void StartExplode();
    }
}
