/*
 * Defines a game screen that loads its background and a few textures when built, then hooks a key
 * handler. Start and End do nothing, Update defers to the base screen, and Draw wraps the base
 * screen's drawing in a single sprite batch. All content is loaded in the constructor through the
 * passed ContentManager, which is also kept for later use.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TomShane.Neoforce.Controls;
using System.Net.Sockets;
using System.Data.SqlClient;
#endregion
namespace WindowsGame1
{
    public class SampleScreen : Screen
    {
        private SqlConnection cnn;
        private ContentManager Content;
        /// <summary>
        /// Mini and full card sizes; the full size is 5 wider and 5 taller than the mini size.
        /// </summary>
        private int cardMiniWidth = 60;
        private int cardMiniHeight = 86;
        private int cardFullWidth = 65;
        private int cardFullHeight = 91;
        private int mainPort = 8000;
        private string username = "";
        /// <summary>
        /// Read once when the screen is built; null if the variable is not set.
        /// </summary>
        private string connectionString = System.Environment.GetEnvironmentVariable("DB_CONNECTION");
        public SampleScreen(GraphicsDeviceManager graphics, ContentManager Content, SivEventHandler theScreenEvent, Game1 parent, Manager manager)
            : base("SampleScreen", theScreenEvent, parent, manager)
        {
            BackgroundImage = Content.Load<Texture2D>("Resources/image/miku-bg1");
            // A 1x1 texture filled with one colour can be stretched over any rectangle when drawn.
            Texture2D texture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            texture.SetData(new[] { new Microsoft.Xna.Framework.Color(100, 100, 100, 100) });
            Microsoft.Xna.Framework.Color _overlayColourShow = new Microsoft.Xna.Framework.Color(150, 150, 150, 150); //วาดให้เงาทึบขึ้น ถ้าจะเอา sprite ที่ปิดบังการ์ดด้วย;
            Texture2D _showMiniCardBoderTexture = Content.Load<Texture2D>("Resources/graphic/avatar-border");

            // The parameter has the same name as the field, so this. is needed for the assignment
            // to reach the field.
            this.Content = Content;
            this.OnKeysDown += new KeyboardEventHandler(this.SampleScreen_OnKeysDown);
        }


        public override void Start(Command command)
        {
        }

        public override void End(Command command)
        {
        }

        public override void Update(GameTime theTime)
        {
            base.Update(theTime);
        }
        private void SampleScreen_OnKeysDown(Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                break;
            }
        }
        public override void Draw(GraphicsDeviceManager graphics, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Begin must come before base.Draw so the base screen's sprites go into an open batch,
            // and End flushes them. BackToFront draws greater layer depths first, and AlphaBlend
            // keeps transparency.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            base.Draw(graphics, spriteBatch, gameTime);

            spriteBatch.End();
        }
       
    }
}
