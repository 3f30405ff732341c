/*
 * Renders a shockwave-style distortion by drawing a full-screen render target through a shader
 * effect. The setters store the center, range, intensity and frame factor. renderDistortionEffect
 * then copies them into the effect's parameters and draws the target with one sprite batch pass.
 */
using Microsoft.Xna.Framework;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework.GamerServices;
using GarageGames.Torque.Util;

namespace MBEffects
{
    public class DistortionEffect
    {
        private int screenWidth;
        private int screenHeight;
        private float xCoord;
        private float yCoord;
        private float radius;
        private float mag;
        private double alphaFrame;

        #region Constructors 

        /// <summary>
        /// With this constructor the screen size stays 0, so the draw rectangles are 0 by 0 until
        /// another constructor is used.
        /// </summary>
        public DistortionEffect() { }

        public DistortionEffect(int width, int height)
        {
            screenWidth = width;
            screenHeight = height;
        }

        #endregion

        
        
        public void setDistortionSourcePoint(float x, float y)
        {
            xCoord = x;
            yCoord = y;
        }

        public void setDistortionRange(float shockwaveRange)
        {
            // Range and intensity are clamped to 0–1. For example, 1.3 becomes 1 and -0.2 becomes
            // 0.
            if (shockwaveRange > 1)
            { shockwaveRange = 1; }

            if (shockwaveRange < 0)
            { shockwaveRange = 0; }

            radius = shockwaveRange;
        }

        public void setDistortionIntensity(float shockwaveIntensity)
        {
            if (shockwaveIntensity > 1)
            { shockwaveIntensity = 1; }

            if (shockwaveIntensity < 0)
            { shockwaveIntensity = 0; }

            mag = shockwaveIntensity;
        }

        /// <summary>
        /// This value is not clamped. It only scales the range when the shader width is computed.
        /// </summary>
        public void setDistortionFrameRate(double frameRate)
        {
            alphaFrame = frameRate;
        }

        public void renderDistortionEffect(ref Effect shockEffect, ref SpriteBatch sprite, ref RenderTarget2D rTarg)
        {
            shockEffect.Parameters["xcenter"].SetValue(xCoord);
            shockEffect.Parameters["ycenter"].SetValue(yCoord);
            // The shader's width is the frame factor times the range. With the values EffectsMgr
            // sets, that is 0.5 × 0.7 = 0.35.
            shockEffect.Parameters["width"].SetValue((float)alphaFrame * radius);
            shockEffect.Parameters["mag"].SetValue(mag);

            // Immediate sort mode applies the effect and its parameters, set just above, to this
            // draw.
            sprite.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, shockEffect);
            sprite.Draw(rTarg, new Rectangle(0, 0, screenWidth, screenHeight),
                  new Rectangle(0, 0, screenWidth, screenHeight), Color.White);
            sprite.End();
        }
    }
}
