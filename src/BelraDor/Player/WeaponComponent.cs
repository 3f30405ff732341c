using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;

using GarageGames.Torque.T2D;
// Math
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using GarageGames.Torque.Util;

namespace BelraDor.Player
{
  /// <summary>
  /// A weapon that rides on a player's "Weapon" mount and applies hits while its wielder's
  /// CanAttack is set.
  /// </summary>
  [TorqueXmlSchemaType]
  public class WeaponComponent : ActorComponent
  {
    protected MBBasePlayer _myPlayer;

    /// <summary>
    /// Implements the CopyTo method for WeaponComponent.
    /// </summary>
    /// <param name="obj">The destination of the copy.</param>
    /// <see cref="GarageGames.Torque.Core.TorqueComponent"/>
    public override void CopyTo(TorqueComponent obj)
    {
      base.CopyTo(obj);

      // Pull out our local copy of a destination weapon component.
      WeaponComponent local = (WeaponComponent)obj;

      // Copy the local values.
      local.Info = Info;
    }

    /// <summary>
    /// Keeps track of the Player the weapon has been mounted on
    /// </summary>
    public void SetPlayer(MBBasePlayer i_MountedPlayer)
    {
      _myPlayer = i_MountedPlayer;
    }

    /// <summary>
    /// Begins the Attacking Sequence of the Player
    /// </summary>
    public void CastAttack()
    {
      // Unmounted during the attack so the weapon collides on its own. The warp fixes it at its
      // current spot after leaving the mount.
      _actor.Dismount();
      _actor.WarpToPosition(_actor.Position, 0.0f);
    }

    /// <summary>
    /// Ends the Attacking Sequence of the Player
    /// </summary>
    public void FinishAttack()
    {
      // The final false is passed to Mount as given; its meaning is defined by Torque's Mount
      // call.
      _actor.Mount(_myPlayer.Actor, "Weapon", false); 
    }

    /// <summary>
    /// Function called when weapon collides with a game object
    /// </summary>
    public override void OnCollision(
      T2DSceneObject ourObject,
      T2DSceneObject theirObject,
      T2DCollisionInfo info,
      ref T2DResolveCollisionDelegate resolve,
      ref T2DCollisionMaterial physicsMaterial )
    {
      // If this weapon hits a player and the player is not the wielder of the weapon
      // (Maybe in future to be used in team based games?)
      if (theirObject.TestObjectType(PlatformerData.PlayerObjectType) && _myPlayer.CanAttack )
      {
        MBBasePlayer hitPlayer = theirObject.Components.FindComponent<MBBasePlayer>();
      
        if(hitPlayer == null)
          return;

        if (hitPlayer == _myPlayer)
          return;

        // Both fighters are mid-attack. Equal combo counts clash and cancel both attacks; the
        // lower count wins; with a higher count nothing happens.
        if ( hitPlayer.CanAttack) // both Players have attacked
        { 
          // If Attacks both Sword Clash
          if (_myPlayer.ComboCount == hitPlayer.ComboCount)
          {
            _myPlayer.PlaySound("SwordClash");
            _myPlayer.Clash();
            hitPlayer.Clash();

            _myPlayer.IsAttacking = false;
            hitPlayer.IsAttacking = false;

            hitPlayer.CanAttack = false;
            _myPlayer.CanAttack = false;
          }
          // if my combo count is lower we win
          else if (_myPlayer.ComboCount < hitPlayer.ComboCount)  
          {
            // Hit stun lasts for the frames remaining in the attacker's animation. Example:
            // FinalFrame 8 at frame 3 gives 5.
            hitPlayer.DamageTime = _myPlayer.AnimatedSprite.FinalFrame - _myPlayer.AnimatedSprite.CurrentFrame;

            hitPlayer.PushedBack(_myPlayer.Actor, _myPlayer.Actor.Position,
              _myPlayer.Strength, (float)Math.Ceiling(_myPlayer.Strength / 2.0f), false);

            _myPlayer.IsAttacking = false;
            hitPlayer.CanAttack = false;
           }
        }
        else if (hitPlayer.IsAttacking  && !hitPlayer.CanAttack)
        {
          if (_myPlayer.ComboCount < hitPlayer.ComboCount)
          {
            hitPlayer.DamageTime = _myPlayer.AnimatedSprite.FinalFrame - _myPlayer.AnimatedSprite.CurrentFrame;

            hitPlayer.PushedBack(_myPlayer.Actor, _myPlayer.Actor.Position,
              _myPlayer.Strength, (float)Math.Ceiling(_myPlayer.Strength / 2.0f), false);

            _myPlayer.IsAttacking = false;
            hitPlayer.CanAttack = false;
          }
        }
        else
        {
          hitPlayer.DamageTime = _myPlayer.AnimatedSprite.FinalFrame - _myPlayer.AnimatedSprite.CurrentFrame;

          hitPlayer.PushedBack(_myPlayer.Actor, _myPlayer.Actor.Position,
            _myPlayer.Strength, (float)Math.Ceiling(_myPlayer.Strength / 2.0f), false);
       
          _myPlayer.IsAttacking = false;
        }
      }

      if (theirObject.TestObjectType(PlatformerData.EnemyObjectType) && _myPlayer.CanAttack)
      {
        BelraDor.Enemy.MBBaseEnemy hitEnemy = 
          theirObject.Components.FindComponent<BelraDor.Enemy.MBBaseEnemy>();
        hitEnemy.Die(1000, _myPlayer.Actor);
      }
    }

    protected override bool _OnRegister(TorqueObject owner)
    {
      base._OnRegister(owner);

      owner.SetObjectType(PlatformerData.WeaponObjectType, true);
      
      _actor.Collision.CollidesWith += PlatformerData.PlayerObjectType;
      _actor.Collision.CollidesWith += PlatformerData.EnemyObjectType;

      // Collisions are still processed while the weapon is at rest, so a weapon held still can
      // land hits.
      _actor.Physics.ProcessCollisionsAtRest = true;
      // No gravity, so an unmounted weapon stays where CastAttack left it.
      _gravity = 0.0f;

      return true;
    }
  }
}
