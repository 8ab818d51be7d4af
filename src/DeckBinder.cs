using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsGame1
{
    /// <summary>
    /// Lets a BinaryFormatter read a deck file (.dek) and nothing else: a List of Card and its Cards.
    /// </summary>
    class DeckBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(Card).FullName)
                return typeof(Card);
            if (typeName == typeof(Card[]).FullName)
                return typeof(Card[]);
            if (typeName.StartsWith("System.Collections.Generic.List`1[[" + typeof(Card).FullName + ","))
                return typeof(List<Card>);
            throw new SerializationException("Not a deck file: " + typeName);
        }
    }
}
