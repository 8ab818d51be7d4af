/*
 * Drawing, loading and shuffling helpers. The Draw overloads accept a float RectangleF destination
 * and turn it into the position and scale that SpriteBatch.Draw expects; the shorter ones pass no
 * rotation, unit scale and depth 0 on to the longest one. LoadContent pulls in every built asset
 * of a content folder, and Shuffle reorders a list in place using one shared Random.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WindowsGame1
{
    public static class My_Extension
    {
        /// <summary>
        /// One instance shared by every shuffle, so each call continues the same sequence instead
        /// of seeding a new one.
        /// </summary>
        private static Random random = new Random();

        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, RectangleF destination, Color color)
        {
            Draw(spriteBatch, texture, destination, null, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
        }

        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, RectangleF destination, Rectangle? source,
            Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Draw(spriteBatch, texture, destination, source, color, rotation, origin, Vector2.One, effects, layerDepth);
        }

        /// <summary>
        /// Like SpriteBatch.Draw with a destination rectangle: the texture (or source part) is
        /// stretched to Width x Height, placed at X, Y and turned about origin.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, RectangleF destination, Rectangle? source,
            Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            // A null source means the whole texture.
            Rectangle src = source ?? texture.Bounds;
            // The stretch is destination size over source size, times scale: a 64x32 texture into
            // a 128x48 destination gives (2, 1.5).
            Vector2 stretch = new Vector2(destination.Width / src.Width, destination.Height / src.Height) * scale;
            spriteBatch.Draw(texture, new Vector2(destination.X, destination.Y), src, color, rotation, origin, stretch, effects, layerDepth);
        }

        /// <summary>
        /// Loads every built asset of a content folder, keyed by asset name.
        /// </summary>
        public static Dictionary<string, T> LoadContent<T>(this ContentManager content, string folder)
        {
            Dictionary<string, T> assets = new Dictionary<string, T>();
            // Directory.GetFiles throws if the folder does not exist under the content root.
            string dir = Path.Combine(AppContext.BaseDirectory, content.RootDirectory, folder);
            foreach (string file in Directory.GetFiles(dir, "*.xnb"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                // Load takes the name relative to the content root and without the .xnb extension;
                // ContentManager caches it under that name.
                assets[name] = content.Load<T>(folder + "/" + name);
            }
            return assets;
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            // Fisher-Yates: each position from the last down to 1 swaps with a random index from 0
            // up to itself. For 3 items, i=2 picks j in 0..2, then i=1 picks j in 0..1. Lists of 0
            // or 1 items are left unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
