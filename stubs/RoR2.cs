// Plain stand-in for the game: whether a run is on, and whether it is paused.
using System.Collections.Generic;

namespace RoR2
{
    public class Run
    {
        // Null at the main menu and in the lobby.
        public static Run instance { get; set; }
    }

    public static class PauseManager
    {
        public static bool isPaused { get; set; }
    }
}

namespace RoR2.UI
{
    public class PauseScreenController
    {
        // The pause screens (Esc menu) open now.
        public static List<PauseScreenController> instancesList { get; } = new List<PauseScreenController>();
    }
}
