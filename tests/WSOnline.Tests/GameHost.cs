/*
 * Runs one game for all tests: the constructor sets up files, database and environment, then
 * starts the game on its own thread and blocks until a screen exists. Tests post work through Do,
 * which queues a closure that the Pump component runs from Update on the game thread while the
 * caller polls an event. Exceptions thrown there come back on the test thread, and a game that has
 * ended makes waiting calls throw instead of hanging. Dispose asks the game to exit and deletes
 * the temporary database and deck file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Data.Sqlite;
using Microsoft.Xna.Framework;
using WindowsGame1;
using Xunit;

namespace WSOnline.Tests
{
    /// <summary>
    /// One real Game1 for the whole run, on its own thread: Run() as Program.Main does, with a component
    /// that runs the tests' actions between frames. Around it: the repo root as working directory, a
    /// database made from Database/schema.sql, the stand-in server (started in-process unless one listens
    /// on 43000 already) and a deck file in Deck/ of 30 characters.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        /// <summary>
        /// The process id, cut to 5 digits, prefixes the database file, deck name and user names so
        /// runs in separate processes don't collide.
        /// </summary>
        public static readonly string Tag = "t" + Environment.ProcessId % 100000;
        public readonly string Repo, Db, DeckName = Tag + "deck", Alice = Tag + "alice", Bob = Tag + "bob";
        public Game1 Game;
        public List<Card> Cards, Deck;
        readonly ConcurrentQueue<Action<Game1>> actions = new ConcurrentQueue<Action<Game1>>();
        readonly Thread thread;
        Exception crashed;
        volatile bool ended;

        public GameHost()
        {
            // Climbs from the build output to the folder holding WSOnline.csproj; TrimEnd makes
            // GetDirectoryName go up a level rather than only strip a trailing slash.
            Repo = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(Repo, "WSOnline.csproj")))
                Repo = Path.GetDirectoryName(Repo.TrimEnd('/'));
            // Relative paths such as Database/schema.sql and Deck/ in the tests resolve from here.
            Directory.SetCurrentDirectory(Repo);

            Db = Path.Combine(Path.GetTempPath(), Tag + ".db");
            // The schema runs on a new file each time.
            File.Delete(Db);
            Sql(File.ReadAllText("Database/schema.sql"));
            // $a and $b bind to Alice and Bob by the naming in Sql.
            Sql("INSERT INTO Users (Username, Password, Role, Avatar) VALUES ($a, 'secret', 0, 'ava1'), ($b, 'secret', 0, 'ava2')", Alice, Bob);
            // Set for this process before the server and game threads start.
            Environment.SetEnvironmentVariable("DB_FILE", Db);
            Environment.SetEnvironmentVariable("SERVER_IP", "127.0.0.1");
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:43080");

            if (!Listening())
            {
                // Main is found by reflection as a non-public static method and run on a
                // background thread, so it doesn't keep the process alive.
                MethodInfo main = Assembly.Load("GameServer").GetType("GameServer").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                new Thread(() => main.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();
                // Polls at most 100 times, 50 ms apart, about 5 seconds, and goes on even if
                // nothing listens yet.
                for (int i = 0; i < 100 && !Listening(); i++)
                    Thread.Sleep(50);
            }

            using (var reader = new StreamReader("Database/CardData.xml"))
                Cards = (List<Card>)new XmlSerializer(typeof(List<Card>)).Deserialize(reader);
            using (Stream s = File.Create(DeckFile))
            {
                // Cycles the characters three times and keeps 30: with 12 characters the sequence
                // has 36 and the first 30 are kept; fewer than 10 give a shorter deck.
                Deck = Enumerable.Repeat(Cards.Where(c => c.CardType == "Character"), 3).SelectMany(c => c).Take(30).ToList();
                // The file holds two lists in order: the deck, then the first two cards.
                new BinaryFormatter().Serialize(s, Deck);
                new BinaryFormatter().Serialize(s, Cards.Take(2).ToList());
            }

            thread = new Thread(() =>
            {
                try
                {
                    // Game1 is created on this thread, so its Run loop, Update and every queued
                    // action run here.
                    Game = new Game1();
                    Game.Components.Add(new Pump(Game, this));
                    Game.Run();
                }
                catch (Exception e) { crashed = e; }
                // Set after a crash too, so Do and Until stop waiting.
                ended = true;
            });
            thread.Start();
            // Allows up to 60 seconds for the first screen.
            Until(g => g.mCurrentScreen != null, 60000);
        }

        public string DeckFile { get { return Path.Combine(Repo, "Deck", DeckName + ".dek"); } }
        public bool Ended { get { return ended; } }

        static bool Listening()
        {
            try { using (new TcpClient("127.0.0.1", 43000)) return true; }
            catch (SocketException) { return false; }
        }

        public List<object[]> Sql(string sql, params object[] values)
        {
            using (var cnn = new SqliteConnection("Data Source=" + Db))
            {
                cnn.Open();
                SqliteCommand cmd = cnn.CreateCommand();
                cmd.CommandText = sql;
                // Parameters are named $a, $b and on by position.
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("$" + (char)('a' + i), values[i]);
                var rows = new List<object[]>();
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        object[] row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row);
                    }
                return rows;
            }
        }

        /// <summary>Runs f on the game thread between two frames and returns its result.</summary>
        public T Do<T>(Func<Game1, T> f)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            actions.Enqueue(g =>
            {
                try { result = f(g); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            // Checks every 50 ms; IsSet is tested again so an action that finished as the game
            // ended still returns its result.
            while (!done.Wait(50))
                if (ended && !done.IsSet)
                    throw new InvalidOperationException("the game ended", crashed);
            if (error != null)
                throw new Exception("on the game thread", error is TargetInvocationException ? error.InnerException : error);
            return result;
        }

        public void Do(Action<Game1> f) { Do(g => { f(g); return 0; }); }

        /// <summary>Waits, frames running, until cond holds on the game thread.</summary>
        public void Until(Func<Game1, bool> cond, int ms = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // Game is null until the game thread assigns it; each try runs cond between frames
            // until the deadline assertion fails.
            while (!(Game != null && Do(cond)))
            {
                if (ended)
                    throw new InvalidOperationException("the game ended", crashed);
                Assert.True(DateTime.Now < end, "timed out waiting");
                Thread.Sleep(20);
            }
        }

        public void Wait(int ms)
        {
            Thread.Sleep(ms);
            // The empty action returns only after a later Update, so at least one frame has run.
            Do(g => { });
        }

        public void Join(int ms)
        {
            thread.Join(ms);
        }

        public void Dispose()
        {
            // Exit is queued only while the game runs, and Join waits at most 10 seconds.
            if (!ended)
                Do(g => g.Exit());
            thread.Join(10000);
            File.Delete(DeckFile);
            File.Delete(Db);
        }

        class Pump : GameComponent
        {
            readonly GameHost host;
            public Pump(Microsoft.Xna.Framework.Game game, GameHost host) : base(game) { this.host = host; }
            public override void Update(GameTime gameTime)
            {
                Action<Game1> a;
                // Drains the whole queue each frame, running actions in the order they were
                // posted.
                while (host.actions.TryDequeue(out a))
                    a((Game1)Game);
            }
        }
    }
}
