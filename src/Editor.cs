/*
 * Runs an in-game map editor on top of the map. Each frame, Update reads the mouse and turns it
 * into a tile position clamped to the map. It then acts on the current mode: placing or deleting
 * tiles, decals or collision cells, or setting the start position. Draw paints the collision
 * overlay and the controls for the current mode, and clickable text switches between modes. The
 * shared fields carry state between the two methods: selected, input_action, the click flags and
 * the mouse states. Draw copies mos into old_mos at its end, so Update must run before Draw each
 * frame, or press detection compares against the wrong frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TileGame
{
    class Editor
    {
        private Map map;
        SpriteBatch spriteBatch;
        Text text;

        private Texture2D editor_images;
        /// <summary>
        /// mos is this frame's mouse state and old_mos the previous one; old_mos is assigned only
        /// at the end of Draw, and both methods compare against it to detect a fresh press.
        /// </summary>
        private MouseState mos, old_mos;
        private Vector2 mosV;
        /// <summary>
        /// Tile column and row under the mouse, set and clamped in Update and reused by Draw for
        /// the cursor and preview.
        /// </summary>
        private int mtx, mty;

        /// <summary>
        /// selected is an index into map.sheet when 0 or more, -1 when nothing is chosen, and -2
        /// while the next click places the start position.
        /// </summary>
        private int selected = -1;
        /// <summary>
        /// mouseClick is the left-button press edge, cancelled when the pointer is over text so
        /// buttons don't also edit the map; click keeps the raw edge for DrawClickable.
        /// </summary>
        private bool mouseClick = false;
        private bool click = false;
        private string inputStr = "";

        /// <summary>
        /// Returned to Game1, which skips its Escape-to-exit check while this is true; it stays
        /// true until Escape is released.
        /// </summary>
        private bool ignore_escape = true;

        private enum InType { edit_map, pick_image, edit_collisions, save, load };

        private InType input_action = InType.edit_map;

        /// <summary>
        /// Stores the shared references only; Load must run before Draw because Draw uses
        /// editor_images.
        /// </summary>
        public Editor(Map _map, SpriteBatch _spriteBatch, Text _text)
        {
            map = _map;
            spriteBatch = _spriteBatch;
            text = _text;
        }

        public void Load(ContentManager Content)
        {
            // Draw uses the 64 by 64 region at the texture's top-left as cursor and collision
            // marker, and its top-left pixel as a line for outlines.
            editor_images = Content.Load<Texture2D>("editor_stuff");
        }

        // Moves the map instead of scrolling and returns ignore_escape as
        // true or false
        public bool Update(ref Vector2 scroll_speed)
        {
            // Check if escape key has been released, is so set ignore_escape to false
            if (Keyboard.GetState().IsKeyUp(Keys.Escape)) ignore_escape = false;

            // Track the mouse accross the screen
            mos = Mouse.GetState();
            // Kept as a vector because Draw also measures image-picker distances from it.
            mosV = new Vector2(mos.X, mos.Y);

            // Get map coordinates for where the mouse is
            map.ScreenPosToWorldTile(mosV, ref mtx, ref mty);

            // Both clamps stop at the last column and row.
            mtx = MathUtil.Clamp(mtx, 0, Map.MAP_WIDTH-1);
            mty = MathUtil.Clamp(mty, 0, Map.MAP_HEIGHT-1);

            // True only on the first frame the button goes down; holding it for ten frames still
            // gives one click.
            if (mos.LeftButton == ButtonState.Pressed &&
                old_mos.LeftButton == ButtonState.Released)
            {
                mouseClick = true;
                click = true;
            }
            else { mouseClick = false;
                   click = false; }

            // Stops a click on a button from also placing a tile under it.
            if (text.is_over_text) mouseClick = false;

            //Assume edit_map
            bool move_tile = true;
            // Zeroed every frame, so only edit_map mode without shift can scroll the map.
            scroll_speed = Vector2.Zero;
            switch (input_action) {
                case InType.edit_map :
                    // Delete by pressing right mouse button
                    if (mos.RightButton == ButtonState.Pressed &&
                        old_mos.RightButton == ButtonState.Released &&
                        !text.is_over_text)
                        map.DeleteTile(mtx, mty);
                    // With a shift key held, the arrow keys move things instead of scrolling:
                    // Offset with left shift, Offset2 with right shift, which wins when both are
                    // held. KeyDown repeats the move every frame while the key is held.
                    if (Game1.KeyDown(Keys.LeftShift) ||
                        Game1.KeyDown(Keys.RightShift))
                    {
                        if (Game1.KeyDown(Keys.RightShift)) move_tile = false;
                        // Use shift key to move tiles with the mouse.
                        // left, right, up, down to move
                        if (Game1.KeyDown(Keys.Right))
                            if (move_tile) map.Offset(mtx, mty, 1, 0);
                            else map.Offset2(mtx, mty, 1, 0);
                        if (Game1.KeyDown(Keys.Left))
                            if (move_tile) map.Offset(mtx, mty, -1, 0);
                            else map.Offset2(mtx, mty, -1, 0);
                        if (Game1.KeyDown(Keys.Down))
                            if (move_tile) map.Offset(mtx, mty, 0, 1);
                            else map.Offset2(mtx, mty, 0, 1);
                        if (Game1.KeyDown(Keys.Up))
                            if (move_tile) map.Offset(mtx, mty, 0, -1);
                            else map.Offset2(mtx, mty, 0, -1);

                        // Deletes the decal at map.tile_x and map.tile_y, not at the tile under
                        // the mouse.
                        if (Game1.KeyPressed(Keys.Delete) || Game1.KeyPressed(Keys.Back))
                            map.DeleteDecal(map.tile_x, map.tile_y);

                        if (selected >= 0) 
                            if (mouseClick) map.AddDecal(mtx, mty, selected);
                    }
                    else
                    {
                        // Move the map with the keyboard
                        GetScrollInput(ref scroll_speed);

                        // As with decals, removes the tile at map.tile_x and map.tile_y rather
                        // than under the mouse.
                        if (Game1.KeyPressed(Keys.Delete) || Game1.KeyPressed(Keys.Back))
                            map.DeleteTile(map.tile_x, map.tile_y);

                        if (selected >= 0)
                        {
                            // Add a tile with the left mouse button
                            if (mouseClick) map.AddTile(mtx, mty, selected);
                        }
                        else if (selected == -2)
                        {
                            // One click stores the start tile, and resetting selected to -1 stops
                            // later clicks from moving it again.
                            if (mouseClick)
                            {
                                map.startData.x = mtx;
                                map.startData.y = mty;
                                selected = -1;
                            }
                        }
                    }
                    break;
                case InType.edit_collisions :
                    // Delete by pressing right mouse button
                    if (mos.RightButton == ButtonState.Pressed &&
                        old_mos.RightButton == ButtonState.Released &&
                        !text.is_over_text)
                        map.DeleteCollisionTile(mtx, mty);

                    // A cell is marked only when an entry is selected.
                    if (selected >= 0 && mouseClick)
                        map.AddCollisionTile(mtx, mty, selected);
                    break;
                // Setting ignore_escape here means the Escape press that leaves the picker can't
                // also close the game; it then stays true until the key is released.
                case InType.pick_image :
                    if (Game1.KeyPressed(Keys.Escape))
                    {
                        input_action = InType.edit_map;
                    }
                    ignore_escape = true;
                    break;
                // Save and load are handled in Draw; this only keeps Escape from exiting while the
                // file name prompt is open.
                case InType.save :
                    ignore_escape = true;
                    break;
                case InType.load :
                    ignore_escape = true;
                    break;
            }

            return ignore_escape;
        }

        /// <summary>
        /// Later checks overwrite earlier ones: holding Left and Right gives -1, and holding Right
        /// with A gives -10, so WASD scrolls ten times faster than the arrows.
        /// </summary>
        private void GetScrollInput(ref Vector2 scroll_speed)
        {
            if (Game1.KeyDown(Keys.Right)) scroll_speed.X = 1;
            if (Game1.KeyDown(Keys.Left)) scroll_speed.X = -1;
            if (Game1.KeyDown(Keys.Down)) scroll_speed.Y = 1;
            if (Game1.KeyDown(Keys.Up)) scroll_speed.Y = -1;

            if (Game1.KeyDown(Keys.A)) scroll_speed.X = -10;
            if (Game1.KeyDown(Keys.D)) scroll_speed.X = 10;
            if (Game1.KeyDown(Keys.W)) scroll_speed.Y = -10;
            if (Game1.KeyDown(Keys.S)) scroll_speed.Y = 10;
        }

        public void Draw(GameTime gameTime)
        {
            text.is_over_text = false; // Assume mouse is not hovering over text
            // Draw the collision tiles
            Rectangle full_size = new Rectangle(0, 0, 64, 64);
            CollideFlag cf;
            int i, j;
            // The grid covers x from -10 to 9 and y from -8 to 7, which is 20 by 16 cells of 64
            // pixels each. The view centres on map.tile_x and map.tile_y, and Map.xoff and
            // Map.yoff are the screen offsets of the centre tile.
            float offX = map.tile_offset.X + Map.xoff;
            float offY = map.tile_offset.Y + Map.yoff;
            Vector2 p;
            // Only rows and columns inside the map are drawn, and cells with no collision data are
            // skipped.
            for (int y = -8; y < 8; y++)
            {
                j = map.tile_y + y;
                if (j < 0 || j >= Map.MAP_HEIGHT) continue;
                for (int x = -10; x < 10; x++)
                {
                    i = map.tile_x + x;
                    if (i < 0 || i >= Map.MAP_WIDTH) continue;
                    if (map.CDtiles[i, j] == null) continue;
                    cf = map.CDtiles[i, j].collideFlag;
                    p = new Vector2(x * 64 + offX, y * 64 + offY);
                    switch (cf)
                    {
                        // Solid cells get the full 64 by 64 marker at alpha 100; platform cells
                        // squeeze it into the top 32 pixels at alpha 150. Any other flag draws
                        // nothing.
                        case CollideFlag.solid:
                            spriteBatch.Draw(editor_images, p, full_size,
                                        new Color(255, 255, 255, 100));
                            break;
                        case CollideFlag.platform:
                            spriteBatch.Draw(editor_images,
                                        new Rectangle((int)p.X, (int)p.Y, 64, 32),
                                               full_size,
                                               new Color(255, 255, 255, 150));
                            break;
                    }
                }
            }

            // If selecting a source image, draw the page of images
            if (input_action == InType.pick_image)
            {
                Rectangle r;
                Vector2 v;
                Vector2 dif;
                float currentDistSquared;
                float minDistAway;
                int closestRectIndex;
                // The whole sheet is drawn at 0.58 scale from the top-left, so each unscaled sheet
                // rect is scaled before it is compared with the mouse.
                float scale = 0.580f;
                spriteBatch.Draw(map.sheetTex, Vector2.Zero, null, Color.White, 
                    0, Vector2.Zero, scale, SpriteEffects.None, 0);

                // Starting distance and cap in squared pixels: only a centre within about 245
                // pixels of the mouse can be picked.
                minDistAway = 60000;
                closestRectIndex = -1;
                for (i = 0; i < map.num_sheet_defs; i++)
                {
                    // The centre of the unscaled rect is scaled on the next lines.
                    r = map.sheet[i].rect;
                    v = new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2);
                    dif = mosV - (v * scale);
                    currentDistSquared = dif.LengthSquared();
                    // Strict comparison, so of two equally close centres the first index wins.
                    if (currentDistSquared< minDistAway)
                    {
                        minDistAway = currentDistSquared;
                        closestRectIndex = i;
                    }
                }
                // The nearest entry counts only if the mouse is inside its scaled rect. For a rect
                // at 100,200 sized 64 by 64, the scaled box is 58,116 sized 37 by 37; otherwise
                // selected becomes -1.
                if (minDistAway < 60000)
                {
                    i = closestRectIndex;
                    r = new Rectangle((int)(map.sheet[i].rect.X * scale), (int)(map.sheet[i].rect.Y * scale),
                                      (int)(map.sheet[i].rect.Width * scale), (int)(map.sheet[i].rect.Height * scale));
                    if (r.Contains(new Point((int)mosV.X, (int)mosV.Y)))
                    {
                        selected = closestRectIndex;
                        // Scale 1 because r is already in screen pixels.
                        DrawRect(r, 1f);
                    }
                    else selected = -1;
                }

                // Checked before the exit test below, so clicking the button both sets the
                // start-position mode and leaves the picker in the same frame.
                if (text.DrawClickable(690, 20, "Start Pos", click))
                {
                    selected = -2;
                    map.tile_color = Color.White;
                }

                // Go back to editing
                if (mos.LeftButton == ButtonState.Pressed &&
                    old_mos.LeftButton == ButtonState.Released)
                {
                    // Any fresh left click leaves the picker and keeps whatever selected holds.
                    // old_mos is set at the end of Draw, so Update won't see this click again.
                    input_action = InType.edit_map;
                    map.tile_color = Color.White;
                }
            } else if (input_action == InType.edit_collisions)
            {
                
                // Shares its position with the Edit Collisions button, so the same spot switches
                // back and forth.
                if (text.DrawClickable(320, 40, "Edit Map", click))
                {
                    input_action = InType.edit_map;
                    map.tile_color = Color.White;
                }
            } else if (input_action == InType.save || input_action == InType.load )
            {
                bool backOut = false;
                if (input_action == InType.save) 
                    text.DrawCenteredText(0, -12, "Save file as:");
                else text.DrawCenteredText(0, -12, "Load file as:");
                // When Input returns true, the typed name is used for the save or load.
                backOut = text.Input(-10, 18,ref inputStr, 1, 20, gameTime, true, true);
                if (backOut)
                {
                    // Adds .txt unless the last four characters already are .txt, then looks under
                    // Content; level2 becomes Content/level2.txt. The name is cleared and the mode
                    // returns to editing.
                    if (inputStr.GetLast(4) != ".txt") inputStr += ".txt";
                    string file_path = System.IO.Path.Combine("Content", inputStr);
                    if (input_action == InType.save)
                    {
                        map.SaveMap_TXT(file_path);
                    }
                    else
                    {
                        map.LoadMap_TXT(file_path);
                    }
                    inputStr = "";
                    input_action = InType.edit_map;
                }
                // Uses KeyDown, so holding Escape cancels at once; Update keeps ignore_escape true
                // in these modes so the game doesn't exit.
                if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                {
                    inputStr = "";
                    input_action = InType.edit_map;
                }
            }
            else
            {
                // In edit_map mode, the selected sheet image is shown half see-through at the
                // mouse tile, shifted by its sheet offset, under the cursor frame.
                Vector2 p_mtx = map.WorldTileToScreenPos(mtx, mty);
                if (selected >= 0)
                    spriteBatch.Draw(map.sheetTex, (p_mtx + map.sheet[selected].offset),
                        map.sheet[selected].rect, new Color(255, 255, 255, 150));
                else if (selected == -2) text.Draw(mos.X, mos.Y, "Start Position");
                spriteBatch.Draw(editor_images, p_mtx, full_size, Color.White);
                // Dims the map tiles while picking an image so the sheet stands out.
                if (text.DrawClickable(320, 550, "Pick Image", click))
                {
                    input_action = InType.pick_image;
                    // Make tiles lighter when choosing image, so other stuff stands out better
                    map.tile_color = new Color(155, 155, 155, 150);
                }
                // Makes the tiles half see-through while editing collisions so the markers show.
                if (text.DrawClickable(320, 40, "Edit Collisions", click))
                {
                    input_action = InType.edit_collisions;
                    map.tile_color = new Color(255, 255, 255, 150);
                }
                if (text.DrawClickable(20, 550, "Save",click))
                {
                    input_action = InType.save;
                }
                if (text.DrawClickable(700, 550, "Load",click))
                {
                    input_action = InType.load;
                }
            }

            // Must stay last: every press test in Update and Draw compares against this frame's
            // value here.
            old_mos = mos;
        }

        /// <summary>
        /// Outlines r by stretching a single pixel into four one-pixel lines. The bottom and right
        /// lines sit at ny+nh and nx+nw, so a box at 58,116 sized 37 gets lines at y 116 and 153
        /// and at x 58 and 95.
        /// </summary>
        private void DrawRect(Rectangle r, float scale)
        {
            int nx = (int)(r.X *scale);
            int ny = (int)(r.Y * scale);
            int nw = (int)(r.Width * scale);
            int nh = (int)(r.Height * scale);
            Rectangle full_size = new Rectangle(0, 0, 1, 1);
            spriteBatch.Draw(editor_images, new Rectangle(nx, ny, nw, 1), full_size, Color.White); // Top
            spriteBatch.Draw(editor_images, new Rectangle(nx, ny, 1, nh), full_size, Color.White); // Left
            spriteBatch.Draw(editor_images, new Rectangle(nx, ny + nh, nw, 1), full_size, Color.White); // Bottom
            spriteBatch.Draw(editor_images, new Rectangle(nx + nw, ny, 1, nh), full_size, Color.White); // Right
        }
    }
}
