/*
 * Carries an optional payload for form events, with an optional Type describing it; CardForm's
 * menu handler expects a MouseState here.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WindowsGame1
{
    public class FormEventData : EventArgs
    {
        public Type args_type;
        public object args;
        public FormEventData(object args)
        {
            this.args = args;
        }
        public FormEventData(Type args_type, object args)
        {
            this.args_type = args_type;
            this.args = args;
        }
        public FormEventData()
        {
        }
    }
}
