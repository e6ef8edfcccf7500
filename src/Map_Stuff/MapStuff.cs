//MapStuff.cs

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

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
