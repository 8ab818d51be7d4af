/*
 * Draws a texture stretched over a form's rectangle, turned by a quarter-turn setting, and opens
 * an attached context menu on right click. The constructor hooks the right-click handler on the
 * base form. The handler tags every menu item with this image, so item handlers can tell which
 * image was clicked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TomShane.Neoforce.Controls;

namespace WindowsGame1
{
    /// <summary>
    /// A picture on a screen: a card zone or slot, turned in quarter steps; Value holds what lies on it.
    /// </summary>
    public class Image : SivForm
    {
        public Texture2D Texture;
        public float DrawOrder = 0.5f;
        public bool Visible = true;
        public object Value;
        public RotateFlipType RotateFlip = RotateFlipType.RotateFlipNone;
        public ContextMenu ContextMenu;

        public enum RotateFlipType
        {
            Rotate90FlipNone = 1,
            Rotate180FlipNone = 2,
            Rotate270FlipNone = 3,
            RotateFlipNone = 4,
        }

        public Image(RectangleF rec, Screen parent)
            : base(parent, typeof(Image), rec)
        {
            OnRightMouseClick += new FormEventHandler(openContextMenu);
        }

        private void openContextMenu(object sender, FormEventData e)
        {
            // The screen packs the mouse state into args when it raises the event.
            MouseState Mouse_State = (MouseState)e.args;
            // While the menu is already open, another right click does nothing.
            if (ContextMenu != null && !ContextMenu.Visible)
            {
                foreach (MenuItem item in ContextMenu.Items)
                {
                    item.Tag = this;
                }
                ContextMenu.StayOnTop = true;
                // Shown one pixel up and left of the pointer, so the pointer lies just inside its
                // corner.
                ContextMenu.Show(null, Mouse_State.X - 1, Mouse_State.Y - 1);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Hidden images also never receive clicks, since the screen gives them depth
            // float.MaxValue.
            if (!Visible)
                return;
            // Turned about the top-left corner, so the anchor moves to keep the image on Rect.
            RectangleF rec = new RectangleF(Rect.X, Rect.Y, Rect.Width, Rect.Height);
            float rotation = 0;
            if (RotateFlip == RotateFlipType.Rotate90FlipNone)
            {
                rotation = MathHelper.Pi / 2;
                // For Rect 10,20 at 100x60 the anchor goes to x 70, and the turned picture covers
                // x 10 to 70 and y 20 to 120.
                rec.X += Rect.Height;
            }
            else if (RotateFlip == RotateFlipType.Rotate180FlipNone)
            {
                rotation = MathHelper.Pi;
                rec.X += Rect.Width;
                rec.Y += Rect.Height;
            }
            else if (RotateFlip == RotateFlipType.Rotate270FlipNone)
            {
                rotation = MathHelper.Pi * 3 / 2;
                rec.Y += Rect.Width;
            }
            My_Extension.Draw(spriteBatch, Texture, rec, null, Color.White, rotation, Vector2.Zero, SpriteEffects.None, DrawOrder);
        }
    }
}
