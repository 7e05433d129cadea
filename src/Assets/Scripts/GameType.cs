/*
 * Assigns the game modes integer codes 0 through 4 as static fields; the constructor does nothing.
 */
namespace Blendoku
{
    public class GameType
    {
        public static int GAME_TYPE_DEFAULT = 0;
        public static int GAME_TYPE_CLONE = 1;
        public static int GAME_TYPE_UNORDER = 2;
        public static int GAME_TYPE_CHAOS = 3;
        public static int GAME_TYPE_TRAP = 4;

        public GameType()
        {
        }
    }
}
