/*
 * Integer codes for game states, compared against GameManager.state and event fields.
 */
namespace DALVILIO {
  public class GameState {
    public const int LOADING = 0;
    public const int HOME = 1;
    public const int PLAY = 2;
    public const int PAUSE = 3;
    public const int GAMEOVER = 4;
    public const int COMPLETE = 5;
  }
}
