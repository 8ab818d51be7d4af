using System;

namespace WindowsGame1
{
    /// <summary>
    /// Event raised by a screen to Game1: a CommandCode value and an optional payload.
    /// </summary>
    public class SivEventArgs : EventArgs
    {
        public int Command_code;
        public object Data;

        public SivEventArgs(int code)
        {
            Command_code = code;
        }

        public SivEventArgs(int code, object data)
        {
            Command_code = code;
            Data = data;
        }
    }
}
