/*
 * Fills its Rect with a single color by tinting the shared white texture, drawn unrotated at its
 * own layer depth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WindowsGame1
{
     class Div : SivForm
    {
        public Texture2D Texture;
        public Color Color;
        public float DrawOrder = 0.5f;
        public Div(string name, RectangleF rec, Color color, float draw_order, Screen parent)
            : base (name, parent, typeof(Div), rec)
        {
            Texture = Game1.whiteTexture;
            Color = color;
            DrawOrder = draw_order;
            Parent = parent;
        }
        /// <summary>
        /// Leaves DrawOrder at its default of 0.5.
        /// </summary>
        public Div(string name, RectangleF rec, Color color, Screen parent)
            : base(name, parent, typeof(Div), rec)
        {
            Texture = Game1.whiteTexture;
            Color = color;
            Parent = parent;
        }
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            My_Extension.Draw(spriteBatch, Texture, Rect, null, Color, 0, new Vector2(0, 0), SpriteEffects.None, DrawOrder);
        }
    }
}
