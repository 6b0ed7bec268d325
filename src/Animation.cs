/*
 * Describes one animation cut from a sprite-sheet texture, with frames of a fixed width and height
 * laid side by side in rows. Each constructor stores the texture, per-frame time and looping flag,
 * then works out the frame size, the number of frames and how many rows ("layers") they fill. Only
 * frame data is kept here; nothing in this class advances or draws frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Duality
{
    class Animation 
    {
        private readonly Texture2D texture; 
        private readonly float frameTime; 
        private bool isLooping;
        private readonly int frameCount;
        private int frameWidth;
        private int frameHeight;
        /// <summary>
        /// Number of texture rows the frames fill: 1 unless the constructor is given a frame count.
        /// </summary>
        private int layers;
        /// <summary>
        /// Row the frames begin on; it is set only by the last constructor and is otherwise 0.
        /// </summary>
        public int startLayer;
        
        public Texture2D Texture
        {
            get { return texture; }
        }

        public float FrameTime
        {
            get { return frameTime; }
        }

        public bool IsLooping
        {
            get { return isLooping; }
            set { isLooping = value; }
        }

        public int FrameCount
        {
            get { return frameCount; }
        }

        public int FrameWidth
        {
            get { return frameWidth; }
        }

        public int FrameHeight
        {
            get { return frameHeight; }
        }

        /// <summary>
        /// Treats the sheet as one row of square frames whose side is the texture height, so a
        /// 512x64 texture gives 64x64 frames and 512 / 64 = 8 frames. With a null texture, the size
        /// and count stay 0.
        /// </summary>
        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;

            if (Texture != null)
            {
                frameWidth = Texture.Height;
                frameHeight = Texture.Height;
                frameCount = Texture.Width / FrameWidth;
            }
            layers = 1;
        }

        public Animation(Texture2D texture, float frameTime, bool isLooping, int width, int height)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;
            this.frameWidth = width;
            this.frameHeight = height;
            // Integer division, so pixels left over at the right edge form no frame. The texture
            // must not be null here.
            this.frameCount = Texture.Width / FrameWidth;
            this.layers = 1;
            this.startLayer = 0;
        }

        public Animation(Texture2D texture, float frameTime, bool isLooping, int width, int height, int count)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;
            this.frameWidth = width;
            this.frameHeight = height;
            this.frameCount = count;

            this.startLayer = 0;
            // Frames per row is Texture.Width / FrameWidth in integer math, and the row count
            // rounds up. For example, width 256 and frame width 64 give 4 per row, so count 10
            // makes ceil(2.5) = 3 layers.
            this.layers = (int)(System.Math.Ceiling((double)count / (double)(Texture.Width / FrameWidth)));
        }

        public Animation(Texture2D texture, float frameTime, bool isLooping, int width, int height, int count, int pstartLayer)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;
            this.frameWidth = width;
            this.frameHeight = height;
            this.frameCount = count;
            this.startLayer = pstartLayer;

            // Same row calculation as the previous constructor, counted from pstartLayer.
            this.layers = (int)(System.Math.Ceiling((double)count / (double)(Texture.Width / FrameWidth)));
        }
    }
}
