/*
 * Keeps the current and previous keyboard snapshots on Game1, with a plain property over the
 * current one.
 */
using Microsoft.Xna.Framework.Input;


namespace WindowsGame1
{
    public partial class Game1
    {
        public KeyboardState keyPressed;

        public KeyboardState previousKeyPressed;

        public KeyboardState KeyPressed
        {
            get { return keyPressed; }
            set { keyPressed = value; }
        }
    }
}
