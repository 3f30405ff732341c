using System;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;

using BelraDor.Player;

namespace StructureObjects
{
    /// <summary>
    /// Castle section for Castle Bomb mode; a bomb falling onto it deals damage through
    /// CastleTowerMgr, and it registers itself in its team's castle table by ID.
    /// </summary>
    [TorqueXmlSchemaType]
    class CastleTower : ActorComponent
    {
        #region Protected Members
        //Atributes
        protected bool _canBeDestroyed = false;
        protected bool _destroyed = false;
        protected string _castleTeam;
        protected int _castleID;
        #endregion

        #region Collisions
        public override void OnCollision(T2DSceneObject ourObject,
                                    T2DSceneObject theirObject,
                                    T2DCollisionInfo info,
                                    ref T2DResolveCollisionDelegate resolve,
                                    ref T2DCollisionMaterial physicsMaterial)
        {
            if (theirObject.TestObjectType(PlatformerData.PickupObjectType) && _canBeDestroyed)
            {
                PickupObjects.PickupObject bomb = theirObject.Components.FindComponent<PickupObjects.PickupObject>();
                
                // Destroy the bomb
                if (bomb == null)
                { return; }
                // Only a live bomb that is not moving upward counts as a hit (VelocityY < 0 is
                // upward motion here), so a bomb thrown up through the castle passes without
                // exploding.
                if (!bomb.CanExplode || bomb.SceneObject.Physics.VelocityY < 0.0f)                
                { return; }

                //If the loader hasn't had a chance to expire the collisions
                if (bomb.SceneObject.CollisionsEnabled == false)
                { return; }

                //the bomb is stuck but we don't have the actor its stuck to yet - so check to see if we're overlapping
                if (theirObject.Name == "TossBombCP")
                {
                    bomb.LastCollidedWith = "Castle";
                    bomb.LastHitColor = CastleTeam;
                }

                // The bomb's collisions are turned off before the damage is applied, so the same
                // bomb can't score a second hit on a later collision.
                bomb.SceneObject.CollisionsEnabled = false;


                // Damage goes through the manager with this castle's ID and team and does not go
                // straight to TakeDamage.
                CastleTowerMgr.AssessDamage(_castleID, _castleTeam, true);

                bomb.Explode(50);
            }
        }
        #endregion
        
        #region Public Access Members
        public string CastleTeam { set { _castleTeam = value; } get { return _castleTeam; } }
        public int CastleID { set { _castleID = value; } get { return _castleID; } }

        public bool CanBeDestroyed { set { _canBeDestroyed = value; } get { return _canBeDestroyed; } }
        public bool Destroyed { set { _destroyed = value; } get { return _destroyed; } }

        #endregion

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            SceneObject.SetObjectType(PlatformerData.CastleObjectType, true); 
            _setupAttributes();

            // Registration uses Dictionary-style Add, so two castles of one team sharing a
            // CastleID throw on the second Add; teams other than Red or Blue are not registered.
            if (_castleTeam == "Red")
            { CastleTowerMgr.RedCastle.Add(_castleID, this); } 
            else if (_castleTeam == "Blue")
            { CastleTowerMgr.BlueCastle.Add(_castleID, this); }

            return true;
        }
        
        protected void _setupAttributes()
        {
            _health = 3;
            _destroyed = false;
            _canBeDestroyed = false;

            AnimatedSprite.PlayOnLoad = false;


            // Only Castle Bomb mode makes the castle destroyable and adds pickups to what it
            // collides with; in other modes bombs do nothing to it.
            if ((BelraDor.Game.Instance.GetActiveGameMode == "Castle Bomb"))
            {
                _canBeDestroyed = true;
                _actor.Collision.CollidesWith += PlatformerData.PickupObjectType;
                base.SceneObject.Physics.ProcessCollisionsAtRest = true;
            }
        }
        public void TakeDamage(int i_Damage)
        {
            // A castle already at 0 health ignores further damage and doesn't move its sprite
            // forward again.
            if (_health == 0)
            {
                return;
            }


            if (_canBeDestroyed)
            {
                _health -= i_Damage;

                // One sprite frame per point of damage, so the frame count matches health lost; a
                // starting health of 3 means three damage frames.
                for (int i = 0; i < i_Damage; i++)
                { base.AnimatedSprite.AdvanceFrame(); }

                if (_health <= 0)
                {
                    // We can check to log castle destruction here.
                    _destroyed = true;
                    SceneObject.CollisionsEnabled = false;
                }

            }

        }


        /// <summary>
        /// Freezes every player and sends them back to their spawn when this castle is destroyable
        /// and the game is lockable.
        /// </summary>
        public void ResetPlayers()
        {
            if (_canBeDestroyed)
            {
                if (BelraDor.Game.Instance.Lockable)
                {
                    foreach (TorqueObject player in BelraDor.Game.Instance.Players)
                    {
                        // Each entry in Players is taken to be an MBBaseController; any other kind
                        // would make mbbc null and throw on Movers.
                        MBBaseController mbbc = player as MBBaseController;

                        foreach (MBBasePlayer mbplayer in mbbc.Movers)
                        {


                            // lock the player in an idle state
                            FSM.Instance.SetState(mbplayer.AnimationManager, "idle");
                            // interupt gameplay for cutscene purposes
                            mbplayer.DisableMovement(_sceneObject);

                            mbplayer.SceneObject.Physics.VelocityX = 0f;
                            mbplayer.SceneObject.Physics.VelocityY = 0f;
                            mbplayer.VerticalStop();
                            mbplayer.HorizontalStop();
               

                            float dist = System.Math.Abs(base.SceneObject.Position.X - mbplayer.SceneObject.Position.X);
                            // Players with more than 3 health, or more than 40 units away in X
                            // from the castle, get the reaper return; the rest are left where they
                            // are.
                            if (mbplayer.Health > 3 || dist > 40)
                            {
                                // Move the reaper back to the appropriate spawn location using the ReaperMovement 
                                T2DSceneObject reaperObj = TorqueObjectDatabase.Instance.FindObject(mbplayer.ReaperName + "C") as T2DSceneObject;
                                if (reaperObj != null)
                                {
                                    Items.ReaperMovement reaper = reaperObj.Components.FindComponent<Items.ReaperMovement>();

                                    // Let's not warp back if the player is trying to get back to the base.
                                    //  That would be confusing as hell for him, especially if he's falling.
                                    float CP_Slack = 50; //Below 4sec of travel time for a mini-r
                                    // A player within 50 units of their respawn X is warped back
                                    // straight away and not carried, so someone already near home
                                    // isn't moved away from it.
                                    if (mbplayer.SceneObject.Position.X < mbplayer.RespawnPosition.X - CP_Slack || mbplayer.SceneObject.Position.X > mbplayer.RespawnPosition.X + CP_Slack)
                                    {
                                        //V up: will manually resest gravity back to what it was.
                                        reaper.SetVDirection(1);
                                        reaper.WarpToX(mbplayer.SceneObject.Position);


                                        // The reaper takes the player's current gravity before it
                                        // is zeroed, so that value can be restored later.
                                        reaper.SetMount(mbplayer.SceneObject, mbplayer.RespawnPosition, mbplayer.OnGround, mbplayer.Gravity);
                                        mbplayer.Gravity = 0.0f;

                                        if (mbplayer.TeamColor == "Red")
                                        
                                        {
                                            float distFromBase = mbplayer.SceneObject.Position.X - mbplayer.RespawnPosition.X;
                                            if (distFromBase > 0)
                                            {
                                                //If it's over halfway to the other side, we give two options, front or back,
                                                //  whichever is shorter, so we don't have the issue where they are right next
                                                //  to a wall thats at the cap but respawn the long way away from them...we 
                                                //  respawn in the same direction they are moving away from the base.
                                                float _absdistCP = System.Math.Abs(distFromBase);
                                                // The facing compares the direct distance to spawn
                                                // with going the other way across the arena ends.
                                                // For example, a spawn at 100 with ArenaStart 0, a
                                                // player at 900 and ArenaEnd 1000 gives direct 800
                                                // and around 100 + 100 = 200, so the reaper faces
                                                // right.
                                                float _absdistFront = System.Math.Abs(ArenaPlatform.Arena.ArenaStart - mbplayer.RespawnPosition.X);
                                                float _absdistPlayerToEnd = System.Math.Abs(mbplayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaEnd);
                                                
                                                float total_Front = _absdistFront + _absdistPlayerToEnd;
                                                if (_absdistCP < total_Front)
                                                {
                                                    // Face Left
                                                    reaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    // Face Right
                                                    reaper.SetDirection(1);
                                                }
                                            }
                                            else
                                            {
                                                //If it's over halfway to the other side, we give two options, front or back,
                                                //  whichever is shorter, so we don't have the issue where they are right next
                                                //  to a wall thats at the cap but respawn the long way away from them...we 
                                                //  respawn in the same direction they are moving away from the base.
                                                float _absdistCP = System.Math.Abs(distFromBase);
                                                float _absdistBack = System.Math.Abs(ArenaPlatform.Arena.ArenaEnd - mbplayer.RespawnPosition.X);
                                                float _absdistPlayerToStart = System.Math.Abs(mbplayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaStart);

                                                float total_Back = _absdistBack + _absdistPlayerToStart;
                                                if (total_Back < _absdistCP)
                                                {
                                                    // Face Left
                                                    reaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    // Face Right
                                                    reaper.SetDirection(1);
                                                }
                                            }
                                        }
                                        else if (mbplayer.TeamColor == "Blue")
                                        {
                                            float distFromBase = mbplayer.SceneObject.Position.X - mbplayer.RespawnPosition.X;
                                            if (distFromBase > 0)
                                            {
                                                //If it's over halfway to the other side, we give two options, front or back,
                                                //  whichever is shorter, so we don't have the issue where they are right next
                                                //  to a wall thats at the cap but respawn the long way away from them...we 
                                                //  respawn in the same direction they are moving away from the base.
                                                float _absdistCP = System.Math.Abs(distFromBase);
                                                float _absdistFront = System.Math.Abs(ArenaPlatform.Arena.ArenaStart - mbplayer.RespawnPosition.X);
                                                float _absdistPlayerToEnd = System.Math.Abs(mbplayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaEnd);

                                                float total_Front = _absdistFront + _absdistPlayerToEnd;
                                                if (_absdistCP < total_Front)
                                                {
                                                    // Face Left
                                                    reaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    // Face Right
                                                    reaper.SetDirection(1);
                                                }
                                            }
                                            else
                                            {
                                                //If it's over halfway to the other side, we give two options, front or back,
                                                //  whichever is shorter, so we don't have the issue where they are right next
                                                //  to a wall thats at the cap but respawn the long way away from them...we 
                                                //  respawn in the same direction they are moving away from the base.
                                                float _absdistCP = System.Math.Abs(distFromBase);
                                                float _absdistBack = System.Math.Abs(ArenaPlatform.Arena.ArenaEnd - mbplayer.RespawnPosition.X);
                                                float _absdistPlayerToStart = System.Math.Abs(mbplayer.SceneObject.Position.X - ArenaPlatform.Arena.ArenaStart);

                                                float total_Back = _absdistBack + _absdistPlayerToStart;
                                                if (total_Back < _absdistCP)
                                                {
                                                    // Face Left
                                                    reaper.SetDirection(-1);
                                                }
                                                else
                                                {
                                                    // Face Right
                                                    reaper.SetDirection(1);
                                                }
                                            }
                                        }

                                        //You can only warp back to off screen if you're more than 40px away
                                        mbplayer.WarpBackToBase(false);
                                    }
                                    else
                                    {
                                        // Players with no mount path (near spawn, or no reaper
                                        // object found) are warped with true and don't get the
                                        // carried return.
                                        mbplayer.WarpBackToBase(true);
                                    }

                                    mbplayer.VerticalStop();
                                    mbplayer.HorizontalStop();
                                }
                                else
                                {
                                    mbplayer.WarpBackToBase(true);
                                    mbplayer.VerticalStop();
                                    mbplayer.HorizontalStop();
                                }
                            }
                        }

                    }
                }

            }
        }
    }
}
