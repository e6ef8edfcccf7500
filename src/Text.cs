using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TileGame
{
    /// <summary>
    /// GUI support: plain, centred and clickable text, and a one-line text field.
    /// </summary>
    class Text
    {
        SpriteFont font;
        SpriteBatch spriteBatch;
        private int screen_width, screen_height;

        /// <summary>
        /// Set by DrawClickable while the mouse is over its text; the Editor clears it each frame.
        /// </summary>
        public bool is_over_text = false;

        /// <summary>
        /// Input is called from Draw, after Game1 has stored its old keyboard state, so it keeps
        /// its own to see key presses.
        /// </summary>
        private KeyboardState old_kb;

        public Text(SpriteFont _font, SpriteBatch _spriteBatch, int _screen_width, int _screen_height)
        {
            font = _font;
            spriteBatch = _spriteBatch;
            screen_width = _screen_width;
            screen_height = _screen_height;
        }

        public void Draw(int x, int y, string s)
        {
            spriteBatch.DrawString(font, s, new Vector2(x, y), Color.White);
        }

        // Draws s centred on the screen's centre moved by (x, y)
        public void DrawCenteredText(int x, int y, string s)
        {
            spriteBatch.DrawString(font, s, CenteredPos(x, y, s), Color.White);
        }

        private Vector2 CenteredPos(int x, int y, string s)
        {
            Vector2 size = font.MeasureString(s);
            return new Vector2((int)((screen_width - size.X) / 2 + x), (int)((screen_height - size.Y) / 2 + y));
        }

        // Returns true when the mouse is over the text and click is true
        public bool DrawClickable(int x, int y, string s, bool click)
        {
            MouseState mos = Mouse.GetState();
            Vector2 size = font.MeasureString(s);
            bool over = new Rectangle(x, y, (int)size.X, (int)size.Y).Contains(mos.X, mos.Y);
            if (over) is_over_text = true;

            spriteBatch.DrawString(font, s, new Vector2(x, y), over ? Color.Yellow : Color.White);
            return over && click;
        }

        // Edits str from the keyboard and draws it with a caret; returns true when Enter is
        // pressed with at least min_length characters.
        public bool Input(int x, int y, ref string str, int min_length, int max_length, GameTime gameTime, bool letters, bool numbers)
        {
            KeyboardState kb = Keyboard.GetState();
            bool done = false;

            foreach (Keys key in kb.GetPressedKeys())
            {
                if (old_kb.IsKeyDown(key)) continue;

                if (key == Keys.Back && str.Length > 0)
                    str = str.Substring(0, str.Length - 1);
                else if (key == Keys.Enter && str.Length >= min_length)
                    done = true;
                else if (str.Length < max_length)
                {
                    if (letters && key >= Keys.A && key <= Keys.Z)
                        str += (char)('a' + (key - Keys.A));
                    else if (numbers && key >= Keys.D0 && key <= Keys.D9)
                        str += (char)('0' + (key - Keys.D0));
                }
            }
            old_kb = kb;

            // The caret blinks twice a second and sits after the text as DrawCenteredText places it
            Vector2 pos = CenteredPos(x, y, str);
            spriteBatch.DrawString(font, str, pos, Color.White);
            if (gameTime.TotalGameTime.Milliseconds < 500)
                spriteBatch.DrawString(font, "_", pos + new Vector2(font.MeasureString(str).X, 0), Color.White);

            return done;
        }
    }
}
