/*
 * Tests a circle against an axis-aligned Rectangle for collision. Intersects finds the rectangle
 * point nearest the centre and compares squared distances, which avoids a square root.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Duality
{
    /// <summary>
    /// Encapsulates a circle used for various collision detection and response
    /// calculations.
    /// </summary>
    struct Circle
    {
        #region Fields
        // Center position of the circle
        public Vector2 Center;

        // Radius of the circle
        public float Radius;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructs a new circle.
        /// </summary>
        public Circle(Vector2 position, float radius)
        {
            Center = position;
            Radius = radius;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Determines if a circle intersects a rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to test.</param>
        /// <returns>True if the circle and rectangle overlap.</returns>
        public bool Intersects(Rectangle rectangle)
        {
            // Clamping each coordinate into the rectangle gives its nearest point. For example,
            // centre (10, 5), radius 3 and a rectangle spanning 0 to 8 and 0 to 10 give (8, 5), a
            // squared distance of 4, which is below 9, so the result is true. The test is strict,
            // so a circle exactly touching an edge does not count.
            Vector2 v = new Vector2(MathHelper.Clamp(this.Center.X, rectangle.Left, rectangle.Right),
                                    MathHelper.Clamp(this.Center.Y, rectangle.Top, rectangle.Bottom));
            Vector2 direction = this.Center - v;
            float distanceSquared = direction.LengthSquared();
            return (distanceSquared < this.Radius * this.Radius);
        }
        #endregion // Methods
    }
}
