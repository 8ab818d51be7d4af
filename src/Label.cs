/*
 * Draws one line of text in a SpriteFont at its Rect, left-aligned or centered, over an optional
 * solid background. Its height is set to the font's LineSpacing at construction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WindowsGame1
{
    public class Label : SivForm
    {
        private string _text;
        public string Text
        {
            get { return _text; }
            // Null becomes an empty string; otherwise characters the font lacks are dropped,
            // keeping '\n', because measuring or drawing them with a SpriteFont can throw. Font
            // must already be set, which is why both constructors assign Font before Text, and
            // changing Font later does not refilter the stored text.
            set
            {
                _text = value;
                if (_text == null)
                {
                    _text = "";
                }
                else
                {
                    string new_text = "";
                    foreach (char c in value)
                        if (Font.Characters.Contains(c) || c == '\n')
                            new_text += c;
                    _text = new_text;
                }
            }
        }
        public SpriteFont Font;
        public Color Color;
        public Color BackgroundColor;
        private bool center_align;
        public bool CenterAlign { get { return center_align; } set { center_align = value; } }
        public Label(string text, float x, float y, float width, Screen parent)
            : base(parent, typeof(Label),
                        new RectangleF(x, y, width, Game1.arial12Bold.LineSpacing))
            
        {
            Font = Game1.arial12Bold;
            Color = Color.White;
            Text = text;
            BackgroundColor = Color.Transparent;
        }
        public Label(string name, SpriteFont font, string text, float x, float y,
                     float width, Color color, Screen parent)
            : base(name, parent, typeof(Label),
            new RectangleF(x, y, width, font.LineSpacing))
        {
            Font = font;
            Text = text;
            Color = color;
            BackgroundColor = Color.Transparent;
        }
        public override void Draw(SpriteBatch sb, GameTime gt)
        {
            // Transparent means no background fill at all.
            if(BackgroundColor != Color.Transparent)
            {
                My_Extension.Draw(sb, Game1.whiteTexture, Rect, BackgroundColor);
            }
            if (center_align)
            {
                // Half the spare width: a 200-wide label with text measuring 120 starts 40 pixels
                // in.
                float d = (Rect.Width - Font.MeasureString(Text).X) / 2;
                // Layer depth 0.1 keeps the text in front of cards at 0.4 and divs at 0.5 by
                // default.
                sb.DrawString(Font, _text, new Vector2(d + Rect.X, Rect.Y), Color, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0.1f);
            }
            else
            {
                sb.DrawString(Font, _text, new Vector2(Rect.X, Rect.Y), Color, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0.1f);
            }
        }
    }
}
