// Stand-in for the maker's framework (RENNONEX.Objects, RENNONEX.Core.Logic): the player and the
// stake the game is played with.
using RENNONEX.Core.Logic;

namespace RENNONEX.Core.Logic
{
    public class PlayerLogic
    {
        /// <summary>
        /// The stake of one game.
        /// </summary>
        public int Einsatz = 10;
    }
}

namespace RENNONEX.Objects
{
    public class Player
    {
        public PlayerLogic Logic = new PlayerLogic();
    }
}
