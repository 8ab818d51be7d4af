// Stand-in replacement of the TomShane.Neoforce.Controls GUI library (the Control base class),
// written for this project from the calls its screens make.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TomShane.Neoforce.Controls
{
    public class Control
    {
        Control parent;
        readonly List<Control> children = new List<Control>();
        int width = 64, height = 64;
        string text = "";
        SpriteFont font;
        Color? color, textColor;

        public Manager Manager { get; private set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get { return width; } set { width = value; Layout(); } }
        public int Height { get { return height; } set { height = value; Layout(); } }
        public virtual int ClientWidth { get { return Width; } }
        public virtual int ClientHeight { get { return Height; } }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool Passive { get; set; }
        public bool StayOnTop { get; set; }
        public bool AllowDragDrop { get; set; }
        public bool DrawBorders { get; set; }
        public byte Alpha { get; set; }
        public Anchors Anchor { get; set; }
        public Margins Margins { get; set; }
        public Margins ClientMargins { get; set; }
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
        public bool Movable { get; set; }
        public bool Resizable { get; set; }
        public bool OutlineMoving { get; set; }
        public bool OutlineResizing { get; set; }
        public ToolTip ToolTip { get; set; }
        public virtual string Text { get { return text; } set { text = value ?? ""; } }
        public Color Color { get { return color ?? Color.Transparent; } set { color = value; } }
        public Color TextColor { get { return textColor ?? Color.White; } set { textColor = value; } }
        public SpriteFont Font { get { return font ?? Manager.Font; } set { font = value; } }

        public event EventHandler Click, DoubleClick;
        public event MouseEventHandler MouseOver, MousePress, Drag, Drop;
        public event KeyEventHandler KeyDown;

        public Control(Manager manager)
        {
            Manager = manager;
            Visible = Enabled = DrawBorders = true;
            Alpha = 255;
        }

        public virtual void Init() { }
        public void Refresh() { }

        public Control Parent
        {
            get { return parent; }
            set
            {
                if (value != null) value.Add(this);
                else lock (Manager.Sync) Detach();
            }
        }

        /// <summary>A snapshot of the children, safe to walk while other threads change them.</summary>
        public IEnumerable<Control> Controls { get { lock (Manager.Sync) return children.ToArray(); } }

        public virtual void Add(Control control)
        {
            lock (Manager.Sync)
            {
                control.Detach();
                control.parent = this;
                children.Add(control);
            }
        }

        internal void Detach()
        {
            if (parent != null) parent.children.Remove(this);
            else Manager.Roots.Remove(this);
            parent = null;
        }

        public virtual void Dispose()
        {
            lock (Manager.Sync)
            {
                Detach();
                Manager.Forget(this);
            }
        }

        public bool Focused
        {
            get { return Manager.Focus == this; }
            set
            {
                if (value) Manager.Focus = this;
                else if (Manager.Focus == this) Manager.Focus = null;
            }
        }

        public int AbsoluteLeft { get { return parent == null ? Left : parent.AbsoluteLeft + Left; } }
        public int AbsoluteTop { get { return parent == null ? Top : parent.AbsoluteTop + Top; } }
        public Rectangle AbsoluteRect { get { return new Rectangle(AbsoluteLeft, AbsoluteTop, Width, Height); } }

        internal bool IsInside(Control other)
        {
            for (Control c = this; c != null; c = c.parent)
                if (c == other) return true;
            return false;
        }

        internal void SetBounds(int left, int top, int w, int h)
        {
            Left = left; Top = top; width = w; height = h; Layout();
        }

        protected virtual void Layout() { }

        internal virtual void OnMouseOver(MouseEventArgs e) { if (MouseOver != null) MouseOver(this, e); }
        internal virtual void OnMousePress(MouseEventArgs e) { if (MousePress != null) MousePress(this, e); }
        internal virtual void OnClick(MouseEventArgs e) { if (Click != null) Click(this, e); }
        internal virtual void OnDoubleClick(MouseEventArgs e) { if (DoubleClick != null) DoubleClick(this, e); }
        internal virtual void OnKeyDown(KeyEventArgs e) { if (KeyDown != null) KeyDown(this, e); }
        internal virtual void OnChar(char c) { }
        internal virtual bool OnWheel(int delta) { return false; }
        internal void RaiseDrag(MouseEventArgs e) { if (Drag != null) Drag(this, e); }
        internal void RaiseDrop(MouseEventArgs e) { if (Drop != null) Drop(this, e); }

        internal virtual void DrawControl(Rectangle r) { }

        /// <summary>The colour with the control's Alpha, and dimmed when it or a parent is disabled.</summary>
        internal Color Fade(Color c)
        {
            for (Control a = this; a != null; a = a.parent)
                if (!a.Enabled) c *= 0.5f;
            return c * (Alpha / 255f);
        }

        internal Color Back(Color fallback) { return Fade(color ?? fallback); }

        /// <summary>The text colour: the one set, else black on light backgrounds and white elsewhere.</summary>
        internal Color Fore()
        {
            if (textColor.HasValue) return Fade(textColor.Value);
            Color b = Color;
            return Fade(color.HasValue && b.A > 100 && b.R + b.G + b.B > 420 ? Color.Black : Color.White);
        }

        internal void DrawText(string s, Rectangle r, bool center, Color c)
        {
            SpriteFont f = Font;
            Vector2 size = f.MeasureString(Manager.Safe(f, s));
            float x = center ? r.X + (r.Width - size.X) / 2 : r.X;
            Manager.Text(f, s, new Vector2(x, r.Y + (r.Height - size.Y) / 2), c);
        }
    }
}
