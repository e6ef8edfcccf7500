//Map.cs

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.IO;

using TileGame.Map_Stuff;

namespace TileGame
{
    /// <summary>
    /// Owns the tile grid, the parallel collision grid and the sheet definitions; both grids are
    /// indexed [x, y] with x in 0..MAP_WIDTH-1 and y in 0..MAP_HEIGHT-1, and no method here checks
    /// the coordinates it is given, so out-of-range values throw.
    /// </summary>
    class Map
    {
        /// <summary>
        /// Both grids are allocated at this size, and every loop and bounds check in Map uses these
        /// constants rather than the arrays' lengths.
        /// </summary>
        public const int MAP_WIDTH = 200;  //how many tiles wide is the max map size
        public const int MAP_HEIGHT = 100; //how many tiles tall is the max map size

        GraphicsDevice gpu;
        /// <summary>
        /// Load uses this to fetch the sheet texture by asset name.
        /// </summary>
        ContentManager Content;
        /// <summary>
        /// Draw only issues spriteBatch.Draw calls, so the caller must call Begin before Draw and
        /// End after it.
        /// </summary>
        SpriteBatch spriteBatch;

        //sprite sheet machine
        public Texture2D sheetTex;          //the tilesheet
        /// <summary>
        /// SheetAdd writes to slot num_sheet_defs with no check of its own, so a 401st definition
        /// throws IndexOutOfRangeException.
        /// </summary>
        public TileSheetType[] sheet;       //400 elements large in case the tilesheet is large
        /// <summary>
        /// This is the next free slot in sheet as well as the count, and Update animates only the
        /// entries below it.
        /// </summary>
        public int num_sheet_defs;          //how many elements in tilesheet were actually defined by the code
        
        //tile placement
        public const float xoff = 368;  //drawing offset,  768x512, so tiles fit exactly on the screen, tiles are 64x64, 12 wide, 8 tall
        /// <summary>
        /// The sum (tile_offset + (xoff, yoff)) is the screen corner of cell (tile_x, tile_y).
        /// WorldTileToScreenPos, ScreenPosToWorldTile and Draw all use that same sum, so the two
        /// conversions stay inverse to each other.
        /// </summary>
        public const float yoff = 268;

        //map tiles
        public TileType[,] tiles;
        /// <summary>
        /// A sheet entry wider or taller than one tile fills several of these cells with the same
        /// index, while only its anchor cell in tiles holds a TileType.
        /// </summary>
        public CollisionTileType[,] CDtiles;       //collision detection

        /// <summary>
        /// Draw passes this one colour for every tile and decal it draws.
        /// </summary>
        public Color tile_color = Color.White;    //color map

        /// <summary>
        /// SaveMap_TXT writes this as the second line of a map file, and LoadMap_TXT moves the view
        /// to it.
        /// </summary>
        public StartData startData;

        /// <summary>
        /// This is the map cell drawn at the screen corner given by tile_offset plus (xoff, yoff).
        /// Update shifts it by one each time scrolling crosses a tile edge.
        /// </summary>
        public int  tile_x;         //which tile are we starting the top left work with
        public int  tile_y;
        /// <summary>
        /// These are pixels of scroll within the current tile, which Update brings back into 0..63
        /// after each step.
        /// </summary>
        public Vector2 tile_offset; //offset

        //constructor
        public Map(GraphicsDevice graphicsDevice, ContentManager content, SpriteBatch batch) 
        {
            gpu = graphicsDevice;
            Content = content;
            spriteBatch = batch;

            // Slots stay null until SheetAdd fills them.
            sheet = new TileSheetType[400];

            // A null cell in either grid means no tile and no collision there.
            tiles = new TileType[MAP_WIDTH, MAP_HEIGHT];
            CDtiles = new CollisionTileType[MAP_WIDTH, MAP_HEIGHT];

            tile_offset = Vector2.Zero;
            // The view starts at the centre of the map, which is then copied into startData as the
            // default start.
            tile_x = MAP_WIDTH / 2;
            tile_y = MAP_HEIGHT / 2;

            startData = new StartData();
            startData.x = tile_x;
            startData.y = tile_y;
        }

        /// <summary>
        /// The corners (x1, y1)-(x2, y2) are inclusive pixels on the sheet texture, w and h are the
        /// collision footprint in map tiles, and (top_left_corner_x, top_left_corner_y) is the
        /// sheet point that lines up with the map cell's corner. The slope values default to 0 for
        /// entries that are not slopes.
        /// </summary>
        public void SheetAdd(int x1, int y1, int x2, int y2, int w, int h, CollideFlag collideType, int top_left_corner_x, int top_left_corner_y, TileFlag? flag, Vector2? _origin, int l_slope_v = 0, int r_slope_v = 0)
        {
            TileFlag t = TileFlag.none;
            // A null flag becomes TileFlag.none.
            if (flag != null) t = (TileFlag)flag;

            // The corners are inclusive, so the size needs +1. For example, (0, 11)-(255, 110)
            // gives a 256x100 rectangle at (0, 11).
            Rectangle r = new Rectangle(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
            // This is where the graphic sits relative to its cell. For the exit entry, (272 - 288,
            // 128 - 192) = (-16, -64), so it is drawn 16 px left of and 64 px above the cell's
            // corner.
            Vector2 pos = new Vector2(x1-top_left_corner_x, y1-top_left_corner_y);

            //if no origin is specified, then origin will be the center of the tile
            Vector2 origin;
            if (_origin != null)
                origin = (Vector2)_origin;
            else
                origin = new Vector2(r.Width / 2, r.Height / 2);

            // An entry's index is its position in call order. Tiles, saved maps and
            // CreateSafetyBarrier store that number, so inserting or reordering SheetAdd calls
            // changes what existing maps show.
            sheet[num_sheet_defs] = new TileSheetType(r, w, h, collideType, pos, t, origin,l_slope_v,r_slope_v);
            
            num_sheet_defs++;
        }

        //load a tile sheet
        public void Load(int level)
        {
            // Restarting at 0 makes a reload overwrite slots in the same order, so indices stay
            // the same across loads.
            num_sheet_defs = 0; //counter for how many tilesheet items are defined

            // Only level 1 is defined. Any other level returns before the barrier is built,
            // leaving sheetTex as it was and num_sheet_defs at 0.
            switch (level)
            {
                case 1:
                    sheetTex = Content.Load<Texture2D>("TileSheet1");

                    //sky
                    SheetAdd(0, 11, 255, 110, 4, 1, CollideFlag.solid, 0, 32, null, null);
                    SheetAdd(256, 11, 511, 110, 4, 1, CollideFlag.solid, 256, 32, null, null);
                    SheetAdd(512, 11, 767, 110, 4, 1, CollideFlag.solid, 512, 32, null, null);
                    SheetAdd(768, 11, 1023, 110, 4, 1, CollideFlag.solid, 768, 32, null, null);

                    //big concrete blocks
                    SheetAdd(0, 127, 127, 255, 2, 2, CollideFlag.solid, 0, 128, null, null);
                    SheetAdd(128, 128, 255, 255, 2, 2, CollideFlag.solid, 128, 128, null, null);

                    //exits
                    SheetAdd(272, 128, 367, 255, 1, 1, CollideFlag.empty, 288, 192, null, null);

                    //lava
                    SheetAdd(384, 128, 511, 255, 2, 1, CollideFlag.solid, 384, 192, TileFlag.damage,null);

                    //rotating block
                    SheetAdd(544, 160, 607, 223, 1, 1, CollideFlag.empty, 544, 160, null, null);

                    //tiger claw
                    SheetAdd(644, 131, 760, 249, 1, 1, CollideFlag.platform, 672, 152, null, null);
                    
                    //warp door
                    SheetAdd(768, 128, 895, 255, 1, 1, CollideFlag.empty, 800, 176, null, null);


                    //pillars
                    SheetAdd(16, 256, 111, 383, 1, 2, CollideFlag.empty, 32, 256, null, null);
                    SheetAdd(128, 256, 255, 319, 1, 1, CollideFlag.empty, 128, 256, null, null);
                    SheetAdd(128, 320, 191, 383, 1, 1, CollideFlag.empty, 128, 320, null, null);
                    SheetAdd(192, 320, 255, 383, 1, 1, CollideFlag.empty, 192, 320, null, null);

                    SheetAdd(272, 272, 367, 367, 1, 1, CollideFlag.empty, 288, 288, null, null);

                    //platform
                    SheetAdd(896, 256, 1023, 383, 2, 1, CollideFlag.platform, 896, 256, null, null);


                    //blue grass block
                    SheetAdd(0, 384, 63, 447, 1, 1, CollideFlag.solid, 0, 384, null, null);
                    SheetAdd(64, 384, 127, 447, 1, 1, CollideFlag.solid, 64, 384, null, null);
                    SheetAdd(128, 384, 191, 447, 1, 1, CollideFlag.solid, 128, 384, null, null);
                    SheetAdd(192, 384, 255, 447, 1, 1, CollideFlag.solid, 192, 384, null, null);
                    SheetAdd(256, 384, 319, 447, 1, 1, CollideFlag.solid, 256, 384, null, null);
                    SheetAdd(320, 384, 383, 447, 1, 1, CollideFlag.solid, 320, 384, null, null);
                    SheetAdd(384, 384, 447, 447, 1, 1, CollideFlag.solid, 384, 384, null, null);
                    SheetAdd(448, 384, 511, 447, 1, 1, CollideFlag.solid, 448, 384, null, null);
                    SheetAdd(512, 384, 575, 447, 1, 1, CollideFlag.solid, 512, 384, null, null);
                    SheetAdd(576, 384, 639, 447, 1, 1, CollideFlag.solid, 576, 384, null, null);
                    SheetAdd(640, 384, 703, 447, 1, 1, CollideFlag.solid, 640, 384, null, null);
                    SheetAdd(704, 384, 767, 447, 1, 1, CollideFlag.solid, 704, 384, null, null);

                    //grass block
                    SheetAdd(0, 448, 63, 511, 1, 1, CollideFlag.solid, 0, 448, null, null);
                    SheetAdd(64, 448, 127, 511, 1, 1, CollideFlag.solid, 64, 448, null, null);
                    SheetAdd(64, 448, 127, 511, 1, 1, CollideFlag.solid, 64, 448, null, null);
                    SheetAdd(128, 448, 191, 511, 1, 1, CollideFlag.empty, 128, 448, null, null);
                    SheetAdd(192, 448, 255, 511, 1, 1, CollideFlag.empty, 192, 448, null, null);
                    SheetAdd(256, 448, 319, 511, 1, 1, CollideFlag.solid, 256, 448, null, null);
                    SheetAdd(320, 448, 383, 511, 1, 1, CollideFlag.solid, 320, 448, null, null);
                    // For slope entries the last two arguments go to l_slope_v and r_slope_v, and
                    // entries that are not slopes leave both at 0.
                    SheetAdd(384, 448, 447, 511, 1, 1, CollideFlag.slope, 384, 448, null, null,64, 32);
                    SheetAdd(448, 448, 511, 511, 1, 1, CollideFlag.slope, 448, 448, null, null, 64, 32);
                    SheetAdd(512, 448, 575, 511, 1, 1, CollideFlag.slope, 512, 448, null, null, 32, 0);
                    SheetAdd(576, 448, 639, 511, 1, 1, CollideFlag.slope, 576, 448, null, null, 0, 32);
                    SheetAdd(640, 448, 703, 511, 1, 1, CollideFlag.slope, 640, 448, null, null, 64, 0);
                    SheetAdd(704, 448, 767, 511, 1, 1, CollideFlag.slope, 704, 448, null, null, 0, 64);
                    SheetAdd(0, 512, 63, 575, 1, 1, CollideFlag.slope, 0, 512, null, null, 64, 0);
                    SheetAdd(64, 512, 127, 575, 1, 1, CollideFlag.slope, 64, 512, null, null, 0, 64);
                    // The source rectangle starts at y = 544 but the corner is 512, giving an
                    // offset of (0, 32): the graphic is drawn 32 px below the cell's top.
                    SheetAdd(128, 544, 191, 575, 1, 1, CollideFlag.empty, 128, 512, null, null);
                    SheetAdd(192, 544, 255, 575, 1, 1, CollideFlag.empty, 192, 512, null, null);
                    SheetAdd(256, 513, 319, 559, 1, 1, CollideFlag.empty, 256, 512, null, null);
                    SheetAdd(320, 513, 556, 559, 1, 1, CollideFlag.empty, 320, 512, null, null);
                    SheetAdd(384, 512, 447, 559, 1, 1, CollideFlag.empty, 384, 512, null, null);
                    SheetAdd(448, 512, 511, 559, 1, 1, CollideFlag.empty, 448, 512, null, null);

                    //bush
                    SheetAdd(2, 578, 254, 895, 1, 2, CollideFlag.empty, 96, 768, null, null);

                    SheetAdd(362, 615, 529, 788, 2, 2, CollideFlag.solid, 384, 640, null, null) ;
                    
                    //lava tiles
                    SheetAdd(256, 832, 319, 894, 1, 1, CollideFlag.empty, 256, 832, TileFlag.liquid, null);
                    // num_sheet_defs - 1 is the entry just added, so this must come right after
                    // its SheetAdd. TileSheetType.Update then cycles the frame through 0..7.
                    sheet[num_sheet_defs - 1].frameCount = 8;

                    SheetAdd(256, 896, 319, 959, 1, 1, CollideFlag.empty, 256, 896, TileFlag.liquid, null);
                    sheet[num_sheet_defs - 1].frameCount = 8;
                    break;

                default:
                    // Returning here skips the barrier as well.
                    return;
            }

            // This must run after the definitions, because AddTile reads sheet[17]. By call order
            // that is the first blue grass block, a solid 1x1 entry.
            CreateSafetyBarrier(17);
        }

        /// <summary>
        /// Any tile already anchored at (x, y) is removed first, so its old footprint's collision
        /// cells are cleared before the new footprint is written.
        /// </summary>
        public void AddTile(int x, int y, int index)
        {
            if (tiles[x,y] != null)
                DeleteTile(x, y);

            tiles[x, y] = new TileType();
            tiles[x, y].index = index;
            // -1 marks "no decal"; Draw only draws the second layer when index2 > -1.
            tiles[x, y].index2 = -1;
            // Vector2 is a struct, so later Offset or Reset calls change only this tile, not the
            // sheet entry.
            tiles[x, y].offset = sheet[index].offset;
            tiles[x, y].rot = 0;
            tiles[x, y].scale = 1;
            tiles[x, y].tint = Color.White;

            // The footprint runs right and down from (x, y) and stops at the grid's right and
            // bottom edges.
            for (int j = y; j < y + sheet[index].tiles_high && j < MAP_HEIGHT; j++)
            {
                for (int i = x; i < x + sheet[index].tiles_wide && i < MAP_WIDTH; i++)
                {
                    // Collision cells are overwritten, not merged. For example, a 2x2 concrete
                    // block (index 4) added at (5, 5) sets cells (5..6, 5..6) to index 4 and
                    // solid.
                    AddCollisionTile(i, j, index);
                }
            }
        }

        /// <summary>
        /// A decal needs a base tile, gets no collision footprint, and replaces any earlier decal
        /// in the cell.
        /// </summary>
        public void AddDecal(int x, int y, int index)
        {
            if (tiles[x, y] == null)
                return;

            tiles[x, y].index2 = index;
            tiles[x, y].offset2 = sheet[index].offset;
        }

        public void DeleteDecal(int x, int y)
        {
            if (tiles[x, y] == null)
                return;

            tiles[x, y].index2 = -1;
            tiles[x, y].offset2 = Vector2.Zero;
        }

        /// <summary>
        /// The footprint size comes from tiles[x, y].index, so this loop has to run before the cell
        /// is nulled.
        /// </summary>
        public void DeleteTile(int x, int y)
        {
            if (tiles[x, y] == null)
                return;

            for (int j = y; j < y + sheet[tiles[x,y].index].tiles_high && j < MAP_HEIGHT; j++)
            {
                for (int i = x; i < x + sheet[tiles[x,y].index].tiles_wide && i < MAP_WIDTH; i++)
                {
                    DeleteCollisionTile(i, j);
                }
            }

            // Any decal on the cell goes with it.
            tiles[x, y] = null;
        }

        /// <summary>
        /// The existing collision object is reused. Its flag is copied from the sheet at the time
        /// of the call, so later changes to the sheet entry do not reach it.
        /// </summary>
        public void AddCollisionTile(int x, int y, int index)
        {
            if (CDtiles[x, y] == null)
                CDtiles[x, y] = new CollisionTileType();

            CDtiles[x,y].index = index;
            CDtiles[x, y].collideFlag = sheet[index].collideFlag;
        }


        public void DeleteCollisionTile(int x, int y)
        {
            CDtiles[x, y] = null;
        }

        /// <summary>
        /// Scale, Tint, Rotate, Offset and Offset2 silently do nothing on an empty cell.
        /// </summary>
        public void Scale(int x, int y, float scale)
        {
            if (tiles[x, y] != null)
                tiles[x, y].scale = scale;
        }

        public void Tint(int x, int y, Color color)
        {
            if (tiles[x, y] != null)
                tiles[x, y].tint = color;
        }

        public void Rotate(int x, int y, float rotate)
        {
            if (tiles[x, y] != null)
                tiles[x, y].rot = rotate;
        }

        /// <summary>
        /// Offsets add up with each call: two calls with (4, 0) move the graphic 8 px right.
        /// </summary>
        public void Offset(int x, int y, int offx, int offy)
        {
            if (tiles[x, y] != null)
                tiles[x, y].offset += new Vector2(offx, offy);  //the offset value belongs in the map object, so you can rotate it around its offset
        }

        public void Offset2(int x, int y, int offx, int offy)
        {
            if (tiles[x, y] != null)
                tiles[x, y].offset2 += new Vector2(offx, offy);  //the offset value belongs in the map obiect, so you can rotate it around its offset
        }

        /// <summary>
        /// This restores the values AddTile set, except index2 and offset2, so a decal and its
        /// offset stay as they are.
        /// </summary>
        public void Reset(int x, int y)
        {
            if (tiles[x, y] == null)
                return;

            int index = tiles[x, y].index;

            tiles[x, y].offset = sheet[index].offset;
            tiles[x, y].rot = 0;
            tiles[x, y].scale = 1;
            tiles[x, y].tint = Color.White;
        }



        //obnoxious border to mitigate main character escaping boundaries
        public void CreateSafetyBarrier(int index)
        {
            // The side columns run the full height, corners included.
            for (int i = 0; i < MAP_HEIGHT; i++)
            {
                // AddTile replaces whatever tile was already on these edge cells.
                AddTile(0, i, index);
                AddTile(MAP_WIDTH-1, i, index);
            }

            // Top and bottom rows cover x = 1 to MAP_WIDTH - 2, between the two columns.
            for (int i = 1; i < MAP_WIDTH-1; i++)
            {
                AddTile(i, 0, index);
                AddTile(i, MAP_HEIGHT-1, index);
            }
        }


        /// <summary>
        /// Example: with tile_x = 100 and tile_offset.X = 10, tile 102 gives X = 10 + 368 + 128 =
        /// 506. With tile_y = 50 and tile_offset.Y = 0, tile 49 gives Y = 268 - 64 = 204.
        /// </summary>
        public Vector2 WorldTileToScreenPos(int x, int y)
        {
            int xdiff = (x - tile_x) * 64;
            int ydiff = (y - tile_y) * 64;

            Vector2 ret = new Vector2(tile_offset.X + xoff, tile_offset.Y + yoff);
            ret.X += xdiff;
            ret.Y += ydiff;

            return ret;
        }

        /// <summary>
        /// This is the inverse of WorldTileToScreenPos: screen X 506 with the values above gives
        /// (506 - 378) / 64 + 100 = 102. The int cast truncates after tile_x is added, so it acts
        /// as floor while the sum is not negative.
        /// </summary>
        public void ScreenPosToWorldTile(Vector2 pos, ref int x, ref int y)
        {
            pos.X -= (tile_offset.X + xoff);
            pos.Y -= (tile_offset.Y + yoff);

            x = (int)((pos.X / 64) + tile_x);
            y = (int)((pos.Y / 64) + tile_y);
        }

        /// <summary>
        /// Each unit of speed moves 4 px, and a positive speed moves the view right or down.
        /// Example: offset.X = 5 and speed.X = 2 gives -3, which wraps to 61 with tile_x + 1.
        /// scroll_speed is passed by ref but never written here.
        /// </summary>
        public void Update(GameTime gameTime, ref Vector2 scroll_speed)
        {
            tile_offset -= (scroll_speed * 4);

            // Wrapping steps one tile per call and keeps the remainder, which holds for speeds of
            // up to 16; the editor's fastest is 10.
            if (tile_offset.X < 0)
            {
                tile_offset.X += 64;
                tile_x += 1;
            }

            if (tile_offset.X >= 64)
            {
                tile_offset.X -= 64;
                tile_x -= 1;
            }
            
            if (tile_offset.Y < 0)
            {
                tile_offset.Y += 64;
                tile_y += 1;
            }

            if (tile_offset.Y >= 64)
            {
                tile_offset.Y -= 64;
                tile_y -= 1;
            }

            //update the animations
            for (int i = 0; i < num_sheet_defs; i++)
                sheet[i].Update(gameTime);
        }

        /// <summary>
        /// This covers 20x16 cells around the anchor (i from -10 to 9, j from -8 to 7), which is
        /// wider than the 12x8 screen so partly visible edge tiles and offset graphics are still
        /// drawn. Cells outside the grid are skipped.
        /// </summary>
        public void Draw()
        {
            int x, y;
            float xoffset = tile_offset.X + xoff;
            float yoffset = tile_offset.Y + yoff;
            Vector2 pos;

            for (int j = -8; j < 8; j++)
            {
                y = tile_y + j;
                if (y < 0 || y >= MAP_HEIGHT)
                    continue;

                for (int i = -10; i < 10; i++)
                {

                    x = tile_x + i;
                    if (x < 0 || x >= MAP_WIDTH)
                        continue;

                    if (tiles[x, y] == null)
                        continue;

                    int index = tiles[x, y].index;
                    pos = new Vector2(i * 64 + xoffset, j * 64 + yoffset);
                    // The graphic's source rectangle is drawn at the cell corner plus the tile's
                    // own offset.
                    spriteBatch.Draw(sheetTex, pos + tiles[x, y].offset, sheet[index].rect, tile_color);

                    // The decal is drawn after the base in the same batch, so with SpriteBatch's
                    // default ordering it appears on top.
                    int index2 = tiles[x, y].index2;
                    if (index2 > -1)
                    {
                        pos = new Vector2(i * 64 + xoffset, j * 64 + yoffset);
                        spriteBatch.Draw(sheetTex, pos + tiles[x, y].offset2, sheet[index2].rect, tile_color);
                    }
                }
            }
        }

        /// <summary>
        /// The file has a "width,height," line and a "startx,starty," line, then a block of tagged
        /// lines for each cell in row-major order. Each value is followed by a comma, so Split
        /// yields a trailing empty element.
        /// </summary>
        public void SaveMap_TXT(string fileName)
        {
            // The StreamWriter replaces any existing file, and the using block flushes and closes
            // it.
            using (StreamWriter file = new StreamWriter(fileName))
            {
                int w = MAP_WIDTH;
                int h = MAP_HEIGHT;

                file.Write(w.ToString() + ",");
                file.Write(h.ToString() + ",");
                file.WriteLine();

                file.Write(startData.x.ToString() + ",");
                file.Write(startData.y.ToString() + ",");
                file.WriteLine();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        // Each cell's coordinate line is written before its values, because
                        // LoadMap_TXT applies the values to the latest coordinates it has read.
                        if (tiles[x, y] != null)
                        {
                            file.Write("XY,");
                            file.Write(x.ToString() + ",");
                            file.Write(y.ToString() + ",");
                            file.WriteLine();
                            file.Write("INDEX,");
                            file.Write(tiles[x, y].index.ToString() + ",");
                            file.WriteLine();
                            file.Write("INDEX2,");
                            file.Write(tiles[x, y].index2.ToString() + ",");
                            file.WriteLine();
                            file.Write("OFFSET,");
                            file.Write(tiles[x, y].offset.X.ToString() + ",");
                            file.Write(tiles[x, y].offset.Y.ToString() + ",");
                            file.WriteLine();
                            file.Write("OFFSET2,");
                            file.Write(tiles[x, y].offset2.X.ToString() + ",");
                            file.Write(tiles[x, y].offset2.Y.ToString() + ",");
                            file.WriteLine();
                            file.Write("ROT,");
                            file.Write(tiles[x, y].rot.ToString() + ",");
                            file.WriteLine();
                            file.Write("SCALE,");
                            file.Write(tiles[x, y].scale.ToString() + ",");
                            file.WriteLine();
                            file.Write("TINT,");
                            file.Write(tiles[x, y].tint.R.ToString() + ",");
                            file.Write(tiles[x, y].tint.G.ToString() + ",");
                            file.Write(tiles[x, y].tint.B.ToString() + ",");
                            file.Write(tiles[x, y].tint.A.ToString() + ",");
                            file.WriteLine();
                        }

                        if (CDtiles[x, y] != null)
                        {
                            file.Write("CDXY,");
                            file.Write(x.ToString() + ",");
                            file.Write(y.ToString() + ",");
                            file.WriteLine();
                            
                            file.Write("COLLIDEFLAG,");
                            // The enum is written as its int, so the order of CollideFlag's
                            // members fixes the meaning of saved files.
                            file.Write(((int)CDtiles[x, y].collideFlag).ToString() + ",");
                            file.WriteLine();

                            file.Write("CDINDEX,");
                            file.Write(CDtiles[x, y].index.ToString() + ",");
                            file.WriteLine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cells are filled into the existing grids without clearing them first, so any cell the
        /// file does not mention keeps its current tile and collision data.
        /// </summary>
        public void LoadMap_TXT(string fileName)
        {
            int width = MAP_WIDTH;
            int height = MAP_HEIGHT;

            // A name with no file leaves the map as it is.
            if (!File.Exists(fileName))
                return;

            using (StreamReader file = new StreamReader(fileName))
            {
                string line = file.ReadLine();
                string[] pArray = line.Split(',');

                width = Convert.ToInt32(pArray[0]);
                height = Convert.ToInt32(pArray[1]);

                line = file.ReadLine();
                pArray = line.Split(',');
                startData.x = Convert.ToInt32(pArray[0]);
                startData.y = Convert.ToInt32(pArray[1]);

                // The view jumps straight to the saved start, while tile_offset keeps its current
                // value.
                tile_x = startData.x;
                tile_y = startData.y;

                // These hold the latest XY and CDXY coordinates, which the tag lines after them
                // apply to. A value line that comes before any coordinate line targets (0, 0).
                int x = 0, y = 0;
                int u = 0, v = 0;

                while (!file.EndOfStream)
                {
                    line = file.ReadLine();
                    pArray = line.Split(',');
                    // Unknown tags and blank lines match no case and are skipped.
                    switch (pArray[0])
                    {
                        case ("XY"):
                            x = Convert.ToInt32(pArray[1]);
                            y = Convert.ToInt32(pArray[2]);
                            // An existing tile object is reused, so fields the file leaves out
                            // keep their old values.
                            if (tiles[x, y] == null)
                                tiles[x, y] = new TileType();
                            break;

                        case ("INDEX"):
                            tiles[x, y].index = Convert.ToInt32(pArray[1]);
                            break;

                        case ("INDEX2"):
                            tiles[x, y].index2 = Convert.ToInt32(pArray[1]);
                            break;

                        case ("OFFSET"):
                            // OFFSET values are parsed with ToInt32, so a saved offset must be
                            // written as a whole number to load.
                            tiles[x, y].offset.X = Convert.ToInt32(pArray[1]);
                            tiles[x, y].offset.Y = Convert.ToInt32(pArray[2]);
                            break;

                        case ("OFFSET2"):
                            tiles[x, y].offset2.X = Convert.ToInt32(pArray[1]);
                            tiles[x, y].offset2.Y = Convert.ToInt32(pArray[2]);
                            break;

                        case ("ROT"):
                            tiles[x, y].rot = Convert.ToSingle(pArray[1]);
                            break;

                        case ("SCALE"):
                            tiles[x, y].scale = Convert.ToSingle(pArray[1]);
                            break;

                        case ("TINT"):
                            tiles[x, y].tint.R = Convert.ToByte(pArray[1]);
                            tiles[x, y].tint.G = Convert.ToByte(pArray[2]);
                            tiles[x, y].tint.B = Convert.ToByte(pArray[3]);
                            tiles[x, y].tint.A = Convert.ToByte(pArray[4]);
                            break;

                        case ("CDXY"):
                            u = Convert.ToInt32(pArray[1]);
                            v = Convert.ToInt32(pArray[2]);
                            if (CDtiles[u, v] == null)
                                CDtiles[u, v] = new CollisionTileType();
                            break;

                        case ("COLLIDEFLAG"):
                            // The int is cast to CollideFlag without any range check.
                            CDtiles[u, v].collideFlag = (CollideFlag)Convert.ToInt32(pArray[1]);
                            break;

                        case ("CDINDEX"):
                            CDtiles[u, v].index = Convert.ToInt32(pArray[1]);
                            break;
                    }
                }
            }
        }   //end load map
    }
}
