// Plain stand-in of the central game server for local runs: the client's Commands on TCP 127.0.0.1:43000, and
// http://checkip.dyndns.org answered as an HTTP proxy on 127.0.0.1:43080 (the client runs with http_proxy set to it).
// Usage: GameServer [port] [proxyPort]
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WindowsGame1;

class Client
{
    public User User;
    public bool InLobby;
    public Host Hosted;
    public Client Opponent;
    public List<Card> Deck;
    public BlockingCollection<byte[]> Out = new BlockingCollection<byte[]>();
}

static class GameServer
{
    static List<Client> clients = new List<Client>();

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 43000;
        int proxyPort = args.Length > 1 ? int.Parse(args[1]) : 43080;
        TcpListener proxy = new TcpListener(IPAddress.Loopback, proxyPort);
        proxy.Start();
        new Thread(() => { while (true) { TcpClient tcp = proxy.AcceptTcpClient(); Task.Run(() => AnswerIpCheck(tcp)); } }) { IsBackground = true }.Start();
        new Thread(SendRooms) { IsBackground = true }.Start();
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Game server on 127.0.0.1:" + port + ", IP check proxy on 127.0.0.1:" + proxyPort);
        while (true)
        {
            TcpClient tcp = listener.AcceptTcpClient();
            new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// A real HTTP proxy forwards every request to the host it names. This one answers by itself: a
    /// request whose head mentions checkip.dyndns.org gets a page built here, and any other request
    /// gets 404.
    /// </summary>
    static void AnswerIpCheck(TcpClient tcp)
    {
        using (tcp)
        {
            NetworkStream stream = tcp.GetStream();
            byte[] buffer = new byte[8192];
            string head = "";
            int n;
            while (!head.Contains("\r\n\r\n") && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
                head += Encoding.ASCII.GetString(buffer, 0, n);
            // The address shown is the peer of this loopback listener, so it is the loopback
            // address, not the public address the real service would report.
            string body = "<html><head><title>Current IP Check</title></head><body>Current IP Address: " + ((IPEndPoint)tcp.Client.RemoteEndPoint).Address + "</body></html>";
            string status = head.Contains("checkip.dyndns.org") ? "200 OK" : "404 Not Found";
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            stream.Write(answer, 0, answer.Length);
        }
    }

    static void Serve(TcpClient tcp)
    {
        Client c = new Client();
        NetworkStream stream = tcp.GetStream();
        new Thread(() =>
        {
            // One Write a Command.
            try
            {
                foreach (byte[] bytes in c.Out.GetConsumingEnumerable())
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        lock (clients) clients.Add(c);
        try
        {
            // One whole Command at a time, however TCP splits or joins them, until the client leaves.
            while (true)
            {
                Command command = new Command(stream);
                lock (clients) Handle(c, command);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        lock (clients)
        {
            CancelHost(c);
            clients.Remove(c);
            c.Out.CompleteAdding();
        }
        tcp.Close();
        Console.WriteLine((c.User != null ? c.User.Username : "?") + " left");
    }

    static void Send(Client c, Command command)
    {
        if (!c.Out.IsAddingCompleted)
            c.Out.Add(command.Serialize());
    }

    static List<Client> InRoom(int? room)
    {
        return clients.Where(o => o.User != null && o.User.Room == room).ToList();
    }

    // The others in the lobby of c's room.
    static List<Client> Lobby(Client c)
    {
        return InRoom(c.User != null ? c.User.Room : null).Where(o => o != c && o.InLobby).ToList();
    }

    static Client Named(string name)
    {
        return clients.FirstOrDefault(o => o.User != null && o.User.Username == name);
    }

    // Sends c's room to the others in the lobby; the lobby drops a room 3 s after it last saw it.
    static void Advertise(Client c)
    {
        c.Hosted.LastTime = DateTime.Now;
        foreach (Client o in Lobby(c))
            Send(o, new Command(CommandCode.Hosting, c.Hosted));
    }

    static void SendRooms()
    {
        while (true)
        {
            Thread.Sleep(1000);
            lock (clients)
                foreach (Client c in clients)
                    if (c.Hosted != null && c.InLobby)
                        Advertise(c);
        }
    }

    static void CancelHost(Client c)
    {
        if (c.Hosted == null)
            return;
        foreach (Client o in Lobby(c))
            Send(o, new Command(CommandCode.Cancel_Host, c.Hosted.RoomID));
        c.Hosted = null;
    }

    static void Handle(Client c, Command command)
    {
        if (command.Command_Code != CommandCode.Received_Host)
            Console.WriteLine((c.User != null ? c.User.Username : "?") + ": " + command.Command_Code);
        switch (command.Command_Code)
        {
            case CommandCode.Login:
                c.User = (User)command.Data1;
                c.User.Password = null;
                break;
            case CommandCode.CheckRoom:
                Send(c, new Command(CommandCode.CheckRoom, InRoom(command.Int_Value).Count));
                break;
            case CommandCode.Choose_Room:
                c.User.Room = command.Int_Value;
                break;
            case CommandCode.Get_Room_Player:
                c.InLobby = true;
                Send(c, new Command(CommandCode.Get_Room_Player, InRoom(c.User.Room).Select(o => o.User.Username).ToList()));
                break;
            case CommandCode.Get_Host_List:
                Hashtable hosts = new Hashtable();
                foreach (Client o in Lobby(c).Where(o => o.Hosted != null))
                {
                    o.Hosted.LastTime = DateTime.Now;
                    hosts[o.Hosted.RoomID] = o.Hosted;
                }
                Send(c, new Command(CommandCode.Get_Host_List, hosts));
                break;
            case CommandCode.Hosting:
                c.Hosted = (Host)command.Data1;
                Advertise(c);
                break;
            case CommandCode.Cancel_Host:
                CancelHost(c);
                break;
            case CommandCode.Join_Game:
                Client host = Named(command.String_Value);
                if (host != null && host.Hosted != null)
                    Send(host, new Command(CommandCode.Join_Game, c.User.Username));
                break;
            case CommandCode.OK_to_Join:
                Client joiner = Named(command.String_Value);
                if (joiner == null || c.Hosted == null)
                    break;
                c.Hosted = null;
                c.Opponent = joiner;
                joiner.Opponent = c;
                c.Deck = joiner.Deck = null;
                Send(c, new Command(CommandCode.Start_Game, joiner.User.Username));
                Send(joiner, new Command(CommandCode.Start_Game, c.User.Username));
                break;
            case CommandCode.Decline_Join:
                Client declined = Named(command.String_Value);
                if (declined != null)
                    Send(declined, new Command(CommandCode.Decline_Join));
                break;
            case CommandCode.Synchronize_Deck:
                c.Deck = (List<Card>)command.Data1;
                if (c.Opponent != null && c.Opponent.Deck != null)
                {
                    Send(c, new Command(CommandCode.Synchronize_Deck));
                    Send(c.Opponent, new Command(CommandCode.Synchronize_Deck));
                }
                break;
            case CommandCode.Get_Game_Info:
                if (c.Opponent == null || c.Deck == null || c.Opponent.Deck == null)
                    break;
                Player me = new Player(c.User);
                me.DeckList = c.Deck;
                Player opp = new Player(c.Opponent.User);
                opp.DeckList = c.Opponent.Deck;
                Send(c, new Command(CommandCode.Get_Game_Info, new Game(me, opp)));
                break;
            case CommandCode.Go_To_Lobby:
                c.InLobby = false;
                Send(c, new Command(CommandCode.Go_To_Lobby));
                break;
            case CommandCode.Standby:
                Send(c, new Command());
                break;
        }
    }
}
