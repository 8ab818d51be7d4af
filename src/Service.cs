using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;
using System.Xml.Serialization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Imaging;

namespace WindowsGame1
{
    /// <summary>
    /// Turns commands into bytes and back, either as JSON or with BinaryFormatter.
    /// </summary>
    class Service
    {
        public Service()
        {
        }

        /// <summary>
        /// The result is the indented JSON text of the command, encoded as UTF-8.
        /// </summary>
        public byte[] GetByteFromCommand(Command command)
        {
            //serialize command to json
            // create JSON object to be sent
            JObject json = JObject.FromObject(command);
            // get JSON result objects into a string
            string json_str = json.ToString();
            //convert to ByteArray
            byte[] byte_str = Encoding.UTF8.GetBytes(json_str);
            
            //return ByteArray
            return byte_str;
        }

        /// <summary>
        /// Takes JSON text despite its name; the bytes from GetByteFromCommand must be decoded as
        /// UTF-8 before they are passed in.
        /// </summary>
        public Command GetCommandFromByte(String byte_str)
        {
            //deserialze command from json
            return JsonConvert.DeserializeObject<Command>(byte_str);
        }

        /// <summary>
        /// Génère un tableau serialisable
        /// </summary>
        /// <param name="serializableObj"></param>
        /// <returns></returns>
        public Byte[] SerializeInBytes(object serializableObj)
        {
            //Création d'un BinaryFormatter
            BinaryFormatter serializer = new BinaryFormatter();
            //Création d'un flux mémoire
            MemoryStream bytesStream = new MemoryStream();

            //Seérialisation de l'objet dans le flux
            serializer.Serialize(bytesStream, serializableObj);
            //Retourne le résultat en tableau de byte
            return bytesStream.ToArray();
        }

        /// <summary>
        /// Génère un objet issu de la désérialisation d'un tableau de bytes
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public object DeserializeInObject(byte[] buffer)
        {
            //Création d'un BinaryFormatter
            BinaryFormatter Serializer = new BinaryFormatter();
            //Création d'un flux mémoire avec les bytes du buffer
            MemoryStream MemoryWriter = new MemoryStream(buffer);

            //Désérialisation depuis le flux
            return Serializer.Deserialize(MemoryWriter);
        }
    }
}
