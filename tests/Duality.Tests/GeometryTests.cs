/*
 * Checks rectangle overlap depth and circle-versus-rectangle hits. The assembly attribute turns
 * off parallel test runs, because other tests share static game state such as
 * SaveClass.GlobalSaveState and GamePad.Held.
 */
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Duality.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void IntersectionDepthPushesOutAlongTheCentreOffset()
        {
            // Centres at x 5 and 13 lie 8 apart against half-widths summing 10, leaving a depth of
            // 2. It is negative because the first rectangle lies left. Equal Y centres give the
            // full -10.
            Vector2 depth = new Rectangle(0, 0, 10, 10).GetIntersectionDepth(new Rectangle(8, 0, 10, 10));
            Assert.Equal(new Vector2(-2, -10), depth);
            Assert.Equal(new Vector2(3, 2), new Rectangle(5, 6, 10, 10).GetIntersectionDepth(new Rectangle(0, 0, 8, 8)));
            Assert.Equal(Vector2.Zero, new Rectangle(0, 0, 10, 10).GetIntersectionDepth(new Rectangle(10, 0, 10, 10)));
        }

        [Fact]
        public void CircleIntersectsOnlyWithinItsRadius()
        {
            Rectangle box = new Rectangle(0, 0, 8, 10);
            Assert.True(new Circle(new Vector2(10, 5), 3).Intersects(box));
            Assert.True(new Circle(new Vector2(4, 5), 3).Intersects(box));
            // The centre is exactly the radius, 3, from the box's right edge at x 8, and that
            // contact counts as no hit.
            Assert.False(new Circle(new Vector2(11, 5), 3).Intersects(box));
            Assert.False(new Circle(new Vector2(12, 5), 3).Intersects(box));
        }
    }
}
