/*
 * Keeps the shared graphics resources for the distortion effect as static state. LoadContent must
 * run once before DrawDistortion, because it creates the content manager, render target, sprite
 * batch, shader, texture and DistortionEffect. DrawDistortion then fills the render target with
 * the base texture and draws it to the screen. After that it configures the distortion and draws
 * the target again through the shader.
 */
using GarageGames.Torque.Util;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Packages;

namespace MBEffects
{
    class EffectsMgr
    {

        protected static SpriteBatch _sprite;
        protected static ContentManager _content;
        protected static Effect _shockEffect;
        protected static RenderTarget2D _renderTarget;
        protected static DistortionEffect _distEffect;
        protected static Texture2D _texture;
        protected static int _screenWidth;
        protected static int _screenHeight;

        public static void LoadContent()
        {
            // The render target and every draw rectangle use this fixed 800 by 600 size, whatever
            // the real back buffer size is.
            _screenWidth = 800;
            _screenHeight = 600;

            _content = new ContentManager(BelraDor.Game.Instance.Services);
            // PreserveContents keeps the target's pixels after it is unbound, so they can still be
            // read when the target is drawn as a texture below.
            _renderTarget = new RenderTarget2D(BelraDor.Game.Instance.GraphicsDevice, _screenWidth, _screenHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            _sprite = new SpriteBatch(BelraDor.Game.Instance.GraphicsDevice);
            _shockEffect = _content.Load<Effect>("data/Effects/shockwave");
            _texture = _content.Load<Texture2D>("data/Effects/TransparentTexture");
            _distEffect = new DistortionEffect(_screenWidth, _screenHeight);
        }

        public static void DrawDistortion(float x, float y)
        {
            // The target is bound, released and bound again before drawing.
            BelraDor.Game.Instance.GraphicsDevice.SetRenderTarget(_renderTarget);
            BelraDor.Game.Instance.GraphicsDevice.SetRenderTarget(null);

            BelraDor.Game.Instance.GraphicsDevice.SetRenderTarget(_renderTarget);

            // The target is cleared to black first, so areas the texture leaves transparent show
            // black.
            BelraDor.Game.Instance.GraphicsDevice.Clear(Color.Black);

            _sprite.Begin();
            //base scene/texture drawn
            _sprite.Draw(_texture, new Rectangle(0, 0, _screenWidth, _screenHeight), Color.White);
            _sprite.End();

            // The target must be unbound before it is read as a texture.
            BelraDor.Game.Instance.GraphicsDevice.SetRenderTarget(null);

            // The first pass draws the target plainly to the back buffer; the shader pass that
            // follows draws it again on top.
            _sprite.Begin();
            //drawing to be distorted in front
            _sprite.Draw(_renderTarget, new Rectangle(0, 0, _screenWidth, _screenHeight),
                  new Rectangle(0, 0, _screenWidth, _screenHeight), Color.White);
            _sprite.End();

            // The parameters are reset on every call, so changes made elsewhere through DistEffect
            // are overwritten here.
            _distEffect.setDistortionFrameRate(0.5);
            _distEffect.setDistortionIntensity(0.7f);
            _distEffect.setDistortionRange(0.7f);
            _distEffect.setDistortionSourcePoint(0.5f, 0.4f);
            _distEffect.renderDistortionEffect(ref _shockEffect, ref _sprite, ref _renderTarget);
        }

        #region Property Section
        /// <summary>
        /// These getters are instance properties over static fields, so any instance returns the
        /// same shared objects.
        /// </summary>
        public SpriteBatch Sprite
        {
            get{
                return _sprite;
            }
        }

        public Effect ShockEffect
        {
            get{
                return _shockEffect;
            }
        }

        public RenderTarget2D RenderTarget
        {
            get{
                return _renderTarget;
            }
        }

        public static DistortionEffect DistEffect
        {
            get{
                return _distEffect;
            }
        }
        #endregion
    }
}
