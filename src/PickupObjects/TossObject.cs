/*
 * A pickup that is tossed, not just dropped, when released: the direction comes from the holder's
 * facing and horizontal speed. At registration it halves gravity and air acceleration, enables
 * rolling and tags its owner as a toss object.
 */
using System;

using Microsoft.Xna.Framework;

using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using GarageGames.Torque.MathUtil;


using GarageGames.Torque.GUI;
using GarageGames.Torque.PlatformerFramework;
using BelraDor.GUI;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Materials;
using Game = BelraDor.Game;

namespace PickupObjects
{
	
	[TorqueXmlSchemaType]
	class TossObject : PickupObject
	{
		/// <summary>
		/// Same rule as the base: only platforms resolve physically, and all other contacts get a
		/// null delegate.
		/// </summary>
		public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
		{ 
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                resolve = base.ResolveActorCollision;
            }
            else
            {
                resolve = null;
            }
		}
		
		/// <summary>
		/// After the base drop, Example: with the holder flipped and MoveSpeed.X -200, dir is -1
		/// and the inherited velocity is (-200, 0). With the holder unflipped and still, dir is 0,
		/// so the toss is a straight hop of -130 and _tossedRight is picked at random.
		/// </summary>
		public override void ResolveDrop(ActorComponent HolderObject)
		{
			base.ResolveDrop(HolderObject);
			
			_isHeld = true;
			
			float dir;
			
			if (HolderObject.SceneObject.FlipX)
			{
				dir = -1.0f;
				_tossedRight = false;
			}
			else
			{
				if (HolderObject.MoveSpeed.X == 0) 
				{
					System.Random rnd = new System.Random((int)DateTime.Now.Ticks);

					// random 0 or 1
					int coin = rnd.Next(0,2);
					
					if (coin > 0)
					{
						_tossedRight = true;
					}
					else
					{
						_tossedRight = false;
					}
					
					dir = 0f;

				}
				else 
				{
				dir = 1.0f;
				_tossedRight = true;
				}
			}
			_actor.Physics.VelocityY = -130;
			_moveSpeed = Vector2.Zero;
			
			_inheritedVelocity = new Vector2(dir * Math.Abs(HolderObject.MoveSpeed.X), 0f);
			
			_onGround = false;
			_isHeld = false;
			
		}
		
		/// <summary>
		/// Runs after base registration has saved _originalGravity, so _respawn restores the full
		/// gravity, not this halved value.
		/// </summary>
		void _setupAttributes()
		{
	    	_jumpDown = false;
			_canRoll = true;
			_airAccel = _airAccel/2f;
			_gravity = _gravity/2f;
		}
		
		/// <summary>
		/// The base result is ignored and this always returns true; the toss type is set on the
		/// owner object.
		/// </summary>
		protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            
            owner.SetObjectType(PlatformerData.TossObjectType, true);
            
            _setupAttributes();

            return true;
        }
	}
}
