//MapStuff.cs

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace TileGame
{
    /// <summary>
    /// How a cell is treated for collision; its int is written to map files.
    /// </summary>
    enum CollideFlag { empty, solid, platform, slope };

    enum TileFlag { none, damage, liquid };
}

namespace TileGame.Map_Stuff
{
    /// <summary>
    /// Plain per-cell data for the visual map; Map sets defaults in AddTile and restores them in
    /// Reset.
    /// </summary>
    [Serializable()]
    class TileType
    {
        public int index;                   //tile graphics index
        public int index2;                  //for doors, that have separate sprite to draw over the frame

        public Vector2 offset;              //tile graphics offset
        public Vector2 offset2;
        
        public float scale;                 //tile graphics scaling    
        public float rot;                   //tile graphics rotating
        public Color tint;                  //tile graphics colors
    }


    /// <summary>
    /// One entry of the tile sheet, defined by Map.SheetAdd.
    /// </summary>
    class TileSheetType
    {
        private const double FRAME_SECONDS = 0.1;   //how long each animation frame shows

        public Rectangle rect;              //source rectangle on the tile sheet
        public int tiles_wide;              //collision footprint in map tiles
        public int tiles_high;
        public CollideFlag collideFlag;
        public Vector2 offset;              //from the tile's map cell to where the graphic is drawn
        public TileFlag tileFlag;
        public Vector2 origin;
        public int l_slope_v;               //slope heights at the left and right edges
        public int r_slope_v;

        public int frameCount = 1;          //animation frames
        public int frame;                   //current animation frame
        private double frame_time;

        public TileSheetType(Rectangle _rect, int _tiles_wide, int _tiles_high, CollideFlag _collideFlag, Vector2 _offset, TileFlag _tileFlag, Vector2 _origin, int _l_slope_v, int _r_slope_v)
        {
            rect = _rect;
            tiles_wide = _tiles_wide;
            tiles_high = _tiles_high;
            collideFlag = _collideFlag;
            offset = _offset;
            tileFlag = _tileFlag;
            origin = _origin;
            l_slope_v = _l_slope_v;
            r_slope_v = _r_slope_v;
        }

        public void Update(GameTime gameTime)
        {
            // Steps one frame each FRAME_SECONDS, wrapping back to the first after frameCount.
            frame_time += gameTime.ElapsedGameTime.TotalSeconds;
            while (frame_time >= FRAME_SECONDS)
            {
                frame_time -= FRAME_SECONDS;
                frame = (frame + 1) % frameCount;
            }
        }
    }


    /// <summary>
    /// One per covered grid cell; index is the sheet entry whose collideFlag was copied in.
    /// </summary>
    [Serializable()]
    class CollisionTileType
    {        
        public int index;                   //collision detection sprite index
        public CollideFlag collideFlag;     //how we should treat this tile for collision
    }

    /// <summary>
    /// Start tile column and row, saved as the second line of a map file.
    /// </summary>
    [Serializable()]
    class StartData
    {
        public int x;
        public int y;
    }
}
