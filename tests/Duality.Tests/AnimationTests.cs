/*
 * Checks how Animation splits a sheet into frames and layers, which cell AnimationPlayer draws for
 * a frame index, and how a non-looping animation ends, each inside a started game so a
 * GraphicsDevice exists. Sheet paints each 16x16 cell its own colour, and DrawnColour renders the
 * current frame and reads one pixel back, so the drawn cell is known by its colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Duality.Tests
{
    public class AnimationTests
    {
        /// <summary>A 48x48 sheet of 16x16 cells, each filled with CellColour of its column and row.</summary>
        static Texture2D Sheet(GraphicsDevice device)
        {
            // Three columns and three rows of 16x16 cells: x / 16 and y / 16 pick the cell, so
            // pixel (20, 37) gets CellColour(1, 2).
            Texture2D texture = new Texture2D(device, 48, 48);
            Color[] pixels = new Color[48 * 48];
            for (int y = 0; y < 48; y++)
                for (int x = 0; x < 48; x++)
                    pixels[y * 48 + x] = CellColour(x / 16, y / 16);
            texture.SetData(pixels);
            return texture;
        }

        static Color CellColour(int column, int row)
        {
            // Red steps with the column and green with the row, through 40, 120 and 200, so all
            // nine cells differ.
            return new Color(40 + 80 * column, 40 + 80 * row, 200);
        }

        /// <summary>Draws the player's current frame at the top left and returns the colour inside it.</summary>
        static Color DrawnColour(GraphicsDevice device, AnimationPlayer player)
        {
            using (RenderTarget2D target = new RenderTarget2D(device, 64, 64))
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                // Opaque blending and point sampling pass the texel through unchanged, so the read
                // pixel equals CellColour exactly.
                batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null);
                player.DrawInstance(batch, Vector2.Zero);
                batch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[64 * 64];
                target.GetData(pixels);
                // Pixel (4, 4) lies well inside the 16x16 frame drawn at the origin.
                return pixels[4 * 64 + 4];
            }
        }

        [Fact]
        public void FrameCountAndLayersComeFromHowManyFramesFitAcrossTheTexture()
        {
            using (PlatformerGame game = GameRunner.Start())
            {
                GraphicsDevice device = game.GraphicsDevice;
                // Without sizes the frames come out 32 square here, and 96 / 32 gives three.
                Animation square = new Animation(new Texture2D(device, 96, 32), 0.1f, true);
                Assert.Equal(32, square.FrameWidth);
                Assert.Equal(32, square.FrameHeight);
                Assert.Equal(3, square.FrameCount);

                // With 30x20 frames, 100 / 30 rounds down to three, and the 20-pixel height holds
                // one layer.
                Animation sized = new Animation(new Texture2D(device, 100, 20), 0.1f, true, 30, 20);
                Assert.Equal(3, sized.FrameCount);
                Assert.Equal(1, sized.Get<int>("layers"));

                Texture2D sheet = new Texture2D(device, 64, 64);
                // Four 16-pixel frames fit across 64, so 10 frames need three layers and 8 need
                // two.
                Assert.Equal(3, new Animation(sheet, 0.1f, true, 16, 16, 10).Get<int>("layers"));
                Assert.Equal(2, new Animation(sheet, 0.1f, true, 16, 16, 8).Get<int>("layers"));
                // From layer 2, five frames fill one row of four and one more: two layers.
                Animation shifted = new Animation(sheet, 0.1f, true, 16, 16, 5, 2);
                Assert.Equal(2, shifted.Get<int>("layers"));
                Assert.Equal(2, shifted.startLayer);
                Assert.Equal(5, shifted.FrameCount);
            }
        }

        [Fact]
        public void APlayerDrawsFrameNFromItsRowAndColumnBelowTheStartLayer()
        {
            using (PlatformerGame game = GameRunner.Start())
            {
                GraphicsDevice device = game.GraphicsDevice;
                Texture2D sheet = Sheet(device);

                AnimationPlayer player = new AnimationPlayer();
                player.PlayAnimation(new Animation(sheet, 0.1f, true, 16, 16));
                player.FrameIndex = 5;
                // Frame 5 is column 5 % 3 = 2 of row 5 / 3 = 1.
                Assert.Equal(CellColour(2, 1), DrawnColour(device, player));

                // The new animation starts at frame 0, the first cell of its start layer 1; frame
                // 4 is then column 1 of row 1 + 1 = 2.
                player.PlayAnimation(new Animation(sheet, 0.1f, true, 16, 16, 6, 1));
                Assert.Equal(CellColour(0, 1), DrawnColour(device, player));
                player.FrameIndex = 4;
                Assert.Equal(CellColour(1, 2), DrawnColour(device, player));
            }
        }

        [Fact]
        public void AFinishedAnimationThatDoesNotLoopReportsItHasEnded()
        {
            using (PlatformerGame game = GameRunner.Start())
            using (SpriteBatch batch = new SpriteBatch(game.GraphicsDevice))
            {
                // Each Draw advances 0.15 seconds against a 0.1-second frame time, enough to move
                // frame 0 to 1.
                GameTime interval = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(0.15));
                AnimationPlayer player = new AnimationPlayer();
                player.PlayAnimation(new Animation(Sheet(game.GraphicsDevice), 0.1f, false, 16, 16, 3));
                batch.Begin();
                Assert.True(player.Draw(interval, batch, Vector2.Zero, SpriteEffects.None));
                Assert.Equal(1, player.FrameIndex);
                // Frame 2 is the last of three: there both Draw overloads return false and, since
                // the animation does not loop, the index stays at 2 instead of wrapping.
                player.FrameIndex = 2;
                Assert.False(player.Draw(interval, batch, Vector2.Zero, SpriteEffects.None));
                Assert.False(player.Draw(interval, batch, Vector2.Zero, SpriteEffects.None, 128));
                Assert.Equal(2, player.FrameIndex);
                batch.End();
            }
        }
    }
}
