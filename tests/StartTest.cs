using System.Reflection;
using Microsoft.Xna.Framework;
using TileGame;
using Xunit;

// One game window at a time: the tests share the started game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TileGame.Tests
{
    static class Started
    {
        // Created and run for one frame as Program.Main would, on the first test that needs it.
        static Game1 game;

        public static Game1 Game
        {
            get
            {
                if (game == null)
                {
                    game = new Game1();
                    game.RunOneFrame();
                }
                return game;
            }
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // A fresh map loaded with level 1, as Game1.LoadContent loads its own
        public static Map NewMap()
        {
            Map map = new Map(Game.GraphicsDevice, Game.Content, null);
            map.Load(1);
            return map;
        }
    }

    public class StartTest
    {
        [Fact]
        public void FirstFrameLoadsContentSheetAndBorder()
        {
            Game1 game = Started.Game;
            Map map = Started.Field<Map>(game, "map");

            Assert.NotNull(Started.Field<object>(game, "background1"));
            Assert.NotNull(Started.Field<object>(game, "background2"));
            Assert.Equal(1024, map.sheetTex.Width);
            Assert.Equal(54, map.num_sheet_defs);
            Assert.Equal(new Rectangle(0, 127, 128, 129), map.sheet[4].rect);
            Assert.Equal(8, map.sheet[53].frameCount);
            Assert.Equal(17, map.tiles[0, 0].index);
            Assert.Equal(CollideFlag.solid, map.CDtiles[Map.MAP_WIDTH - 1, Map.MAP_HEIGHT - 1].collideFlag);
        }
    }
}
