// Stand-in replacement of the TomShane.Neoforce.Controls GUI library (containers: Container, Panel,
// SideBar, SideBarPanel, Window, Dialog, TabControl), written for this project from the calls its screens make.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TomShane.Neoforce.Controls
{
    /// <summary>Add puts a child into ClientArea, so the child's Parent is ClientArea and its Parent the container.</summary>
    public class Container : Control
    {
        internal static readonly Color DarkBack = new Color(30, 30, 30) * 0.8f, Line = new Color(110, 110, 110);

        public Control ClientArea { get; private set; }
        public override int ClientWidth { get { return ClientArea.Width; } }
        public override int ClientHeight { get { return ClientArea.Height; } }

        public Container(Manager manager) : base(manager)
        {
            ClientArea = new Control(manager) { Passive = true };
            base.Add(ClientArea);
            Layout();
        }

        public override void Add(Control control) { ClientArea.Add(control); }

        /// <summary>Where ClientArea lies, relative to the container.</summary>
        internal virtual Rectangle ClientRect { get { return new Rectangle(0, 0, Width, Height); } }

        protected override void Layout()
        {
            if (ClientArea == null) return;
            Rectangle r = ClientRect;
            ClientArea.SetBounds(r.X, r.Y, r.Width, r.Height);
        }

        internal override void DrawControl(Rectangle r) { Manager.Fill(r, Back(DarkBack)); }
    }

    public class Panel : Container
    {
        public BevelBorder BevelBorder { get; set; }
        public BevelStyle BevelStyle { get; set; }
        public int BevelMargin { get; set; }

        public Panel(Manager manager) : base(manager) { }

        internal override Rectangle ClientRect { get { return new Rectangle(2, 2, Width - 4, Height - 4); } }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Box(r, Back(DarkBack), BevelBorder == BevelBorder.None ? Color.Transparent : Fade(Line));
        }
    }

    public class SideBar : Panel
    {
        public SideBar(Manager manager) : base(manager) { }
    }

    public class SideBarPanel : Container
    {
        public SideBarPanel(Manager manager) : base(manager) { }
    }

    public class Window : Container
    {
        internal const int CaptionHeight = 24;
        public bool Shadow { get; set; }
        public bool IconVisible { get; set; }

        public Window(Manager manager) : base(manager) { Width = 300; Height = 200; }

        internal override Rectangle ClientRect { get { return new Rectangle(2, CaptionHeight, Width - 4, Height - CaptionHeight - 2); } }

        Rectangle CloseBox { get { return new Rectangle(AbsoluteLeft + Width - 22, AbsoluteTop + 3, 18, 18); } }

        /// <summary>Shows the window and keeps input away from everything else until Close.</summary>
        public void ShowModal()
        {
            lock (Manager.Sync)
            {
                Visible = true;
                Manager.Modals.Remove(this);
                Manager.Modals.Add(this);
            }
        }

        public void Center()
        {
            Left = (Manager.ScreenWidth - Width) / 2;
            Top = (Manager.ScreenHeight - Height) / 2;
        }

        /// <summary>Hides the window and removes it from the manager.</summary>
        public void Close()
        {
            Visible = false;
            Dispose();
        }

        internal override void OnMousePress(MouseEventArgs e)
        {
            base.OnMousePress(e);
            if (e.Button == MouseButton.Left && CloseBox.Contains(e.Position)) Close();
        }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Box(r, Back(new Color(45, 45, 50)), Fade(Line));
            Rectangle bar = new Rectangle(r.X + 1, r.Y + 1, r.Width - 2, CaptionHeight - 2);
            Manager.Fill(bar, Fade(new Color(55, 70, 110)));
            DrawText(Text, new Rectangle(bar.X + 6, bar.Y, bar.Width - 30, bar.Height), false, Fade(Color.White));
            Rectangle x = CloseBox;
            Manager.Box(x, Fade(new Color(90, 50, 50)), Fade(Line));
            DrawText("X", x, true, Fade(Color.White));
        }
    }

    public class Dialog : Window
    {
        public Label Caption { get; private set; }
        public Label Description { get; private set; }

        public Dialog(Manager manager) : base(manager)
        {
            Caption = new Label(manager) { Left = 8, Top = 6, Width = 280 };
            Description = new Label(manager) { Left = 8, Top = 8 + Caption.Height, Width = 280 };
            Add(Caption);
            Add(Description);
        }
    }

    public class TabPage : Control
    {
        public TabPage(Manager manager) : base(manager) { Passive = true; }
    }

    public class TabControl : Container
    {
        readonly List<TabPage> pages = new List<TabPage>();
        int selected;

        public TabControl(Manager manager) : base(manager) { }

        public TabPage[] TabPages { get { return pages.ToArray(); } }

        public TabPage AddPage(string text)
        {
            TabPage page = new TabPage(Manager) { Text = text };
            pages.Add(page);
            Add(page);
            Layout();
            return page;
        }

        internal override Rectangle ClientRect { get { return new Rectangle(2, 24, Width - 4, Height - 26); } }

        protected override void Layout()
        {
            base.Layout();
            if (ClientArea == null) return;
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].SetBounds(0, 0, ClientArea.Width, ClientArea.Height);
                pages[i].Visible = i == selected;
            }
        }

        Rectangle Tab(int i)
        {
            int x = AbsoluteLeft + 2;
            for (int j = 0; j < i; j++) x += (int)Font.MeasureString(pages[j].Text).X + 20;
            return new Rectangle(x, AbsoluteTop + 2, (int)Font.MeasureString(pages[i].Text).X + 18, 22);
        }

        internal override void OnMousePress(MouseEventArgs e)
        {
            base.OnMousePress(e);
            for (int i = 0; i < pages.Count; i++)
                if (Tab(i).Contains(e.Position)) { selected = i; Layout(); }
        }

        internal override void DrawControl(Rectangle r)
        {
            Manager.Box(new Rectangle(r.X, r.Y + 23, r.Width, r.Height - 23), Back(DarkBack), Fade(Line));
            for (int i = 0; i < pages.Count; i++)
            {
                Rectangle t = Tab(i);
                Manager.Box(t, Fade(i == selected ? new Color(80, 90, 120) : new Color(50, 50, 55)), Fade(Line));
                DrawText(pages[i].Text, t, true, Fore());
            }
        }
    }
}
