// Stand-in replacement of the TomShane.Neoforce.Controls GUI library (Label, Button, CheckBox, TextBox,
// ComboBox, SpinBox, ListBox, ImageBox, PictureBox, ToolTip), written for this project from the calls its screens make.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TomShane.Neoforce.Controls
{
    public class Label : Control
    {
        public Alignment Alignment { get; set; }
        public Color BackColor { get; set; }

        public Label(Manager manager) : base(manager) { Height = Font.LineSpacing; }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Fill(r, Fade(BackColor));
            DrawText(Text, r, Alignment == Alignment.MiddleCenter, Fore());
        }
    }

    public class Button : Control
    {
        public Button(Manager manager) : base(manager) { Width = 72; Height = 24; }

        internal override void DrawControl(Rectangle r)
        {
            Color back = Manager.Pressed == this && Manager.Hover == this ? new Color(55, 60, 75)
                : Manager.Hover == this ? new Color(105, 115, 140) : new Color(75, 80, 90);
            Manager.Box(r, Back(back), Fade(new Color(150, 150, 150)));
            DrawText(Text, r, true, Fore());
        }
    }

    public class CheckBox : Control
    {
        public bool Checked { get; set; }

        public CheckBox(Manager manager) : base(manager) { Width = 64; Height = 16; }

        internal override void OnClick(MouseEventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }

        internal override void DrawControl(Rectangle r)
        {
            Rectangle box = new Rectangle(r.X, r.Y + (r.Height - 14) / 2, 14, 14);
            Manager.Box(box, Fade(Container.DarkBack), Fade(Color.LightGray));
            if (Checked) Manager.Fill(new Rectangle(box.X + 3, box.Y + 3, 8, 8), Fade(Color.LightGreen));
            DrawText(Text, new Rectangle(r.X + 20, r.Y, r.Width - 20, r.Height), false, Fore());
        }
    }

    /// <summary>Text typed at its end; Backspace deletes, Enter adds a line in Multiline mode.</summary>
    public class TextBox : Control
    {
        int scroll;
        public TextBoxMode Mode { get; set; }
        public bool ReadOnly { get; set; }
        public bool WordWrap { get; set; }
        public ScrollBars ScrollBars { get; set; }

        public TextBox(Manager manager) : base(manager) { Width = 128; Height = Math.Max(20, Font.LineSpacing + 2); }

        internal virtual void TextEdited() { }

        internal override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || ReadOnly) return;
            if (e.Key == Keys.Back && Text.Length > 0) Text = Text.Substring(0, Text.Length - 1);
            else if (e.Key == Keys.Enter && Mode == TextBoxMode.Multiline) Text += "\n";
            else return;
            TextEdited();
        }

        internal override void OnChar(char c)
        {
            if (ReadOnly) return;
            Text += c;
            TextEdited();
        }

        internal override bool OnWheel(int delta)
        {
            if (Mode != TextBoxMode.Multiline) return false;
            scroll -= Math.Sign(delta) * 3;
            return true;
        }

        List<string> Lines(string text, float width)
        {
            List<string> lines = new List<string>();
            foreach (string para in text.Split('\n'))
            {
                string line = "";
                foreach (string word in para.Split(' '))
                {
                    string next = line.Length == 0 ? word : line + " " + word;
                    if (WordWrap && line.Length > 0 && Font.MeasureString(next).X > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else line = next;
                }
                lines.Add(line);
            }
            return lines;
        }

        internal override void DrawControl(Rectangle r)
        {
            if (DrawBorders)
                Manager.Box(r, Back(Container.DarkBack), Fade(Focused ? new Color(120, 160, 230) : Container.Line));
            SpriteFont f = Font;
            string shown = Manager.Safe(f, Mode == TextBoxMode.Password ? new string('*', Text.Length) : Text);
            if (Focused && !ReadOnly && DateTime.Now.Millisecond < 500) shown += "|";
            Color fore = Fore();
            if (Mode == TextBoxMode.Multiline)
            {
                List<string> lines = Lines(shown, r.Width - 8);
                int fit = Math.Max(1, (r.Height - 4) / f.LineSpacing);
                scroll = Math.Max(0, Math.Min(scroll, lines.Count - fit));
                for (int i = scroll; i < lines.Count && i < scroll + fit + 1; i++)
                    Manager.Text(f, lines[i], new Vector2(r.X + 4, r.Y + 2 + (i - scroll) * f.LineSpacing), fore);
            }
            else
            {
                shown = shown.Replace("\n", " ");
                while (shown.Length > 1 && f.MeasureString(shown).X > r.Width - 8) shown = shown.Substring(1);
                Manager.Text(f, shown, new Vector2(r.X + 4, r.Y + (r.Height - f.LineSpacing) / 2), fore);
            }
        }
    }

    /// <summary>Clicking opens Items in a list drawn on top; typing is allowed only when ReadOnly is false.</summary>
    public class ComboBox : TextBox
    {
        int itemIndex = -1;
        DropList list;
        public SyncList<string> Items { get; private set; }
        public int MaxItems { get; set; }
        public event EventHandler ItemIndexChanged;

        public ComboBox(Manager manager) : base(manager)
        {
            Items = new SyncList<string>();
            MaxItems = 5;
            ReadOnly = true;
        }

        /// <summary>Setting it shows that item (-1: none) and raises ItemIndexChanged when it changes.</summary>
        public int ItemIndex
        {
            get { return itemIndex; }
            set
            {
                string[] items = Items.ToArray();
                if (value < -1 || value >= items.Length) return;
                bool changed = value != itemIndex;
                itemIndex = value;
                Text = value < 0 ? "" : items[value];
                if (changed && ItemIndexChanged != null) ItemIndexChanged(this, new EventArgs());
            }
        }

        internal void Choose(int index)
        {
            itemIndex = -2;
            ItemIndex = index;
        }

        internal override void OnMousePress(MouseEventArgs e)
        {
            base.OnMousePress(e);
            if (e.Button != MouseButton.Left || (list != null && Manager.JustClosed == list)) return;
            if (!ReadOnly && e.Position.X < AbsoluteLeft + Width - 20) return;
            string[] items = Items.ToArray();
            if (items.Length == 0) return;
            list = new DropList(this);
            foreach (string s in items) list.Items.Add(new ListBoxItem(s, null));
            list.ItemIndex = itemIndex;
            list.Width = Width;
            list.Height = Math.Min(items.Length, Math.Max(1, MaxItems)) * list.RowHeight + 4;
            list.Left = AbsoluteLeft;
            list.Top = AbsoluteTop + Height + list.Height > Manager.ScreenHeight ? AbsoluteTop - list.Height : AbsoluteTop + Height;
            Manager.Popup = list;
        }

        internal override void DrawControl(Rectangle r)
        {
            base.DrawControl(r);
            Rectangle arrow = new Rectangle(r.Right - 19, r.Y + 1, 18, r.Height - 2);
            Manager.Fill(arrow, Fade(new Color(75, 80, 90)));
            DrawText("v", arrow, true, Fade(Color.White));
        }

        class DropList : ListBox
        {
            readonly ComboBox owner;
            public DropList(ComboBox owner) : base(owner.Manager) { this.owner = owner; Font = owner.Font; }

            internal override void OnMousePress(MouseEventArgs e)
            {
                int i = ItemAt(e.Position);
                if (e.Button != MouseButton.Left || i < 0) return;
                Visible = false;
                owner.Choose(i);
            }

            internal override void DrawControl(Rectangle r)
            {
                Manager.Fill(r, Fade(new Color(35, 35, 40)));
                base.DrawControl(r);
            }
        }
    }

    public class SpinBox : TextBox
    {
        float value;
        const float Minimum = 0;
        public float Maximum { get; set; }
        public float Step { get; set; }
        public int Rounding { get; set; }

        public SpinBox(Manager manager, SpinBoxMode mode) : base(manager)
        {
            Maximum = 100;
            Step = 1;
            Value = 0;
        }

        public float Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(Minimum, Math.Min(Maximum, value));
                Text = Math.Round(this.value, Rounding).ToString("F" + Rounding, CultureInfo.InvariantCulture);
            }
        }

        public void SetValue(int value) { Value = value; }

        internal override void TextEdited()
        {
            float v;
            if (float.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                value = Math.Max(Minimum, Math.Min(Maximum, v));
        }

        internal override void OnMousePress(MouseEventArgs e)
        {
            base.OnMousePress(e);
            if (e.Button != MouseButton.Left || e.Position.X < AbsoluteLeft + Width - 18) return;
            Value += e.Position.Y < AbsoluteTop + Height / 2 ? Step : -Step;
        }

        internal override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || ReadOnly) return;
            if (e.Key == Keys.Up) Value += Step;
            if (e.Key == Keys.Down) Value -= Step;
        }

        internal override void DrawControl(Rectangle r)
        {
            base.DrawControl(r);
            Rectangle up = new Rectangle(r.Right - 17, r.Y + 1, 16, r.Height / 2 - 1);
            Rectangle down = new Rectangle(up.X, r.Y + r.Height / 2, 16, r.Height / 2 - 1);
            Manager.Fill(up, Fade(new Color(75, 80, 90)));
            Manager.Fill(down, Fade(new Color(65, 70, 80)));
            DrawText("+", up, true, Fade(Color.White));
            DrawText("-", down, true, Fade(Color.White));
        }
    }

    public class ListBoxItem
    {
        public string Text { get; set; }
        public object Tag { get; set; }
        public ListBoxItem(string text, object tag) { Text = text; Tag = tag; }
    }

    /// <summary>Click selects an item; double-clicking one raises ItemDoubleClick with that ListBoxItem as sender.</summary>
    public class ListBox : Control
    {
        int scroll;
        public SyncList<ListBoxItem> Items { get; private set; }
        public int ItemIndex { get; set; }
        public event EventHandler ItemDoubleClick;

        public ListBox(Manager manager) : base(manager) { Items = new SyncList<ListBoxItem>(); ItemIndex = -1; }

        internal int RowHeight { get { return Font.LineSpacing + 2; } }

        internal int ItemAt(Point p)
        {
            int y = p.Y - AbsoluteTop - 2;
            int i = y < 0 ? -1 : scroll + y / RowHeight;
            return i < Items.Count ? i : -1;
        }

        internal override void OnMousePress(MouseEventArgs e)
        {
            base.OnMousePress(e);
            if (e.Button == MouseButton.Left) ItemIndex = ItemAt(e.Position);
        }

        internal override void OnDoubleClick(MouseEventArgs e)
        {
            base.OnDoubleClick(e);
            ListBoxItem[] items = Items.ToArray();
            int i = ItemAt(e.Position);
            if (i >= 0 && i < items.Length && ItemDoubleClick != null) ItemDoubleClick(items[i], e);
        }

        internal override bool OnWheel(int delta)
        {
            scroll = Math.Max(0, Math.Min(scroll - Math.Sign(delta) * 3, Items.Count - (Height - 4) / RowHeight));
            return true;
        }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Box(r, Back(Container.DarkBack), Fade(Container.Line));
            ListBoxItem[] items = Items.ToArray();
            MouseState ms = Mouse.GetState();
            for (int i = scroll; i < items.Length; i++)
            {
                Rectangle row = new Rectangle(r.X + 2, r.Y + 2 + (i - scroll) * RowHeight, r.Width - 4, RowHeight);
                if (row.Y > r.Bottom) break;
                if (i == ItemIndex) Manager.Fill(row, Fade(new Color(70, 90, 140)));
                else if (Manager.Hover == this && row.Contains(ms.X, ms.Y)) Manager.Fill(row, Fade(new Color(60, 60, 70)));
                DrawText(items[i].Text, new Rectangle(row.X + 4, row.Y, row.Width - 4, row.Height), false, Fore());
            }
        }
    }

    public class ImageBox : Control
    {
        public Texture2D Image { get; set; }
        public SizeMode SizeMode { get; set; }

        public ImageBox(Manager manager) : base(manager) { }

        internal virtual int Turns { get { return 0; } }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Fill(r, Fade(Color));
            DrawImage(r, Fade(Color.White));
        }

        /// <summary>Draws Image into r, turned by Turns quarter turns (a turned image fills r turned).</summary>
        internal void DrawImage(Rectangle r, Color c)
        {
            Texture2D img = Image;
            if (img == null || img.IsDisposed) return;
            bool side = Turns % 2 == 1;
            float iw = side ? img.Height : img.Width, ih = side ? img.Width : img.Height;
            float w = r.Width, h = r.Height;
            Vector2 center = new Vector2(r.X + r.Width / 2f, r.Y + r.Height / 2f);
            if (SizeMode == SizeMode.Zoomed)
            {
                float s = Math.Min(w / iw, h / ih);
                w = iw * s; h = ih * s;
            }
            else if (SizeMode == SizeMode.Normal)
            {
                w = iw; h = ih;
                center = new Vector2(r.X + w / 2, r.Y + h / 2);
            }
            Vector2 scale = side ? new Vector2(h / img.Width, w / img.Height) : new Vector2(w / img.Width, h / img.Height);
            Manager.SpriteBatch.Draw(img, center, null, c, Turns * MathHelper.PiOver2,
                new Vector2(img.Width / 2f, img.Height / 2f), scale, SpriteEffects.None, 0);
        }
    }

    public class PictureBox : ImageBox
    {
        public enum RotateFlipType { RotateFlipNone, Rotate90FlipNone }

        public RotateFlipType RotateFlip { get; set; }
        public int CardIndex { get; set; }

        public PictureBox(Manager manager) : base(manager) { }

        internal override int Turns { get { return (int)RotateFlip; } }
    }

    public class ToolTip : Control
    {
        public ToolTip(Manager manager) : base(manager) { }
    }
}
