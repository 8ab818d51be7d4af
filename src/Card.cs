/*
 * Holds one card's text and numeric stats as plain get/set properties and offers several ways to
 * build one: a default placeholder, positional constructors taking 12, 13 or 14 values, and a
 * field-by-field copy. The constructors differ only in how many fields they fill, so the shorter
 * ones leave the remaining strings null. getVirtualCard builds on the default constructor to make
 * a placeholder that keeps only the card number, and Clone builds on the 14-value constructor.
 * showDetail writes most fields to the console, one per line.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Net.Sockets;
namespace WindowsGame1
{
    /// <summary>
    /// Player is also marked Serializable and holds Card lists and single Card fields, so binary
    /// serialization of a Player needs Card to carry this attribute as well.
    /// </summary>
    [Serializable]
    public class Card
    {
        private string cardName;
        public string CardName
        {
            get { return cardName; }
            set { cardName = value; }
        }
        private string cardNo;
        public string CardNo
        {
            get { return cardNo; }
            set { cardNo = value; }
        }
        private string cardRarity;
        public string CardRarity
        {
            get { return cardRarity; }
            set { cardRarity = value; }
        }
        private string cardColor;
        public string CardColor
        {
            get { return cardColor; }
            set { cardColor = value; }
        }
        private string cardType;
        public string CardType
        {
            get { return cardType; }
            set { cardType = value; }
        }
        private string cardTrigger;
        public string CardTrigger
        {
            get { return cardTrigger; }
            set { cardTrigger = value; }
        }
        private string cardText;
        public string CardText
        {
            get { return cardText; }
            set { cardText = value; }
        }
        private string cardImg;
        public string CardImg
        {
            get { return cardImg; }
            set { cardImg = value; }
        }
        private string cardTrail1;
        public string CardTrail1
        {
            get { return cardTrail1; }
            set { cardTrail1 = value; }
        }
        private string cardTrail2;
        public string CardTrail2
        {
            get { return cardTrail2; }
            set { cardTrail2 = value; }
        }
        private int cardPower;
        public int CardPower
        {
            get { return cardPower; }
            set { cardPower = value; }
        }
        private int cardSoul;
        public int CardSoul
        {
            get { return cardSoul; }
            set { cardSoul = value; }
        }
        private int cardCost;
        public int CardCost
        {
            get { return cardCost; }
            set { cardCost = value; }
        }
        private int cardLevel;
        public int CardLevel
        {
            get { return cardLevel; }
            set { cardLevel = value; }
        }

        /// <summary>
        /// The placeholder gets the name "Dummy Card" and the image "back.png". Every other string
        /// is set to empty and every number to zero, so no property of a default card is null.
        /// </summary>
        public Card()
        {
            this.CardName = "Dummy Card";
            this.CardImg = "back.png";
            this.CardNo = "";
            this.CardRarity = "";
            this.CardColor = "";
            this.CardType = "";
            this.CardTrigger = "";
            this.CardTrail1 = "";
            this.CardTrail2 = "";
            this.CardLevel = 0;
            this.CardPower = 0;
            this.CardCost = 0;
            this.CardSoul = 0;
            this.CardText = "";
        }
        /// <summary>
        /// CardText and CardImg are not assigned here, so they stay null. Code that reads them from
        /// a card built this way must handle null.
        /// </summary>
        public Card(string _cardName, string _cardNo, string _cardRarity, string _cardColor, string _cardType, int _cardLevel, int _cardPower, int _cardCost, int _cardSoul, string _cardTrigger, string _cardTrail1, string _cardTrail2)
        {
            CardName = _cardName;
            CardNo = _cardNo;
            CardRarity = _cardRarity;
            CardColor = _cardColor;
            CardType = _cardType;
            CardTrigger = _cardTrigger;
            CardTrail1 = _cardTrail1;
            CardTrail2 = _cardTrail2;
            CardLevel = _cardLevel;
            CardPower = _cardPower;
            CardCost = _cardCost;
            CardSoul = _cardSoul;
        }
        /// <summary>
        /// Color is written through the backing field rather than the property, which has the same
        /// effect because the setter only stores the value. CardImg is not assigned and stays null.
        /// </summary>
        public Card(string _cardName, string _cardNo, string _cardRarity, string _cardColor, string _cardType, int _cardLevel, int _cardPower, int _cardCost, int _cardSoul, string _cardTrigger, string _cardTrail1, string _cardTrail2, string _cardText)
        {
            CardName = _cardName;
            CardNo = _cardNo;
            CardRarity = _cardRarity;
            this.cardColor = _cardColor;
            CardType = _cardType;
            CardTrigger = _cardTrigger;
            CardTrail1 = _cardTrail1;
            CardTrail2 = _cardTrail2;
            CardLevel = _cardLevel;
            CardPower = _cardPower;
            CardCost = _cardCost;
            CardSoul = _cardSoul;
            CardText = _cardText;
        }
        /// <summary>
        /// This is the only constructor that assigns every field, which is why Clone uses it.
        /// </summary>
        public Card(string _cardName, string _cardNo, string _cardRarity, string _cardColor, string _cardType, int _cardLevel, int _cardPower, int _cardCost, int _cardSoul, string _cardTrigger, string _cardTrail1, string _cardTrail2, string _cardText, string _cardImg)
        {
            CardName = _cardName;
            CardNo = _cardNo;
            CardRarity = _cardRarity;
            CardColor = _cardColor;
            CardType = _cardType;
            CardTrigger = _cardTrigger;
            CardTrail1 = _cardTrail1;
            CardTrail2 = _cardTrail2;
            CardLevel = _cardLevel;
            CardPower = _cardPower;
            CardCost = _cardCost;
            CardSoul = _cardSoul;
            CardText = _cardText;
            CardImg = _cardImg;
        }
        /// <summary>
        /// Fields are printed in constructor order. CardText and CardImg are not printed, and a
        /// null string prints as an empty line.
        /// </summary>
        public void showDetail()
        {
            Console.WriteLine(CardName);
            Console.WriteLine(CardNo);
            Console.WriteLine(CardRarity);
            Console.WriteLine(CardColor);
            Console.WriteLine(CardType);
            Console.WriteLine(CardLevel);
            Console.WriteLine(CardPower);
            Console.WriteLine(CardCost);
            Console.WriteLine(CardSoul);
            Console.WriteLine(CardTrigger);
            Console.WriteLine(CardTrail1);
            Console.WriteLine(CardTrail2);
        }
        /// <summary>
        /// The copy is a new Card with the same values. Strings are immutable and the numbers are
        /// value types, so setting a property on the clone never changes the original.
        /// </summary>
        public Card Clone()
        {
            Card cloneCard = new Card(this.CardName, this.CardNo, this.CardRarity, this.CardColor, this.CardType, this.CardLevel, this.CardPower, this.CardCost, this.CardSoul, this.CardTrigger, this.CardTrail1, this.CardTrail2, this.CardText, this.CardImg);
            return cloneCard;
        }
        /// <summary>
        /// Builds a default placeholder and copies only CardNo. For example, a card with number
        /// "N1" and power 3000 yields a card named "Dummy Card" with image "back.png", CardNo "N1",
        /// power 0 and empty strings elsewhere.
        /// </summary>
        public Card getVirtualCard()
        {
            Card c = new Card();
            c.CardNo = CardNo;
            return c;
        }
    }
}
