using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TileGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The editor is always updated and drawn, whatever this flag says.
        /// </summary>
        private const bool EDIT_MODE = true;

        public const int SCREENWIDTH = 800;
        public const int SCREENHEIGHT = 600;
        private const bool FULLSCREEN = true;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;

        Text text;

        /// <summary>
        /// These are static so Editor can read them through KeyPressed and KeyDown. They are
        /// captured once per Update, which gives every caller the same frame's state.
        /// </summary>
        static KeyboardState kb, old_kb;

        Texture2D background1;
        Texture2D background2;

        Vector2 scroll;

        Map map;

        Editor editor;
        Vector2 scroll_speed;

        public bool ignore_escape = false;

        // There is no need, or way, to set this from a menu.
        private int level = 1;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            // scale window
            graphics.PreferredBackBufferWidth = SCREENWIDTH;
            graphics.PreferredBackBufferHeight = SCREENHEIGHT;
            graphics.IsFullScreen = FULLSCREEN;

            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("SpriteFont1");

            // GUI support class
            text = new Text(font, spriteBatch, SCREENWIDTH, SCREENHEIGHT);

            // Initialize map, but blank.  Needs loading, later.
            map = new Map(GraphicsDevice, Content, spriteBatch);

            // Initialize the editor mode
            editor = new Editor(map, spriteBatch, text);

            IsMouseVisible = true;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Everything needs to be fully loaded here.

            editor.Load(Content);

            switch (level)
            {
                case 1:
                    background1 = Content.Load<Texture2D>("far_background1");
                    background2 = Content.Load<Texture2D>("mid_background1");
                    break;
                default:
                    break;
            }

            // Loads a map
            map.Load(level);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            kb = Keyboard.GetState();

            // Allows the game to exit
            if (!ignore_escape && KeyPressed(Keys.Escape))
                this.Exit();
            // Check if escape key has been released, is so set ignore_escape to false
            if (kb.IsKeyUp(Keys.Escape)) ignore_escape = false;

            // Edit mode will change scroll_speed
            ignore_escape = editor.Update(ref scroll_speed);
            // Map.Update runs after the editor has set scroll_speed, so it sees this frame's
            // scroll input.
            map.Update(gameTime, ref scroll_speed);

            // scroll keeps adding up scroll_speed without any bound. The backgrounds use
            // LinearWrap, so they tile at any offset.
            scroll += scroll_speed;

            // old_kb has to be stored after every KeyPressed check in this frame, or presses would
            // never register.
            old_kb = kb;

            base.Update(gameTime);
        }

        // Used because the editor and the game share the keyboard state
        public static bool KeyPressed(Keys key)
        {
            return (kb.IsKeyDown(key) && old_kb.IsKeyUp(key));
        }
        public static bool KeyDown(Keys key) { return kb.IsKeyDown(key); }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // NonPremultiplied blending is needed for the Color alpha values the editor uses, such
            // as 100 and 150, to show as translucency.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                SamplerState.LinearWrap, null, null);
            spriteBatch.Draw(background1, Vector2.Zero, 
                new Rectangle((int)scroll.X, (int)scroll.Y, 
                                background1.Width,
                                background1.Height), Color.White);
            // The mid layer scrolls at twice the far layer's speed, which gives parallax. A scroll
            // of 10 shifts it 20 pixels.
            spriteBatch.Draw(background2, Vector2.Zero, 
                new Rectangle((int)scroll.X*2, (int)scroll.Y*2,
                                background2.Width,
                                background2.Height), Color.White);
            
            // Draw order runs from far background to mid background to map to editor overlay.
            map.Draw();        

            // Matters not if in Editor mode, or not.  EDITOR always is drawn
            editor.Draw(gameTime);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
