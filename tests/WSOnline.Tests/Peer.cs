using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using WindowsGame1;
using Xunit;

namespace WSOnline.Tests
{
    /// <summary>A second player on the stand-in server, speaking the project's Command over TCP.</summary>
    sealed class Peer : IDisposable
    {
        readonly TcpClient tcp = new TcpClient("127.0.0.1", 43000);
        readonly List<Command> got = new List<Command>();
        public readonly string Name;

        public Peer(string name, int? room)
        {
            Name = name;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Command c = (Command)new BinaryFormatter().Deserialize(tcp.GetStream());
                        lock (got) { got.Add(c); Monitor.PulseAll(got); }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            Send(new Command(CommandCode.Login, new User { Username = name, Room = room }));
        }

        public void Send(Command c)
        {
            byte[] bytes = c.Serialize();
            tcp.GetStream().Write(bytes, 0, bytes.Length);
            Thread.Sleep(40);
        }

        /// <summary>Takes the first Command received that has the code (and matches), waiting up to ms.</summary>
        public Command Expect(CommandCode code, Func<Command, bool> match = null, int ms = 20000)
        {
            Command c = Take(code, match, ms);
            Assert.True(c != null, Name + " got no " + code);
            return c;
        }

        public Command Take(CommandCode code, Func<Command, bool> match, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            lock (got)
                while (true)
                {
                    Command c = got.FirstOrDefault(x => x.Command_Code == code && (match == null || match(x)));
                    if (c != null)
                    {
                        got.Remove(c);
                        return c;
                    }
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        return null;
                    Monitor.Wait(got, left);
                }
        }

        /// <summary>Whether the server lists the user in the peer's room, asking again for a while until it is as expected.</summary>
        public bool Lists(string user, bool expected = true)
        {
            bool listed = !expected;
            for (int i = 0; i < 50 && listed != expected; i++)
                listed = RoomPlayers().Contains(user);
            return listed;
        }

        /// <summary>The user names the server lists in the peer's room.</summary>
        public List<string> RoomPlayers()
        {
            Send(new Command(CommandCode.Get_Room_Player));
            return (List<string>)Expect(CommandCode.Get_Room_Player).Data1;
        }

        public void Dispose() { tcp.Close(); }
    }
}
