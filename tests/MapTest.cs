using System.IO;
using Microsoft.Xna.Framework;
using TileGame;
using Xunit;

namespace TileGame.Tests
{
    // Each test calls the Map methods that Editor calls for a job, with the arguments it passes.
    public class MapTest
    {
        // Sheet entries of level 1: a 2x2 solid concrete block, a 1x1 solid grass block and a
        // 2x1 platform.
        const int CONCRETE = 4, GRASS = 17, PLATFORM = 16;

        [Fact]
        public void PlacingAndDeletingATileWritesAndClearsItsFootprint()
        {
            Map map = Started.NewMap();

            map.AddTile(100, 50, CONCRETE);

            Assert.Equal(CONCRETE, map.tiles[100, 50].index);
            Assert.Equal(map.sheet[CONCRETE].offset, map.tiles[100, 50].offset);
            // Only the anchor cell holds the tile; the footprint's other cells stay empty in tiles
            // while CDtiles gets all four.
            Assert.Null(map.tiles[101, 51]);
            foreach (Point p in new[] { new Point(100, 50), new Point(101, 50), new Point(100, 51), new Point(101, 51) })
                Assert.Equal(CollideFlag.solid, map.CDtiles[p.X, p.Y].collideFlag);

            map.DeleteTile(100, 50);

            Assert.Null(map.tiles[100, 50]);
            // Deleting clears the whole footprint in CDtiles, not just the anchor.
            Assert.Null(map.CDtiles[101, 51]);

            // On the right border column the footprint stops at the grid's edge.
            map.AddTile(Map.MAP_WIDTH - 1, 50, CONCRETE);
            // The column past the border is skipped rather than indexed, and the cell below still
            // gets marked.
            Assert.Equal(CollideFlag.solid, map.CDtiles[Map.MAP_WIDTH - 1, 51].collideFlag);
            map.DeleteTile(Map.MAP_WIDTH - 1, 50);
            Assert.Null(map.CDtiles[Map.MAP_WIDTH - 1, 51]);
        }

        [Fact]
        public void DecalAndOffsetsMoveApart()
        {
            Map map = Started.NewMap();
            map.AddDecal(100, 50, GRASS);
            // Without a tile in the cell a decal has nothing to sit on, so the cell stays empty.
            Assert.Null(map.tiles[100, 50]);

            map.AddTile(100, 50, CONCRETE);
            map.AddDecal(100, 50, GRASS);
            // Offset moves the base layer and Offset2 the decal, each starting from its sheet
            // entry's own offset.
            map.Offset(100, 50, 1, 0);
            map.Offset2(100, 50, 0, -1);

            Assert.Equal(GRASS, map.tiles[100, 50].index2);
            Assert.Equal(map.sheet[CONCRETE].offset + new Vector2(1, 0), map.tiles[100, 50].offset);
            Assert.Equal(map.sheet[GRASS].offset + new Vector2(0, -1), map.tiles[100, 50].offset2);

            map.DeleteDecal(100, 50);

            // An index2 of -1 means no decal; the base tile stays.
            Assert.Equal(-1, map.tiles[100, 50].index2);
            Assert.Equal(CONCRETE, map.tiles[100, 50].index);
        }

        [Fact]
        public void ScrollingStepsTheViewAndScreenAndTileMeet()
        {
            Map map = Started.NewMap();
            Vector2 speed = new Vector2(1, -1);

            map.Update(new GameTime(), ref speed);

            Assert.Equal(101, map.tile_x);
            Assert.Equal(new Vector2(60, 4), map.tile_offset);
            int a = 0, b = 0;
            // The 10-pixel nudge lands inside the tile rather than on its corner, so the round
            // trip doesn't hinge on how an edge pixel maps back.
            map.ScreenPosToWorldTile(map.WorldTileToScreenPos(103, 48) + new Vector2(10, 10), ref a, ref b);
            Assert.Equal(new Point(103, 48), new Point(a, b));
        }

        [Fact]
        public void CollisionCellTakesItsEntrysFlagAndClears()
        {
            Map map = Started.NewMap();

            map.AddCollisionTile(100, 50, PLATFORM);

            Assert.Equal(CollideFlag.platform, map.CDtiles[100, 50].collideFlag);
            Assert.Equal(PLATFORM, map.CDtiles[100, 50].index);

            map.DeleteCollisionTile(100, 50);

            Assert.Null(map.CDtiles[100, 50]);
        }

        [Fact]
        public void SavedMapLoadsBackWithItsStartPosition()
        {
            Map map = Started.NewMap();
            map.AddTile(100, 50, CONCRETE);
            map.AddDecal(100, 50, GRASS);
            map.Offset(100, 50, 3, 0);
            map.Offset2(100, 50, 0, 2);
            map.AddCollisionTile(120, 60, PLATFORM);
            map.startData.x = 30;
            map.startData.y = 40;
            string file = Path.GetTempFileName();

            map.SaveMap_TXT(file);
            Map loaded = Started.NewMap();
            loaded.LoadMap_TXT(file);
            File.Delete(file);
            // Loading a name that has no file changes nothing.
            loaded.LoadMap_TXT(file);

            Assert.Equal(new Point(30, 40), new Point(loaded.startData.x, loaded.startData.y));
            // Loading also moves the view to the start position.
            Assert.Equal(new Point(30, 40), new Point(loaded.tile_x, loaded.tile_y));
            Assert.Equal(CONCRETE, loaded.tiles[100, 50].index);
            Assert.Equal(GRASS, loaded.tiles[100, 50].index2);
            Assert.Equal(map.tiles[100, 50].offset, loaded.tiles[100, 50].offset);
            Assert.Equal(map.tiles[100, 50].offset2, loaded.tiles[100, 50].offset2);
            // The concrete's footprint collision comes back along with the tile at (100, 50).
            Assert.Equal(CollideFlag.solid, loaded.CDtiles[101, 51].collideFlag);
            Assert.Equal(CollideFlag.platform, loaded.CDtiles[120, 60].collideFlag);
            Assert.Equal(PLATFORM, loaded.CDtiles[120, 60].index);
        }

        [Fact]
        public void SafetyBorderClosesTheMapAllRound()
        {
            Map map = Started.NewMap();

            for (int x = 0; x < Map.MAP_WIDTH; x++)
            {
                Assert.NotNull(map.tiles[x, 0]);
                Assert.NotNull(map.tiles[x, Map.MAP_HEIGHT - 1]);
            }
            for (int y = 0; y < Map.MAP_HEIGHT; y++)
            {
                Assert.NotNull(map.tiles[0, y]);
                Assert.NotNull(map.tiles[Map.MAP_WIDTH - 1, y]);
            }
        }
    }
}
