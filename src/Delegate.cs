/*
 * Declares the delegate signatures shared across the game for drawing, per-frame updates,
 * keyboard, mouse and scroll input, messages, and form, menu, button and rectangle events, plus
 * two enums used by those events.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WindowsGame1;

/// <summary>
/// The args array holds untyped values, so their count and types are not checked against the target
/// delegate at compile time.
/// </summary>
public delegate void ActionAfterUpdate(Delegate method, params object[] args);
public delegate void DrawDelegate(SpriteBatch spriteBatch, GameTime gameTime);
public delegate void EventRaiserDelegate();
public delegate void KeyboardEventHandler(Keys[] keys);
public delegate void MessageEventHandler(object sender, string message);
public delegate void MouseEventHandler(MouseState mouseState, MouseState lastMouseState);
public delegate void MouseScrollEventHandler(int value_change);
public delegate void SivEventHandler(object sender, SivEventArgs e);
public delegate void SivEventHandler2(object sender, object data);
public delegate void UpdateDelegate(GameTime gametime);

namespace WindowsGame1
{
    /// <summary>
    /// Both parameters default to null, so invoking with no arguments passes null twice.
    /// </summary>
    public delegate void FormEventHandler(object sender = null, FormEventData e = null);
    public delegate void ImageButtonEvent(ImageButton sender);
    public delegate void MenuItemSelectedEvent(Menu sender, int Selected_Index);
    public delegate void RectangleFPropertiesChangeEvent(RectangleF sender, RectangleFPropertiesEnum ChangedProperty, float change);
    public enum RectangleFPropertiesEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(RectangleFPropertiesEnum) is 0 and matches no named
        /// member.
        /// </summary>
        X = 1,
        Y = 2,
        Width = 3,
        Height = 4
    }
    public enum TextBoxMode
    {
        Normal,
        Password,
        Multiline
    }
}
