using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TomShane.Neoforce.Controls;

namespace WindowsGame1
{
    /// <summary>
    /// Base of the game's screens. Game1 raises the input events on the current screen; the screen
    /// hands each mouse event to the frontmost of its forms under the mouse that handles it (unless NoSiv), and holds
    /// its own Manager, so only the current screen's controls are updated and drawn.
    /// </summary>
    public class Screen
    {
        public Game1 main_game;
        public ServerConnect server;
        public Manager Manager;
        public SivEventHandler ScreenEvent;
        public Texture2D BackgroundImage;
        public bool NoSiv = false;

        public MouseEventHandler OnClick;
        public MouseEventHandler OnDoubleClick;
        public MouseEventHandler OnMouseUp;
        public MouseEventHandler OnMouseDown;
        public MouseEventHandler OnMouseMove;
        public MouseEventHandler OnMouseEnter;
        public MouseEventHandler OnMouseLeave;
        public MouseEventHandler OnMouseHover;
        public MouseEventHandler OnRightMouseClick;
        public MouseEventHandler OnRightMouseUp;
        public MouseEventHandler OnRightMouseDown;
        public MouseEventHandler OnMiddleMouseClick;
        public MouseEventHandler OnMiddleMouseUp;
        public MouseEventHandler OnMiddleMouseDown;
        public MouseScrollEventHandler OnMouseScroll;
        public KeyboardEventHandler OnKeysPress;
        public KeyboardEventHandler OnKeysDown;
        public KeyboardEventHandler OnKeysUp;

        private List<SivForm> forms = new List<SivForm>();

        public Screen(string name, SivEventHandler screenEvent, Game1 parent, Manager manager)
        {
            ScreenEvent = screenEvent;
            main_game = parent;
            Manager = new Manager(parent, parent.graphics, "Default");
            Manager.Initialize();

            OnClick += (mouse, last) => FormEvent(mouse, f => f.OnClick);
            OnDoubleClick += (mouse, last) => FormEvent(mouse, f => f.OnDoubleClick);
            OnRightMouseClick += (mouse, last) => FormEvent(mouse, f => f.OnRightMouseClick);
            OnRightMouseDown += (mouse, last) => FormEvent(mouse, f => f.OnRightMouseDown);
            OnMouseHover += (mouse, last) => FormEvent(mouse, f => f.OnMouseHover);
        }

        internal void AddForm(SivForm form)
        {
            lock (forms)
                forms.Add(form);
        }

        internal void RemoveForm(SivForm form)
        {
            lock (forms)
                forms.Remove(form);
        }

        private SivForm[] Forms()
        {
            lock (forms)
                return forms.ToArray();
        }

        // Smaller is nearer the front, as SpriteSortMode.BackToFront draws it.
        private static float DrawOrder(SivForm form)
        {
            if (form is CardForm)
                return ((CardForm)form).DrawOrder;
            if (form is Image)
                return ((Image)form).Visible ? ((Image)form).DrawOrder : float.MaxValue;
            if (form is Div)
                return ((Div)form).DrawOrder;
            return 0.1f;
        }

        private void FormEvent(Microsoft.Xna.Framework.Input.MouseState mouse, System.Func<SivForm, FormEventHandler> handler)
        {
            if (NoSiv)
                return;
            SivForm front = null;
            foreach (SivForm form in Forms())
                if (handler(form) != null && form.Rect.Contains(new Point(mouse.X, mouse.Y)) && DrawOrder(form) != float.MaxValue
                    && (front == null || DrawOrder(form) <= DrawOrder(front)))
                    front = form;
            // The screen's worker threads (receiver, timers) change its card lists under the same lock.
            if (front != null)
                lock (this)
                    handler(front)(front, new FormEventData(typeof(Microsoft.Xna.Framework.Input.MouseState), mouse));
        }

        public virtual void Start(Command command)
        {
        }

        public virtual void End(Command command)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            lock (this)
            {
                foreach (SivForm form in Forms())
                {
                    form.Update(gameTime);
                    form.UpdateMove(gameTime);
                }
                Manager.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws the background over the window and the forms in one batch sorted by depth, then
        /// the screen's controls on top.
        /// </summary>
        public virtual void Draw(GraphicsDeviceManager graphics, SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            spriteBatch.Draw(BackgroundImage, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight),
                null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);
            foreach (SivForm form in Forms())
                form.Draw(spriteBatch, gameTime);
            spriteBatch.End();
            Manager.Draw(gameTime);
        }
    }
}
