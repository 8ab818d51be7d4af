/*
 * A keyboard-driven vertical text menu drawn with a sprite font. Controls must run once per frame:
 * it compares Game1's current and last keyboard states to catch new presses of Up, Down and Enter,
 * wraps the selected index, raises OnSelected on Enter and then copies the current state into the
 * last one. Draw writes each item downward from (200, 200) in the enabled, disabled or red
 * selected colour, and Hide stops drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;

namespace WindowsGame1
{
    public class Menu
    {
        #region Field Region

        List<Texture2D> iconList;

        /// <summary>
        /// The list passed in is kept by reference, so later changes to it show in the next draw.
        /// </summary>
        List<String> itemsList;

        public List<String> ItemsList
        {
            get { return itemsList; }
            set { itemsList = value; }
        }

        /// <summary>
        /// Index of the highlighted item; setting it does not check it against the list size.
        /// </summary>
        int _CurrentItem = 0;

        public int CurrentItem
        {
            get { return _CurrentItem; }
            set { _CurrentItem = value; }
        }

        Game1 parent;

        Color enabledColour;

        Color disabledColour;

        Rectangle selectedRectangle;

        SpriteFont spriteMenuFont;

        Boolean hasIcons;

        Boolean visible = true;

        #endregion

        #region Property Region

        public Color EnabledColour
        {
            get { return enabledColour; }
        }

        public Color DisabledColour
        {
            get { return disabledColour; }
        }

        #endregion

        #region Event Region

        public delegate void SelectedEventHandler(Menu sender, Int32 index);

        public event SelectedEventHandler OnSelected;

        #endregion

        #region Constructor Region

        /// <summary>
        /// Defaults to AntiqueWhite for enabled items and Gray for disabled ones.
        /// </summary>
        public Menu( Game1 parent, List<String> items, Boolean hasIcons, SpriteFont spriteMenuFont)
            : this(parent, items, hasIcons, spriteMenuFont, Color.AntiqueWhite, Color.Gray)
        {
        }

        public Menu(Game1 parent, List<String> items, Boolean hasIcons, SpriteFont spriteMenuFont, Color enabledColour, Color disabledColour)
        {
            //Save parent
            this.parent = parent;

            //Reference the items list
            this.itemsList = items;

            //Load the icons
            this.hasIcons = hasIcons;

            // With icons on, each item string is loaded as a content asset name, one icon per item
            // in item order.
            if (hasIcons == true)
            {
                this.iconList = new List<Texture2D>();
                foreach (String iconAssetName in this.itemsList)
                {
                    Texture2D icon = this.parent.Content.Load<Texture2D>(iconAssetName);
                    this.iconList.Add(icon);
                }
            }


            //Declare the colours
            this.enabledColour = enabledColour;

            this.disabledColour = disabledColour;

            //Reference the sprite font
            this.spriteMenuFont = spriteMenuFont;

        }

        #endregion

        #region Public Method Region

        /// <summary>
        /// A key counts only on the frame it goes down. With three items, Down at index 2 wraps to
        /// 0 and Up at index 0 wraps to 2.
        /// </summary>
        public void Controls()
        {
            // Loop when Down key is pressed
            if (this.parent.keyboard_state.IsKeyDown(Keys.Down) &&
                !this.parent.last_keyboard_state.IsKeyDown(Keys.Down))
            {
                // Increment the selected item
                this.CurrentItem++;

                // Make sure the selected index is still in range
                if (this.CurrentItem >= itemsList.Count)
                    this.CurrentItem = 0;
            }

            // Loop when the Up key is pressed
            if (this.parent.keyboard_state.IsKeyDown(Keys.Up) &&
                !this.parent.last_keyboard_state.IsKeyDown(Keys.Up))
            {
                // Decrement the selected item
                this.CurrentItem--;

                // Make sure the selected index is still int range
                if (this.CurrentItem < 0)
                    this.CurrentItem = this.itemsList.Count - 1;
            }

            // Execute the selected menu item when Enter key is pressed
            if (this.parent.keyboard_state.IsKeyDown(Keys.Enter) &&
                !this.parent.last_keyboard_state.IsKeyDown(Keys.Enter))
            {
                // Raise the selected event
                if (this.OnSelected != null)
                    OnSelected(this, this._CurrentItem);
            }

            // Because the last state is overwritten here, a second call in the same frame sees no
            // new presses.
            this.parent.last_keyboard_state = this.parent.keyboard_state;
        }

        /// <summary>
        /// Only stops drawing; Controls still reacts to keys.
        /// </summary>
        public void Hide()
        {
            visible = false;
        }

        /// <summary>
        /// With icons, a null icon draws its item in the disabled colour, and the selected item is
        /// always red. Each line is LineSpacing + 5 pixels below the one before.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
                return;

            //Preset the start position
            Point currentPosition = new Point(200, 200);

            //Setup the colour
            Color colour = this.EnabledColour;

            //Draw each text field
            for (int i = 0; i < this.itemsList.Count; i++)
            {
                //Change the colour if necessary
                if (this.hasIcons)
                    colour = this.iconList[i] == null ? this.disabledColour : this.EnabledColour;
                else
                    colour = this.EnabledColour;

                if (_CurrentItem == i)
                    colour = Color.Red;


                spriteBatch.DrawString(this.spriteMenuFont, this.itemsList[i], new Vector2(currentPosition.X, currentPosition.Y), colour,
                    0, new Vector2(), 1, SpriteEffects.None, 0);

                currentPosition.Y += this.spriteMenuFont.LineSpacing + 5;
            }

        }

        #endregion

    }
}
