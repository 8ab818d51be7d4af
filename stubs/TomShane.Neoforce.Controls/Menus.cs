// Stand-in replacement of the TomShane.Neoforce.Controls GUI library (ContextMenu and MenuItem),
// written for this project from the calls its screens make.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TomShane.Neoforce.Controls
{
    public class MenuItem
    {
        public string Text { get; set; }
        public object Tag { get; set; }
        public event EventHandler Click;

        public MenuItem(string text) { Text = text; }

        internal void RaiseClick(EventArgs e) { if (Click != null) Click(this, e); }
    }

    /// <summary>
    /// Show opens it on top at (x, y), 22 pixels an item; a click on an item closes it and raises the
    /// item's Click with the MenuItem as sender; a click elsewhere closes it.
    /// </summary>
    public class ContextMenu : Control
    {
        const int ItemHeight = 22;
        public List<MenuItem> Items { get; private set; }

        public ContextMenu(Manager manager) : base(manager)
        {
            Items = new List<MenuItem>();
            Visible = false;
        }

        public void Show(Control sender, int x, int y)
        {
            lock (Manager.Sync)
            {
                int w = 120;
                foreach (MenuItem item in Items) w = Math.Max(w, (int)Font.MeasureString(Manager.Safe(Font, item.Text)).X + 24);
                Width = w;
                Height = Items.Count * ItemHeight + 2;
                Left = x + w > Manager.ScreenWidth ? x - w : x;
                Top = y + Height > Manager.ScreenHeight ? y - Height : y;
                if (Manager.Popup != null && Manager.Popup != this) Manager.Popup.Visible = false;
                Visible = true;
                Manager.Popup = this;
            }
        }

        int ItemAt(Point p)
        {
            int i = (p.Y - AbsoluteTop - 1) / ItemHeight;
            return p.Y > AbsoluteTop && i < Items.Count ? i : -1;
        }

        internal override void OnMousePress(MouseEventArgs e)
        {
            int i = ItemAt(e.Position);
            if (e.Button != MouseButton.Left || i < 0) return;
            Visible = false;
            Items[i].RaiseClick(e);
        }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Box(r, Fade(new Color(40, 40, 45)), Fade(Container.Line));
            MouseState ms = Mouse.GetState();
            int hover = Manager.Hover == this ? ItemAt(new Point(ms.X, ms.Y)) : -1;
            for (int i = 0; i < Items.Count; i++)
            {
                Rectangle row = new Rectangle(r.X + 1, r.Y + 1 + i * ItemHeight, r.Width - 2, ItemHeight);
                if (i == hover) Manager.Fill(row, Fade(new Color(70, 90, 140)));
                DrawText(Items[i].Text, new Rectangle(row.X + 8, row.Y, row.Width - 8, row.Height), false, Fore());
            }
        }
    }
}
