using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Duality
{
    internal struct AnimationPlayer
    {
        public static float scale = 2;
        /// <summary>
        /// Gets the animation which is currently playing.
        /// </summary>
        public Animation Animation
        {
            get { return animation; }
        }

        // The animation which is currently playing.
        Animation animation;

        /// <summary>
        /// Gets the index of the current frame in the animation.
        /// </summary>
        public int FrameIndex
        {
            get { return frameIndex; }
            set { frameIndex = value; }
        }

        // The index of the current frame in the animation.
        int frameIndex;

        SpriteEffects flip;
        public bool isFlip
        {
            get
            {
                if (flip == SpriteEffects.None)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    flip = SpriteEffects.None;
                }
                else
                {
                    flip = SpriteEffects.FlipHorizontally;
                }
            }
        }

        /// <summary>
        /// Gets the origin at the bottom center of the frame.
        /// </summary>
        public Vector2 Origin
        {
            get { return new Vector2(Animation.FrameWidth / 2f, Animation.FrameHeight); }
        }

        /// <summary>
        /// The amount of time in seconds that the current frame has been shown for.
        /// </summary>
        float time;

        int startLayer;

        /// <summary>
        /// Begins or continues playback of an animation.
        /// </summary>
        public void PlayAnimation(Animation animation)
        {
            // If this animation is already running, do not restart it.
            if (Animation == animation)
                return;

            // Start the new animation.
            this.animation = animation;
            frameIndex = 0;
            time = 0.0f;
            startLayer = animation.startLayer;
        }

        public void PlayAnimation(Animation animation, bool restart)
        {
            // Start the new animation.
            this.animation = animation;
            frameIndex = 0;
            time = 0.0f;
            startLayer = animation.startLayer;
        }

        public void PlayAnimation(Animation animation, int frameNo)
        {
            // If this animation is already running, do not restart it.
            if (Animation == animation)
                return;

            // Start the new animation.
            this.animation = animation;
            frameIndex = frameNo;
            time = 0.0f;
            startLayer = animation.startLayer;
        }

        public void RestartAnimation()
        {
            frameIndex = 0;
            time = 0.0f;
        }

        public void ReplaceAnimation(Animation animation)
        {
            // If this animation is already running, do not restart it.
            if (Animation == animation)
                return;

            // Start the new animation.
            this.animation = animation;
            startLayer = animation.startLayer;
        }

        /// <summary>
        /// Advances the time position and draws the current frame of the animation.
        /// </summary>
        public bool Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects)
        {
            if (Animation == null || frameIndex == -1)
                return false;

            bool result;
            // Process passing time.
            if (Animation.IsLooping || frameIndex < Animation.FrameCount - 1) { result = true; } else { result = false; }

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if (Animation.IsLooping)
                {
                    frameIndex = (frameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    frameIndex++;
                    result = true;

                    if (frameIndex == Animation.FrameCount)
                    {
                        frameIndex--;
                        result = false;
                    }
                }
            }

            int rowCount = 0;
            int colCount = 0;
            int framePerRow = (Animation.Texture.Width / Animation.FrameWidth);
            int tempIndex = frameIndex;
            while (tempIndex >= framePerRow)
            {
                tempIndex = tempIndex - framePerRow;
                colCount++;
            }
            rowCount = tempIndex;

            //Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(Animation.FrameWidth * rowCount, Animation.FrameHeight * (colCount+startLayer), Animation.FrameWidth, Animation.FrameHeight);

            // Draw the current frame.
            spriteBatch.Draw(Animation.Texture, position, source, Color.White, 0.0f, Origin, scale, spriteEffects, 0f);
            return result;
        }

        public bool Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, int fadeValue)
        {
            if (Animation == null || frameIndex == -1)
                return false;

            bool result;
            // Process passing time.
            if (Animation.IsLooping || frameIndex < Animation.FrameCount - 1) { result = true; } else { result = false; }

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if (Animation.IsLooping)
                {
                    frameIndex = (frameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    frameIndex++;
                    result = true;

                    if (frameIndex == Animation.FrameCount)
                    {
                        frameIndex--;
                        result = false;
                    }
                }
            }

            int rowCount = 0;
            int colCount = 0;
            int framePerRow = (Animation.Texture.Width / Animation.FrameWidth);
            int tempIndex = frameIndex;
            while (tempIndex >= framePerRow)
            {
                tempIndex = tempIndex - framePerRow;
                colCount++;
            }
            rowCount = tempIndex;

            //Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(Animation.FrameWidth * rowCount, Animation.FrameHeight * (colCount + startLayer), Animation.FrameWidth, Animation.FrameHeight);
            // Draw the current frame.

            spriteBatch.Draw(Animation.Texture, position, source, new Color((byte)fadeValue, (byte)fadeValue, (byte)fadeValue, (byte)fadeValue), 0.0f, Origin, scale, spriteEffects, 0f);
            return result;
        }

        public bool Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, int fadeValue)
        {
            if (Animation == null || frameIndex == -1)
                return false;

            bool result;
            // Process passing time.
            if (Animation.IsLooping || frameIndex < Animation.FrameCount - 1) { result = true; } else { result = false; }

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if (Animation.IsLooping)
                {
                    frameIndex = (frameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    frameIndex++;

                    if (frameIndex == Animation.FrameCount)
                    {
                        frameIndex--;
                    }
                }
            }

            int rowCount = 0;
            int colCount = 0;
            int framePerRow = (Animation.Texture.Width / Animation.FrameWidth);
            int tempIndex = frameIndex;
            while (tempIndex >= framePerRow)
            {
                tempIndex = tempIndex - framePerRow;
                colCount++;
            }
            rowCount = tempIndex;

            //Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(Animation.FrameWidth * rowCount, Animation.FrameHeight * (colCount + startLayer), Animation.FrameWidth, Animation.FrameHeight);
            // Draw the current frame.

            spriteBatch.Draw(Animation.Texture, position, source, new Color((byte)fadeValue, (byte)fadeValue, (byte)fadeValue, (byte)fadeValue), 0.0f, Origin, scale, flip, 0f);
            return result;
        }

        /// <summary>
        /// Draw the animation sprite instance
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="position"></param>
        public bool DrawInstance(SpriteBatch spriteBatch, Vector2 position, int frame)
        {
            if (Animation == null)
                return false;

            int rowCount = 0;
            int colCount = 0;
            int framePerRow = (Animation.Texture.Width / Animation.FrameWidth);
            int tempIndex = frame;
            while (tempIndex >= framePerRow)
            {
                tempIndex = tempIndex - framePerRow;
                colCount++;
            }
            rowCount = tempIndex;

            //Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(Animation.FrameWidth * rowCount, Animation.FrameHeight * (colCount + startLayer), Animation.FrameWidth, Animation.FrameHeight);

            // Draw the current frame.
            spriteBatch.Draw(Animation.Texture, position, source, Color.White, 0.0f, Origin, scale, SpriteEffects.None, 0f);
            return true;
        }

        public void Run(GameTime gameTime)
        {
            if (Animation == null || frameIndex == -1)
                return;

            bool result;
            // Process passing time.
            if (Animation.IsLooping || frameIndex < Animation.FrameCount - 1) { result = true; } else { result = false; }

            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if (Animation.IsLooping)
                {
                    frameIndex = (frameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    frameIndex++;

                    if (frameIndex == Animation.FrameCount)
                    {
                        frameIndex--;
                    }
                }
            }
        }

        public bool DrawInstance(SpriteBatch spriteBatch, Vector2 position)
        {
            if (Animation == null)
                return false;

            int rowCount = 0;
            int colCount = 0;
            int framePerRow = (Animation.Texture.Width / Animation.FrameWidth);
            int tempIndex = frameIndex;
            while (tempIndex >= framePerRow)
            {
                tempIndex = tempIndex - framePerRow;
                colCount++;
            }
            rowCount = tempIndex;

            //Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(Animation.FrameWidth * rowCount, Animation.FrameHeight * (colCount + startLayer), Animation.FrameWidth, Animation.FrameHeight);

            // Draw the current frame.
            spriteBatch.Draw(Animation.Texture, position, source, Color.White, 0.0f, new Vector2(0, 0), scale, SpriteEffects.None, 0f);
            return true;
        }
    }
}
