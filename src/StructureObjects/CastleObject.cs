/*
 * Makes a scene object act as a team's castle that bombs can damage. On registration every castle
 * gets 5 health, but it becomes destroyable, collides with pickups and joins the mode's castle
 * list only when Castle Bomb mode is active. A qualifying bomb hit calls TakeDamage, which steps
 * the sprite, lowers health and disables collisions at zero. When the level is lockable, each hit
 * also locks every player and sends players who are healthy or far from the castle back to base,
 * carried by their reaper when one exists.
 */
using System;
using GarageGames.Torque;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using BelraDor;
using GarageGames.Torque.SFX;

namespace StructureObjects
{
    [TorqueXmlSchemaType]
    class CastleObject : ActorComponent
    {
        /// <summary>
        /// False outside Castle Bomb mode, in which case both OnCollision and TakeDamage ignore
        /// hits.
        /// </summary>
        protected bool _canBeDestroyed;
        protected bool _destroyed;
        protected string _castleTeam;

        /// <summary>
        /// Reacts only to pickup objects, and only while the castle is destroyable. A pickup is
        /// ignored if it has no PickupObject component, cannot explode, or has a negative vertical
        /// velocity. Otherwise the castle takes one point of damage and the pickup explodes.
        /// </summary>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            if (theirObject.TestObjectType(PlatformerData.PickupObjectType))
            {
                if (_canBeDestroyed)
                {
                    PickupObjects.PickupObject curPickup = theirObject.Components.FindComponent<PickupObjects.PickupObject>();
                    if (curPickup == null || !curPickup.CanExplode || curPickup.SceneObject.Physics.VelocityY < 0f)
                        return;
                    // Only the object named TossBombCP records that it hit a castle and which
                    // team's castle it hit.
                    if (theirObject.Name == "TossBombCP")
                    {
                        curPickup.LastCollidedWith = "Castle";
                        curPickup.LastHitColor = this.CastleTeam;
                    }
                    TakeDamage();
                    curPickup.Explode(50);
                }
            }
        }

        /// <summary>
        /// Health starts at 5, so the fifth damaging hit brings it to 0, sets Destroyed and turns
        /// off collisions. AdvanceFrame steps the sprite once per hit.
        /// </summary>
        public void TakeDamage()
        {
            Console.WriteLine(Health.ToString());
            if (_canBeDestroyed)
            {
                AnimatedSprite.AdvanceFrame();
                _health--;
                if (_health == 0f)
                {
                    _destroyed = true;
                    _sceneObject.CollisionsEnabled = false;
                }

                // In a lockable level, each hit locks every controller's movement and checks every
                // one of its movers.
                if (BelraDor.Game.Instance.Lockable == true)
                {
                    foreach (TorqueObject playerObject in BelraDor.Game.Instance.Players)
                    {
                        BelraDor.Player.MBBaseController controller = playerObject as BelraDor.Player.MBBaseController;
                        controller.MovementLock = true;
                        foreach (BelraDor.Player.MBBasePlayer curPlayer in controller.Movers)
                        {
                            float distance = Math.Abs(_sceneObject.Position.X - curPlayer.SceneObject.Position.X);
                            // A mover is sent back when its health is above 3 or it stands more
                            // than 40 units from the castle on X. For example, health 2 at
                            // distance 30 stays put, while health 4 at distance 10 is sent back.
                            if (curPlayer.Health > 3 || distance > 40)
                            {
                                T2DSceneObject reaperObj = TorqueObjectDatabase.Instance.FindObject(curPlayer.ReaperName) as T2DSceneObject;
                                if (reaperObj != null)
                                {
                                    Items.ReaperMovement curReaper = reaperObj.Components.FindComponent<Items.ReaperMovement>();
                                    // Players within 50 units of their respawn X are warped
                                    // straight back; players farther away are carried by their
                                    // reaper.
                                    float respawnSlack = 50;

                                    // Put player back at base.
                                    if (curPlayer.SceneObject.Position.X < curPlayer.RespawnPosition.X - respawnSlack || curPlayer.SceneObject.Position.X > curPlayer.RespawnPosition.X + respawnSlack)
                                    {
                                        // The reaper is mounted on the player with the respawn
                                        // point, the player's ground state and gravity, and the
                                        // player's gravity is then zeroed while carried.
                                        curReaper.SetVDirection(1);
                                        curReaper.WarpToX(curPlayer.SceneObject.Position);
                                        curReaper.SetMount(curPlayer.SceneObject, curPlayer.RespawnPosition, curPlayer.OnGround, curPlayer.Gravity);
                                        curPlayer.Gravity = 0;
                                        if (curPlayer.TeamColor == "Red")
                                        {
                                            // Player to the right of base: direction -1 when the
                                            // direct distance is shorter, otherwise 1. Example:
                                            // player X 300, base X -300, ArenaStart -400, ArenaEnd
                                            // 400 give direct 600 and around |-400+300| +
                                            // |300-400| = 200, so the direction is 1.
                                            float distFromBase = curPlayer.SceneObject.Position.X - curPlayer.RespawnPosition.X;
                                            if (distFromBase > 0)
                                            {
                                                float directDistance = Math.Abs(distFromBase);
                                                float leftPart = Math.Abs(ArenaPlatform.Arena.ArenaStart - curPlayer.RespawnPosition.X);
                                                float rightPart = Math.Abs(curPlayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaEnd);
                                                float aroundDistance = rightPart + leftPart;
                                                if (directDistance < aroundDistance)
                                                {
                                                    curReaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    curReaper.SetDirection(1);
                                                }
                                            }
                                            else
                                            {
                                                // Player at or left of base: direction -1 when the
                                                // path around the arena edges is shorter, otherwise
                                                // 1. Example: player X -300, base X 300 give direct
                                                // 600 and around |400-300| + |-300+400| = 200, so
                                                // the direction is -1.
                                                float directDistance = Math.Abs(distFromBase);
                                                float leftPart = Math.Abs(ArenaPlatform.Arena.ArenaEnd - curPlayer.RespawnPosition.X);
                                                float rightPart = Math.Abs(curPlayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaStart);
                                                float aroundDistance = rightPart + leftPart;
                                                if (aroundDistance < directDistance)
                                                {
                                                    curReaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    curReaper.SetDirection(1);
                                                }

                                            }
                                        }
                                        // Blue players use the same comparison as Red; players of
                                        // any other team get no direction set here.
                                        if (curPlayer.TeamColor == "Blue")
                                        {
                                            float distancemoved = curPlayer.SceneObject.Position.X - curPlayer.RespawnPosition.X;
                                            if (distancemoved > 0)
                                            {
                                                float directDistance = Math.Abs(distancemoved);
                                                float leftPart = Math.Abs(ArenaPlatform.Arena.ArenaStart - curPlayer.RespawnPosition.X);
                                                float rightPart = Math.Abs(curPlayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaEnd);
                                                float aroundDistance = rightPart + leftPart;
                                                if (directDistance < aroundDistance)
                                                {
                                                    curReaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    curReaper.SetDirection(1);
                                                }
                                            }
                                            else
                                            {
                                                float directDistance = Math.Abs(distancemoved);
                                                float leftPart = Math.Abs(ArenaPlatform.Arena.ArenaEnd - curPlayer.RespawnPosition.X);
                                                float rightPart = Math.Abs(curPlayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaStart);
                                                float aroundDistance = rightPart + leftPart;
                                                if (aroundDistance < directDistance)
                                                {
                                                    curReaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    curReaper.SetDirection(1);
                                                }

                                            }
                                        }
                                        // WarpBackToBase gets false after the reaper carry is set
                                        // up, and true when the player is warped directly, both in
                                        // the near-base case and when no reaper object is found.
                                        curPlayer.WarpBackToBase(false);
                                    }
                                    else
                                        curPlayer.WarpBackToBase(true);
                                    // Vertical and horizontal motion are stopped after every
                                    // send-back.
                                    curPlayer.VerticalStop();
                                    curPlayer.HorizontalStop();

                                }
                                else
                                {
                                    curPlayer.WarpBackToBase(true);
                                    curPlayer.VerticalStop();
                                    curPlayer.HorizontalStop();
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool CanBeDestroyed
        {
            get { return _canBeDestroyed; }
            set { _canBeDestroyed = value; }
        }

        public bool Destroyed
        {
            get { return _destroyed; }
            set { _destroyed = value; }
        }

        public string CastleTeam
        {
            get { return _castleTeam; }
            set { _castleTeam = value; }
        }


        #region Protected Methods
        /// <summary>
        /// Tags the object as a castle in every mode, then sets up its health and its mode-specific
        /// behaviour.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            SceneObject.SetObjectType(PlatformerData.CastleObjectType, true);
            _setupAttributes();
            return true;
        }

        /// <summary>
        /// Every castle starts with 5 health, not destroyed, and with its animation held on load so
        /// frames advance only through TakeDamage. Only in Castle Bomb mode does it join
        /// CastleBombGame's list, become destroyable and add pickups to what it collides with;
        /// ProcessCollisionsAtRest lets the stationary castle still report collisions.
        /// CastleBombGame.Instance must exist before castles register in that mode.
        /// </summary>
        protected void _setupAttributes()
        {
            _health = 5;
            _destroyed = false;
            _canBeDestroyed = false;
            AnimatedSprite.PlayOnLoad = false;
            if (BelraDor.Game.Instance.GetActiveGameMode == "Castle Bomb")
            {
                GameplayLogic.CastleBombGame.Instance.Castles.Add(this);
                _canBeDestroyed = true;
                _actor.Collision.CollidesWith += PlatformerData.PickupObjectType;
                SceneObject.Physics.ProcessCollisionsAtRest = true;
            }
        }
        #endregion
    }
}
