//Might not need all these...but it's easier to COPY them in then be missing one :)
using System;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;

namespace BelraDor.Player
{
    //This belongs on the player's melee triggers as well as the player itself as the attack comes via the weapon yet the death must come from the player.
    [TorqueXmlSchemaType]
    public class PlayerTriggerComponent : DirectionalTriggerComponent
    {
        /// <summary>
        /// Runs on both the weapon triggers and the player body; the base class runs first, and
        /// objects without an MBBasePlayer are ignored.
        /// </summary>
        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            // Call the base class implemetation
            base._onEnter(ourObject, theirObject, info);
            
            Player.MBBasePlayer ourPlayer = ourObject.Components.FindComponent<Player.MBBasePlayer>();
            if (ourPlayer == null)
            {
                return;
            }

            if (theirObject.TestObjectType(PlatformerData.PlayerObjectType)
                && ourPlayer.CanAttack)
            {
                //Colliding with another player
                Player.MBBasePlayer playerHit = theirObject.Components.FindComponent<Player.MBBasePlayer>();
                if (playerHit == null)
                { return; }
                // A player's own weapon trigger overlaps their own body, so self-hits are skipped.
                if (playerHit == ourPlayer)
                { return; }

                // Check Player Combo?
                if (playerHit.CanAttack)
                {
                    // Equal combo counts while both can attack make a clash: neither takes damage
                    // and both lose CanAttack, so neither can strike afterward in the same
                    // exchange.
                    if (ourPlayer.ComboCount == playerHit.ComboCount)
                    {
                        ourPlayer.PlaySound("SwordClash");
                        ourPlayer.Clash();
                        playerHit.Clash();
                        ourPlayer.IsAttacking = false;
                        playerHit.IsAttacking = false;

                        //Here we prevent the "Attack from death"
                        playerHit.CanAttack = false;
                        ourPlayer.CanAttack = false;

                    }
                    else if (ourPlayer.ComboCount < playerHit.ComboCount)
                    {
                        // The stun lasts as many frames as remain in the attacker's animation; for
                        // example, final frame 10 with current frame 6 gives 4.
                        playerHit.DamageTime = (ourPlayer.AnimatedSprite.FinalFrame - ourPlayer.AnimatedSprite.CurrentFrame);
                        // The push uses the attacker's strength, with half of it rounded up as the
                        // second force; for example, strength 5 gives Math.Ceiling(2.5) = 3.
                        playerHit.PushedBack(ourPlayer.Actor, ourPlayer.Actor.Position, ourPlayer.Strength, (float)Math.Ceiling(ourPlayer.Strength / 2), false);
                        ourPlayer.IsAttacking = false;

                        //Here we prevent the "Attack from death"
                        playerHit.CanAttack = false;
                    }
                }
                else if (playerHit.IsAttacking && !playerHit.CanAttack)
                {
                    if (ourPlayer.ComboCount < playerHit.ComboCount)
                    {
                        playerHit.DamageTime = (ourPlayer.AnimatedSprite.FinalFrame - ourPlayer.AnimatedSprite.CurrentFrame);
                        playerHit.PushedBack(ourPlayer.Actor, ourPlayer.Actor.Position, ourPlayer.Strength, (float)Math.Ceiling(ourPlayer.Strength / 2), false);
                        ourPlayer.IsAttacking = false;

                        //Here we prevent the "Attack from death"
                        playerHit.CanAttack = false;
                    }
                }
                else
                {
                    playerHit.DamageTime = (ourPlayer.AnimatedSprite.FinalFrame - ourPlayer.AnimatedSprite.CurrentFrame);
                    playerHit.PushedBack(ourPlayer.Actor, ourPlayer.Actor.Position, ourPlayer.Strength, (float)Math.Ceiling(ourPlayer.Strength / 2), false);
                    ourPlayer.IsAttacking = false;
                }
                    
            }
            if (theirObject.TestObjectType(PlatformerData.EnemyObjectType)
                     && ourPlayer.CanAttack)
            {
                Enemy.MBBaseEnemy enemyHit = theirObject.Components.FindComponent<Enemy.MBBaseEnemy>();
                if (enemyHit == null)
                { return; }
                ourPlayer.PlaySound("SwordClash");
                // Enemies die in one hit with a value of 1000, credited to the attacking actor.
                enemyHit.Die(1000, ourPlayer.Actor);
                ourPlayer.IsAttacking = false;
            }

            // The type-1 grab runs for any object that enters, not only players, as long as the
            // player can do a special and isn't already holding someone.
            switch (ourPlayer.PlayerType)
            {
                case (int)ClassType._HEAVY:
                    //Heavy - We don't want vampire - well maybe we do, just not with the graps - so there's a choice
                    if (ourPlayer.CanDoSpecial)
                    {
                        if (!ourPlayer.HoldingPlayer)
                        {
                            ourPlayer.GrabPlayer(theirObject);
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// A hit counts as successful only when health actually went down; equal or higher health
        /// after the hit returns false.
        /// </summary>
        protected bool SuccessfulAttack(float _healthBefore, float _healthAfter)
        {
            //First, are we still alive, not we can't KO with something else too so we need to check if they are still alive;
            if (_healthBefore > _healthAfter)
            { return true; }

            return false;
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Call the base class implemetation
            if (!base._OnRegister(owner))
                return false;

            // Important - this has to be overridden to the PickupTriggerType so it can collide with the player!
            SceneObject.SetObjectType(PlatformerData.PickupTriggerType, true);
            // Determine if we need to handle collisions while at rest
            SceneObject.Physics.ProcessCollisionsAtRest = true; 

            return true;

        }
    }
}
