/*
 * Opens a TCP connection in its constructor to the address in SERVER_IP, or a fallback address, on
 * mainPort. Commands are serialized and sent over that TCP stream or as UDP datagrams, and whole
 * Commands are read back from the stream. connectStatus is set once by the constructor and gates
 * every later send and read.
 */
using System;
using System.Net.Sockets;

namespace WindowsGame1
{
    public class ServerConnect
    {
        public TcpClient clientSocket;
        public NetworkStream serverStream;
        public NetworkStream serverStreamUDP;
        public UdpClient clientSocketUDP;
        public int mainPort = 43000;
        /// <summary>
        /// The fallback address is used only when the environment variable is unset.
        /// </summary>
        public string serverIP = Environment.GetEnvironmentVariable("SERVER_IP") ?? "203.0.113.10";
        public bool connectStatus = true;
        public bool communicateStatus = true;
        public ServerConnect()
        {
            try
            {
                clientSocket = new TcpClient();
                serverStream = null;
                // The port number is shared by the TCP connection here and by each UDP send.
                clientSocket.Connect(serverIP, mainPort);
                serverStream = clientSocket.GetStream();
                clientSocketUDP = new UdpClient();
                serverStreamUDP = null;
            }
            catch (Exception se)
            {
                // Any failure during setup lands here, including a refused connection.
                // clientSocket already exists, but clientSocketUDP stays null, and every later
                // send or read becomes a no-op.
                connectStatus = false;
                Console.WriteLine(se.ToString());
            }
        }
        public void closeConnection()
        {
            clientSocket.Close();
            // The UDP client is null when the constructor failed before creating it.
            if (clientSocketUDP != null)
                clientSocketUDP.Close();
        }
        public void hostRequest(Command cm)
        {
            // When not connected the command is dropped without any error.
            if (connectStatus != false)
            {
                byte[] buff = cm.Serialize();
                serverStream.Write(buff, 0, buff.Length);
                serverStream.Flush();
                Console.WriteLine("Send");
            }
        }
        public void hostRequestUDP(Command cm)
        {
            if (connectStatus != false)
            {
                byte[] buff = cm.Serialize();
                // The UDP client is never connected, so the destination host and port are passed
                // on each send.
                clientSocketUDP.Send(buff, buff.Length, serverIP, mainPort);
            }
        }
        public Command getHostResponse()
        {
            if (connectStatus != false)
            {
                // Reads one whole Command, however TCP splits or joins them; a screen's receiver that
                // is still reading when the next one starts takes its turn.
                Command command;
                lock (this)
                    command = new Command(serverStream);
                // Set back to true after each successful read.
                communicateStatus = true;
                Console.WriteLine("Listen");
                return command;
            }
            // Callers get null when the connection never opened and must check for it.
            return null;
        }
    }
}
