/*
 * Carries one client-server message: a CommandCode plus optional payload slots, written to bytes
 * with BinaryFormatter and read back from a stream. Each constructor fills only the slots its
 * arguments name, so the receiver must read the slot that goes with the code, and any object put
 * in Data1 or Data2 must itself be serializable.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WindowsGame1
{
    [Serializable]
    public class Command
    {
        public CommandCode Command_Code;
        public object Data1;
        public object Data2;
        public string String_Value;
        public int Int_Value;

        public Command()
        {
        }
        public Command(CommandCode code)
        {
            Command_Code = code;
        }
        public Command(CommandCode code, string value)
        {
            Command_Code = code;
            String_Value = value;
        }
        public Command(CommandCode code, int value)
        {
            Command_Code = code;
            Int_Value = value;
        }
        public Command(CommandCode code, object data)
        {
            Command_Code = code;
            Data1 = data;
        }
        /// <summary>
        /// Two strings go into Data1 and Data2, not String_Value.
        /// </summary>
        public Command(CommandCode code, string data1, string data2)
        {
            Command_Code = code;
            Data1 = data1;
            Data2 = data2;
        }
        // Reads one serialized Command from the stream, leaving the bytes after it for the next.
        public Command(Stream stream)
        {
            // Deserialize builds a separate Command, so its fields are copied onto this one.
            Command command = (Command)new BinaryFormatter().Deserialize(stream);
            Command_Code = command.Command_Code;
            Data1 = command.Data1;
            Data2 = command.Data2;
            String_Value = command.String_Value;
            Int_Value = command.Int_Value;
        }
        public byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, this);
            // ToArray returns only the bytes written, without the stream's spare buffer.
            return stream.ToArray();
        }
    }
}
