/*
 * Holds the game's version number as a shared static integer.
 */
namespace Duality
{
    /// <summary>
    /// Main.data class contains various global variables for use in the project.
    /// </summary>
    public static class Global
    {
        public static int GAME_VERSION = 5;
    }
}
