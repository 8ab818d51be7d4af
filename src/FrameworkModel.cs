/*
 * Models a match as a Game that keys each Player by username in a Hashtable. Each Player carries
 * its user record, its current phase, and its card zones as lists or single card slots. One
 * constructor looks the user up in the database through a LINQ to SQL context built from the
 * DB_CONNECTION environment variable; the others take the user directly or leave it unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Collections;
using Mono.Nat;

namespace WindowsGame1
{
    [Serializable]
    public class Game
    {
        private Hashtable gamePlayer = new Hashtable();

        public Hashtable GamePlayer
        {
            get { return gamePlayer; }
            set { gamePlayer = value; }
        }

        public Game()
        {
        }
        public Game(Player p1, Player p2)
        {
            // Hashtable.Add throws ArgumentException on a duplicate key, so two players with the
            // same username cannot both join. A null PlayerInfo causes a NullReferenceException
            // before Add is reached.
            this.gamePlayer.Add(p1.PlayerInfo.Username, p1);
            this.gamePlayer.Add(p2.PlayerInfo.Username, p2);
        }
        public void addPlayer(Player p)
        {
            this.gamePlayer.Add(p.PlayerInfo.Username, p);
        }
    }

    [Serializable]
    public class Player
    {
        #region Phase Enum
        /// <summary>
        /// Numbering starts at 1 and each later member is one higher, for example DrawPhase is 2
        /// and EndTurn is 9. The default value 0 matches no member, so every constructor sets
        /// StandPhase explicitly.
        /// </summary>
        public enum Phase
        {
            StandPhase = 1,
            DrawPhase,
            ClockPhase,
            MainPhase,
            ClimaxPhase,
            AttackPhase,
            Encore,
            EndPhase,
            EndTurn
        }
        #endregion

        /// <summary>
        /// The context is kept out of serialization, so it is null on any deserialized Player.
        /// </summary>
        [NonSerialized]
        DataClasses1DataContext ctx = null;
        private string connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION");
        public User PlayerInfo;

        public List<Card> DeckList = new List<Card>();
        public List<Card> HandList = new List<Card>();
        public List<Card> WaitingRoom = new List<Card>();
        public List<Card> MemoryList = new List<Card>();
        public Card Level1;
        public Card Level2;
        public Card Level3;
        public List<Card> StockList = new List<Card>();
        public Card StageFront1;
        public Card StageFront2;
        public Card StageFront3;
        public Card StageBack1;
        public Card StageBack2;
        public List<Card> ClockList = new List<Card>();
        public Phase PlayerPhase;

        public Player()
        {
            this.PlayerPhase = Phase.StandPhase;
        }
        /// <summary>
        /// FirstOrDefault leaves PlayerInfo null when no user has this username.
        /// </summary>
        public Player(string info)
        {
            this.connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION");
            this.DeckList = new List<Card>();
            this.HandList = new List<Card>();
            this.WaitingRoom = new List<Card>();
            this.MemoryList = new List<Card>();
            this.StockList = new List<Card>();
            this.ClockList = new List<Card>();
            ctx = new DataClasses1DataContext(this.connectionString);
            this.PlayerInfo = ctx.Users.FirstOrDefault(x => x.Username == info);
            this.PlayerPhase = Phase.StandPhase;
        }
        /// <summary>
        /// Takes an already loaded user and never touches the database, so ctx stays null.
        /// </summary>
        public Player(User info)
        {
            this.PlayerInfo = info;
            this.PlayerPhase = Phase.StandPhase;
        }
    }
}
