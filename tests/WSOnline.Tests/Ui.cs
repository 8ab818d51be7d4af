/*
 * Uses reflection to read and write the screens' private fields, call their non-public methods and
 * walk a Manager's control tree. Its helpers also fire a control's protected handlers directly
 * with made-up mouse or key arguments, so tests act like a user without real input. Field, Get,
 * Set and Call do the reflection work, and Controls feeds Find and Dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using TomShane.Neoforce.Controls;
using Xunit;

namespace WSOnline.Tests
{
    /// <summary>Reaches the screens' private members and raises the controls' own events.</summary>
    static class Ui
    {
        /// <summary>
        /// Instance members only, public and non-public, so private fields and protected On
        /// handlers are reachable but static members are not.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static FieldInfo Field(object o, string name)
        {
            // Walks up the base types because GetField does not return private fields that are
            // declared on a base class.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, All) != null)
                    return t.GetField(name, All);
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static T Get<T>(object o, string name) { return (T)Field(o, name).GetValue(o); }
        public static void Set(object o, string name, object value) { Field(o, name).SetValue(o, value); }

        public static object Call(object o, string name, params object[] args)
        {
            // Unwraps the reflection wrapper so the test sees the handler's own exception.
            try { return o.GetType().GetMethod(name, All).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>Every control of the manager, the roots and all they hold.</summary>
        public static IEnumerable<Control> Controls(Manager m)
        {
            // Roots is a non-public field of Manager, and it is copied into the stack so the walk
            // does not change the manager's list.
            var stack = new Stack<Control>(((List<Control>)typeof(Manager).GetField("Roots", All).GetValue(m)).ToArray());
            while (stack.Count > 0)
            {
                Control c = stack.Pop();
                yield return c;
                // Children are pushed and later popped in reverse, so the walk is depth-first.
                foreach (Control child in c.Controls)
                    stack.Push(child);
            }
        }

        public static T Find<T>(Manager m, string text) where T : Control
        {
            // Single throws when no control of type T has the text, or when several do.
            return Controls(m).OfType<T>().Single(c => c.Text == text);
        }

        public static Button Button(Control parent, string text)
        {
            // Searches only the parent's descendants, never the parent itself.
            var stack = new Stack<Control>(parent.Controls);
            while (stack.Count > 0)
            {
                Control c = stack.Pop();
                if (c is Button && c.Text == text)
                    return (Button)c;
                foreach (Control child in c.Controls)
                    stack.Push(child);
            }
            return null;
        }

        static MouseEventArgs Mouse(MouseButton button, int x = 0, int y = 0)
        {
            // Every button is reported released, with the wheel at 0 and the pointer at x, y.
            return new MouseEventArgs(new MouseState(x, y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), button);
        }

        public static void Click(Control c) { Call(c, "OnClick", Mouse(MouseButton.Left)); }
        public static void DoubleClick(Control c, int x = 0, int y = 0) { Call(c, "OnDoubleClick", Mouse(MouseButton.Left, x, y)); }
        public static void RightPress(Control c) { Call(c, "OnMousePress", Mouse(MouseButton.Right)); }
        public static void Over(Control c) { Call(c, "OnMouseOver", Mouse(MouseButton.None)); }
        /// <summary>
        /// The drop point is 5 px inside the target's top-left corner, in absolute screen
        /// coordinates.
        /// </summary>
        public static void Drop(Control c, Control on) { Call(c, "RaiseDrop", Mouse(MouseButton.Left, on.AbsoluteLeft + 5, on.AbsoluteTop + 5)); }
        public static void Key(Control c, Keys key) { Call(c, "OnKeyDown", new KeyEventArgs(key)); }

        /// <summary>Left-presses the item of an open context menu, as a click on it does.</summary>
        public static void Choose(ContextMenu menu, string item)
        {
            Assert.True(menu.Visible, "the menu is not open");
            int i = menu.Items.FindIndex(mi => mi.Text == item);
            Assert.True(i >= 0, "no " + item);
            // Aims at the vertical middle of item i, taking items as 22 px rows below a 1 px edge;
            // item 2 gives top + 1 + 44 + 11 = top + 56.
            Call(menu, "OnMousePress", Mouse(MouseButton.Left, menu.AbsoluteLeft + 5, menu.AbsoluteTop + 1 + 22 * i + 11));
        }

        /// <summary>The open dialogs and windows of the manager, by their text.</summary>
        public static Window Dialog(Manager m, string text)
        {
            // Hidden windows are ignored; gives null when none matches and throws when several
            // visible ones share the text.
            return Controls(m).OfType<Window>().SingleOrDefault(w => w.Text == text && w.Visible);
        }
    }
}
