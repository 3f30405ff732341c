/*
 * Configures a player as the defender class and supplies its shield handling as static helpers
 * that take the player. SetAttributes sets size, combat and combo values, glide and jump-down,
 * movement physics and the shield. It then installs the shield toggle as the special move and sets
 * the animation state to idle.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;

using GarageGames.Torque.T2D;
// Math
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BelraDor.Player
{
  public class MBDefenderBehavior
  { 
    /// <summary>
    /// Serves as the special move handler: the other object is ignored, and each call flips the
    /// shield's position.
    /// </summary>
    public static void DoSpecial(MBBasePlayer curPlayer, T2DSceneObject otherObject)
    {
      curPlayer.ToggleShieldPosition(); 
    }

    public static void DisableShield(MBBasePlayer curPlayer)
    {
      // Hiding the shield also stops it acting as a platform. ShieldInFront stays true, which
      // keeps the controller from letting this player glide.
      curPlayer.HeadShield.SceneObject.Visible = false;
      curPlayer.ShieldInFront = true;
      curPlayer.HeadShield.PlatformEnabled = false;
    }

    // Set To be Able to Control Sub-Classes
    public static void SetAttributes(MBBasePlayer curPlayer)
    {
      curPlayer.PlayerType = (int)ClassType._DEFENDER;
      curPlayer.Actor.Size =
        new Vector2(50f, 25f);

      curPlayer.IsAttacking = false;
      curPlayer.CanAttack = false;
      curPlayer.GotAttacked = false;
      curPlayer.AttackRange = 13f;

      curPlayer.AllowGlide = true;
      curPlayer.AllowJumpDown = true;

      // ComboTime is compared with the controller's count of ticks since the last attack, so a
      // press within 24 ticks continues a combo.
      curPlayer.ComboTime = 24;

      curPlayer.HoldingObject = false;
      curPlayer.HoldingPlayer = false;
      curPlayer.CanDoSpecial = false;
      curPlayer.ScaleRunAnimBySpeed = true;

      curPlayer.AttackNumber = 0;
      curPlayer.ComboCount = 0;
      curPlayer.MaxCombo = 4;

      curPlayer.HeavyObjectPenalty = 1.4f;

      curPlayer.AllowRespawn = true;

      // Player Attack Related Variables
      curPlayer.Strength = 1f; 
 
      // Specials
      curPlayer.SpecialMoveHandler = 
        new MBBasePlayer.SpecialMoveFunction(DoSpecial);

      // Collisions
      curPlayer.ResetCollisionObjects();
      // The idle state is set on the player's AnimationManager only after AssignAnimation has run
      // on the player.
      setPlayerPhysics(curPlayer);

      // Enable Shield At Start
      EnableShield(curPlayer);

      // Dynamic Animation Components       
      Packages.AnimationMgr.AssignAnimation(curPlayer);
      FSM.Instance.SetState(curPlayer.AnimationManager, "idle"); 
    }

    // Apply Physics Variables
    protected static void setPlayerPhysics(MBBasePlayer curPlayer)
    {
       // Movement
      curPlayer.Gravity = 3.7f;
      curPlayer.MaxMoveSpeed = 55f;
      
      curPlayer.GroundAccel = 3f;
      curPlayer.GroundDecel = 5f;
      
      curPlayer.AirAccel = 2f;
      curPlayer.AirDecel = 0.5f;
      
      curPlayer.ClimbUpSpeed = 25f;
      curPlayer.ClimbDownSpeed = 45f;
      
      // Forces
      curPlayer.JumpForce = 135f;
      // Speed is capped at 200 on each axis. Ground speed itself is set by the controller as stick
      // deflection times MaxMoveSpeed 55.
      curPlayer.MaxVelocity = 
        new Vector2(200f, 200f);
    }

    protected static void setCollisionBox(MBBasePlayer curPlayer)
    {
      curPlayer.SceneObject.Collision.RemoveImage(
        curPlayer.SceneObject.Collision.Images[0]);
    }

    protected static void EnableShield(MBBasePlayer curPlayer)
    {
      // The shown shield sits in front and is not a platform, the same as DisableShield apart from
      // visibility.
      curPlayer.HeadShield.SceneObject.Visible = true;
      curPlayer.ShieldInFront = true;
      curPlayer.HeadShield.PlatformEnabled = false;
    }
  }
}
