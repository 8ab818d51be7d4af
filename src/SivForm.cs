using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WindowsGame1
{
    /// <summary>
    /// Base of the forms a Screen draws itself (cards, zones, labels, panels). A form registers
    /// with its parent screen, which hands it the mouse events and drives its moves.
    /// </summary>
    public class SivForm
    {
        public Screen Parent;
        private RectangleF rect;
        public RectangleF Rect { get { return rect; } }

        public FormEventHandler OnClick;
        public FormEventHandler OnDoubleClick;
        public FormEventHandler OnRightMouseClick;
        public FormEventHandler OnRightMouseDown;
        public FormEventHandler OnMouseHover;

        private bool moving;
        private Vector2 target;
        private float speed;
        private Action moveCallback;

        public SivForm(string name, Screen parent, Type type, RectangleF rec)
        {
            Parent = parent;
            rect = rec;
            parent.AddForm(this);
        }

        public SivForm(Screen parent, Type type, RectangleF rec)
            : this(type.Name, parent, type, rec)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
        }

        public void Delete()
        {
            moving = false;
            Parent.RemoveForm(this);
        }

        public void MoveBySpeed(float x, float y, float speed)
        {
            MoveBySpeed(x, y, speed, null);
        }

        /// <summary>
        /// Moves Rect to (x, y) at speed pixels a second, then calls callback. The screen drives
        /// the move in its Update.
        /// </summary>
        public void MoveBySpeed(float x, float y, float speed, Action callback)
        {
            target = new Vector2(x, y);
            this.speed = speed;
            moveCallback = callback;
            moving = true;
        }

        internal void UpdateMove(GameTime gameTime)
        {
            if (!moving)
                return;
            Vector2 position = new Vector2(rect.X, rect.Y);
            Vector2 way = target - position;
            float step = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (way.Length() > step)
            {
                position += Vector2.Normalize(way) * step;
                rect.X = position.X;
                rect.Y = position.Y;
                return;
            }
            rect.X = target.X;
            rect.Y = target.Y;
            moving = false;
            Action callback = moveCallback;
            moveCallback = null;
            if (callback != null)
                callback();
        }
    }
}
