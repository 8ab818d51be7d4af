/*
 * Draws one card as a form: the face texture when FaceUp, otherwise a back texture, placed in the
 * form's Rect and turned in quarter steps chosen by RotateFlip, with an optional frame of four
 * strips around it. Textures come from a constructor or LoadTexture, and Draw paints nothing until
 * the face texture is non-null. A right mouse event opens the attached ContextMenu near the cursor
 * after setting every item's Tag to this form. Draw rewrites Rotation from RotateFlip on each
 * call, so RotateFlip is the setting that persists.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using TomShane.Neoforce.Controls;

namespace WindowsGame1
{
    public class CardForm : SivForm
    {
        private Card card;
        private Texture2D texture;
        private Texture2D backTexture;
        /// <summary>
        /// Angle in radians for the card image; Draw overwrites it from RotateFlip whenever a face
        /// texture is present, so a value assigned here does not survive the next Draw.
        /// </summary>
        public float Rotation = 0;
        public SpriteEffects effects = new SpriteEffects();

        public Card Card
        {
            get { return card; }
            set
            {
                card = value;
            }
        }

        public Texture2D Texture
        {
            get
            {
                return texture;
            }
        }
        private RotateFlipType rotateFlip = RotateFlipType.RotateFlipNone;
        public RotateFlipType RotateFlip { get { return rotateFlip; } set { rotateFlip = value; } }       

        /// <summary>
        /// Chooses between the face texture and the back texture in Draw.
        /// </summary>
        public bool FaceUp = true;
        public ContextMenu ContextMenu;

        public Rectangle? Source_Rectangle = null;
        public Color color = Color.White;
        public Vector2 Origin = new Vector2(0, 0);
        public Vector2 Scale = new Vector2(1, 1);
        /// <summary>
        /// Layer depth handed to every draw call for both the image and the border.
        /// </summary>
        public float DrawOrder = 0.4f;

        public bool Border = true;
        public float BorderWidth = 2f;
        public Color BorderColor = Color.Gray;

        /// <summary>
        /// Any value other than the three rotations, including the default RotateFlipNone, is drawn
        /// unrotated.
        /// </summary>
        public enum RotateFlipType
        {
            Rotate90FlipNone = 1,   // 90
            Rotate180FlipNone = 2,  // 180
            Rotate270FlipNone = 3,  // 270
            RotateFlipNone = 4,
        }

        /// <summary>
        /// Loads the back image from the content manager itself and opens the menu on a right mouse
        /// click event.
        /// </summary>
        public CardForm(Card card, RectangleF rec, Texture2D cardTexture, ContentManager content, Screen parent)
            : base(card.CardName, parent, typeof(CardForm), rec)
        {            
            Card = card;
            backTexture = content.Load<Texture2D>("Resources/image/back");
            texture = cardTexture;
            OnRightMouseClick += new FormEventHandler(openContextMenu);
        }

        /// <summary>
        /// Takes an already loaded back texture and opens the menu on the right mouse down event
        /// instead of the click event.
        /// </summary>
        public CardForm(Card card, RectangleF rec, Texture2D cardTexture, Texture2D back, Screen parent)
            : base(card.CardName, parent, typeof(CardForm), rec)
        {
            Card = card;
            backTexture = back;
            texture = cardTexture;
            OnRightMouseDown += new FormEventHandler(openContextMenu);
        }

        /// <summary>
        /// Builds the face asset name by turning every "gif" in CardImg into "data", so
        /// "cards/x.gif" loads "Resources/cards/x.data".
        /// </summary>
        public void LoadTexture(ContentManager content)
        {
            backTexture = content.Load<Texture2D>("Resources/image/back");
            texture = content.Load<Texture2D>("Resources/" + card.CardImg.Replace("gif", "data"));
        }

        private void openContextMenu(object sender, FormEventData e)
        {
            // The event must carry a MouseState in args; any other payload makes this cast throw.
            MouseState Mouse_State = (MouseState)e.args;
            // Does nothing while the menu is already open, so repeated right clicks do not
            // reposition it.
            if (ContextMenu != null && !ContextMenu.Visible)
            {
                foreach (MenuItem item in ContextMenu.Items)
                {
                    item.Tag = this;
                }
                int x, y;
                // Assumes 22 pixels per item plus 2; with 3 items, cursor Y 700 and target height
                // 720, 700+66+2=768 exceeds 720, so the menu opens above at Y 632.
                if (Mouse_State.Y + 22 * ContextMenu.Items.Count + 2 > ContextMenu.Manager.TargetHeight)
                {
                    x = Mouse_State.X - 1;
                    y = Mouse_State.Y - 22 * ContextMenu.Items.Count - 2;
                }
                else
                {
                    x = Mouse_State.X - 1;
                    y = Mouse_State.Y - 1;
                }
                ContextMenu.StayOnTop = true;
                ContextMenu.Show(null, x, y);
            }
        }

        public void RotateWithEffect(RotateFlipType newRotation)
        {
        }
        public override void Update(GameTime gameTime)
        {
        }
        private void Draw_Horizontal_Line(SpriteBatch sb, float y)
        {
            My_Extension.Draw(sb, Game1.whiteTexture,
                new RectangleF(Rect.X - BorderWidth, y, Rect.Width + BorderWidth * 2, BorderWidth), Source_Rectangle,
                BorderColor, Rotation, Origin, effects, DrawOrder);
        }
        private void Draw_Vertical_Line(SpriteBatch sb, float x)
        {
            My_Extension.Draw(sb, Game1.whiteTexture,
                 new RectangleF(x, Rect.Y - BorderWidth, BorderWidth, Rect.Height + BorderWidth * 2), Source_Rectangle,
                 BorderColor, Rotation, Origin, effects, DrawOrder);
        }
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Without a face texture neither image nor border is drawn, even when face down.
            if (texture != null)
            {
                // main_rec is the anchor passed to the rotated image draw; temp_rec is the
                // unrotated box the border surrounds, with width and height swapped for quarter
                // turns.
                RectangleF main_rec = new RectangleF(Rect.X, Rect.Y, Rect.Width, Rect.Height);
                RectangleF temp_rec = new RectangleF(Rect.X, Rect.Y, Rect.Width, Rect.Height);

                // For a 60x80 card at (100,200) the image is anchored at (160,280) and turned by
                // pi.
                if (RotateFlip == RotateFlipType.Rotate180FlipNone)
                {
                    Rotation = MathHelper.Pi;
                    main_rec.X += main_rec.Width;
                    main_rec.Y += main_rec.Height;
                }
                else if (RotateFlip == RotateFlipType.Rotate270FlipNone)
                {
                    // Same card: anchor (100,260), turned three quarters; the border box becomes
                    // 80x60 at (100,200).
                    Rotation = MathHelper.Pi * 3 / 2;
                    main_rec.Y += main_rec.Width;
                    temp_rec.Width = Rect.Height;
                    temp_rec.Height = Rect.Width;
                }
                else if (RotateFlip == RotateFlipType.Rotate90FlipNone)
                {
                    // Same card: anchor (180,200), turned a quarter; the border box becomes 80x60
                    // at (100,200).
                    Rotation = MathHelper.Pi / 2;
                    main_rec.X += main_rec.Height;
                    temp_rec.Width = Rect.Height;
                    temp_rec.Height = Rect.Width;
                }
                else
                {
                    Rotation = 0;
                }

                if (FaceUp)
                {
                    // Only a card whose type is exactly "climax", ignoring case, takes this
                    // branch.
                    if (this.Card.CardType.ToLower().Contains("climax") && (this.Card.CardType.ToLower() == "climax"))
                    {
                        // Upright or half turned, the climax image is drawn a quarter turn from
                        // (X+Width, Y) with width and height swapped.
                        if(RotateFlip == RotateFlipType.RotateFlipNone || RotateFlip == RotateFlipType.Rotate180FlipNone)
                        {
                            float climaxRotation = MathHelper.Pi / 2;
                            My_Extension.Draw(spriteBatch, texture, new RectangleF(
                                Rect.X + Rect.Width, Rect.Y, Rect.Height, Rect.Width), Source_Rectangle,
                                color, climaxRotation, Origin, Scale, effects, DrawOrder);
                        } else {
                            // At a quarter or three-quarter turn the climax image is drawn
                            // unrotated in a box of swapped size at Rect's corner.
                            main_rec.X = Rect.X;
                            main_rec.Y = Rect.Y;
                            main_rec.Width = Rect.Height;
                            main_rec.Height = Rect.Width;
                            My_Extension.Draw(spriteBatch, texture, main_rec, Source_Rectangle,
                                color, 0, Origin, Scale, effects, DrawOrder);
                        }
                    }
                    else
                    {
                        My_Extension.Draw (spriteBatch, texture, main_rec, Source_Rectangle,
                            color, Rotation, Origin, Scale, effects, DrawOrder);
                    }
                }
                else
                {
                    // The back uses the same anchor and rotation as the face would.
                    My_Extension.Draw(spriteBatch, backTexture, main_rec, Source_Rectangle,
                        color, Rotation, Origin, Scale, effects, DrawOrder);
                }
                
                // Four strips BorderWidth thick, never rotated; the top and bottom strips extend
                // BorderWidth past each side to fill the corners, e.g. width 2 on a 60x80 box at
                // (100,200) gives a top strip at (98,198) sized 64x2.
                if (this.Border)
                {                                        
                    My_Extension.Draw(spriteBatch, Game1.whiteTexture,
                         new RectangleF(temp_rec.X - BorderWidth, temp_rec.Y - BorderWidth,
                             temp_rec.Width + BorderWidth * 2, BorderWidth), Source_Rectangle,
                         BorderColor, 0, Origin, effects, DrawOrder);
                    My_Extension.Draw(spriteBatch, Game1.whiteTexture,
                         new RectangleF(temp_rec.X - BorderWidth, temp_rec.Y + temp_rec.Height,
                             temp_rec.Width + BorderWidth * 2, BorderWidth), Source_Rectangle,
                         BorderColor, 0, Origin, effects, DrawOrder);
                    My_Extension.Draw(spriteBatch, Game1.whiteTexture,
                         new RectangleF(temp_rec.X - BorderWidth, temp_rec.Y - BorderWidth,
                             BorderWidth, temp_rec.Height + BorderWidth * 2), Source_Rectangle,
                         BorderColor, 0, Origin, effects, DrawOrder);
                    My_Extension.Draw(spriteBatch, Game1.whiteTexture,
                         new RectangleF(temp_rec.X + temp_rec.Width, temp_rec.Y - BorderWidth,
                             BorderWidth, temp_rec.Height + BorderWidth * 2), Source_Rectangle,
                         BorderColor, 0, Origin, effects, DrawOrder);
                }
            }
        }

    }
}
