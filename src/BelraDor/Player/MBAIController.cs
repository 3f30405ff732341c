/*
 * Drives a computer-controlled player by deciding, every few ticks, which virtual stick direction
 * and buttons to press, then feeding those choices through the base controller's movement and
 * action routines much as pad input would. ProcessTick calls ProcessState, which runs the handler
 * for the current state every m_ProcessDelay ticks and then DetermineNextState. The handlers share
 * m_CurBomb (the tracked pickup), m_bStartState (first pass after a state change), the persistent
 * horizontal value m_AIMoveX and the one-tick m_bAI* request flags, which ProcessTick consumes and
 * clears. Game over or a reset forces the END state.
 */
using ArenaPlatform;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Materials;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace BelraDor.Player
{
    public class MBAIController : MBBaseController
    {
        /// <summary>
        /// States are stored as plain ints in m_CurState and compared through casts; numbering
        /// starts at 1.
        /// </summary>
        enum AIStates
        {
              e_SEARCH=1
            , e_BOMB
            , e_TEAMDEFEND
            , e_CHASE
            , e_BATTLE
            , e_ESCAPE
            , e_STANDBY
            , e_END
        }

        /// <summary>
        /// Starts in STANDBY, whose handler does nothing; DetermineNextState moves it to SEARCH
        /// once a free pickup has been found.
        /// </summary>
        protected int m_CurState = (int)AIStates.e_STANDBY;

        /// <summary>
        /// Counts ticks since the last decision pass; with m_ProcessDelay at 6, decisions happen on
        /// every sixth ProcessState call.
        /// </summary>
        protected int m_CurProcessDelay = 0;
        protected int m_ProcessDelay = 6;
        /// <summary>
        /// Full horizontal stick value; m_AISpeedX is the value actually applied and is scaled down
        /// by DoSearch when close to the pickup.
        /// </summary>
        protected float m_AIMaxSpeedX = 0.85f;
        protected float m_AISpeedX = 0.85f;
        /// <summary>
        /// Set by DetermineNextState on each transition so the next handler runs its one-time setup
        /// (direction choice, target lookup) and then clears it.
        /// </summary>
        protected bool m_bStartState = false;
        protected bool m_bMoveRight = false;
        protected bool m_bStandby = false;
        protected bool m_bAIAttack = false;
        protected bool m_bAIJump = false;
        protected bool m_bAISpecial = false;
        protected bool m_bAIWeapon = false;
        /// <summary>
        /// Arms a two-pass drop: DoBomb sets it on arrival and presses special on the following
        /// decision pass.
        /// </summary>
        protected bool m_bDropBombNext = false;
        /// <summary>
        /// Signed stick value that persists across ticks until a handler assigns it again, so the
        /// player keeps moving between decision passes.
        /// </summary>
        protected float m_AIMoveX=0.0f;
        protected float m_AIMoveY=0.0f;
        /// <summary>
        /// Target X fetched once from CastleTowerMgr when BOMB starts and not refreshed while
        /// carrying.
        /// </summary>
        protected float m_BombPositionX = 0.0f;
        /// <summary>
        /// Pickup being chased or guarded; filled by GetBomb and dropped once it is exploding.
        /// </summary>
        private PickupObjects.PickupObject m_CurBomb = null;

        public MBAIController()
            :base()
        {
        
        }

        public override void Initialize(int i_PadID)
        {
            _myPadID = i_PadID;
            // Takes the index of the last entry in Game.Instance.Players, so it matches this
            // player only if the player was added to that list before this call.
            _myId = Game.Instance.Players.Count - 1;
            _cur_time = 0;
            m_CurProcessDelay = 0;
            // Resets decision timing and state so a reused controller starts again from STANDBY.
            m_CurState = (int)AIStates.e_STANDBY;
            MoveManager moveManager = new MoveManager();
            ProcessList.Instance.SetMoveManager(this, moveManager);
        }

        /// <summary>
        /// controls the players motion.
        /// </summary>
        /// 
        public override void ProcessTick(GarageGames.Torque.Sim.Move move, float elapsed)
        {
            // Without a player nothing runs, not even the game-over check below.
            if (GetPlayer() == null)
            {
                return;
            }

            // While movement is locked no decisions or inputs are processed, but the game-over
            // check below still runs.
            if (!_movementLocked && move != null)
            {
                // Decisions are made before the per-player resets below, so handlers read
                // collision flags as they stood before this tick's reset.
                ProcessState();

                foreach (MBBasePlayer player in Movers)
                {
                    player.GotAttacked = false;
                    player.ResetCollisionObjects();
                    player.ByObject = false;
                    player.UpdateHealthState();
                    // One immobile mover ends the whole tick early, skipping movement, buttons,
                    // the flag clearing below and the game-over check, so pending requests survive
                    // to the next tick.
                    if (!player.CanMove)
                    {
                        return;
                    }
                }


                // The signed value is passed through _moveThreshold; for example m_AIMoveX of
                // -0.85 sets the threshold to -0.85 and calls _moveLeft, while exactly 0 stops
                // horizontal motion.
                _moveThreshold = 0.0f;
                if (m_AIMoveX < 0.0f)
                {
                    _moveThreshold = m_AIMoveX;
                    _moveLeft();

                }
                else if (m_AIMoveX > 0.0f)
                {
                    _moveThreshold = m_AIMoveX;
                    _moveRight();
                }
                else
                {
                    _horizontalStop();
                }

                bool downHeld = false;
                // Vertical input has a dead zone of 0.25 either way; downHeld records a down press
                // so a jump can become a jump-down.
                if (m_AIMoveY < -0.25)
                {
                    _vertThreshold = m_AIMoveY;
                    _moveDown();
                    downHeld = true;

                }
                else if (m_AIMoveY > 0.25)
                {
                    _vertThreshold = m_AIMoveY;
                    _moveUp();
                }
                else
                {
                    _verticalStop();
                }

                {
                    // Each button is edge-triggered: the action fires only when the request
                    // arrives while the matching _button flag is clear, and a tick without a
                    // request releases it, so two presses need at least one tick between them.
                    if (m_bAIJump)
                    {
                        m_bAIJump = false;

                        if (!_jumpButton)
                        {
                            _jump();

                            // Down plus jump in the same tick calls _jumpDown after the normal
                            // _jump.
                            if (downHeld)
                            {
                                _jumpDown();
                            }

                            _jumpButton = true;
                        }
                    }
                    else // No press jump
                    {
                        if (_jumpButton)
                        {
                            _jumpButton = false;
                        }
                    }

                    // The attack request is cleared on use, so prepareAttack runs once per request
                    // even if the flag was set again on a later pass.
                    if (m_bAIAttack)
                    {
                        m_bAIAttack = false;

                        // Attack pressed for this tick, but not the last, start attack sequence
                        if (!_attackButton)
                        {
                            prepareAttack();
                            _attackButton = true;
                        }
                    }
                    else // no attack button pressed
                    {
                        if (_attackButton)
                        {
                            _attackButton = false;
                        }
                    }

                    if (m_bAISpecial)
                    {
                        m_bAISpecial = false;

                        // Special pressed for this tick, but not the last, start special sequence
                        if (!_specialButton)
                        {
                            prepareSpecial();
                            _specialButton = true;
                        }
                    }
                    else // no special button pressed
                    {
                        // Releasing special also clears CanDoSpecial on every mover.
                        if (_specialButton)
                        {
                            _specialButton = false;
                            foreach (MBBasePlayer player in Movers)
                            {
                                player.CanDoSpecial = false;
                            }
                        }
                    }

                    if (m_bAIWeapon)
                    {
                        m_bAIWeapon = false;
                        if (!_weaponButton)
                        {
                            prepareWeaponSwap();
                            _weaponButton = true;

                        }
                    }
                    else // no weapon button pressed
                    {
                        // Releasing the weapon button likewise clears CanDoWeaponSwap on every
                        // mover.
                        if (_weaponButton)
                        {
                            _weaponButton = false;
                            foreach (MBBasePlayer player in Movers)
                            {
                                player.CanDoWeaponSwap = false;
                            }
                        }
                    }
                }
                // Jump, attack and special requests last exactly one tick; the weapon request is
                // cleared where it is consumed instead.
                _cur_time++;
                m_bAIJump = false;
                m_bAIAttack = false;
                m_bAISpecial = false;
            }

            // Either game over or a pending reset switches to END; DetermineNextState has no
            // branch for END, so it stays there and only DoGeneralManuevering runs while m_AIMoveX
            // keeps its last value.
            if (Game.Instance.CurrentMode != null)
            {
                if (Game.Instance.CurrentMode.GameOver)
                {
                    m_AISpeedX = 0.9f;
                    m_CurState = (int)AIStates.e_END;
                }
                else
                {
                    if (Game.Instance._reset)
                    {
                        m_AISpeedX = 0.9f;
                        m_CurState = (int)AIStates.e_END;
                    }
                }
            }
        }

        // Move interpolation
        public override void InterpolateTick(float k)
        {
            // nothing
        }

        /// <summary>
        /// Scans the pickups in list order and keeps the first non-null one that is neither a
        /// weapon nor exploding; each rejected candidate resets m_CurBomb to null, so with [weapon,
        /// exploding, usable] it ends on the third, and with only rejects it ends null. An empty
        /// list, or one holding only nulls, leaves m_CurBomb unchanged.
        /// </summary>
        protected virtual void GetBomb()
        {
            for (int i = 0; i < Game.Instance.PickupObjects.Count; i++)
            {
                if (Game.Instance.PickupObjects[i] != null)
                {
                    m_CurBomb = Game.Instance.PickupObjects[i];
                    if (m_CurBomb.IsWeapon)
                    {
                        m_CurBomb = null;
                    }
                    else if (!m_CurBomb.IsExploding)
                    {
                        return;
                    }
                    else
                        m_CurBomb = null;
                }
            }
        }

        /// <summary>
        /// Touching an opponent requests an attack, touching a teammate requests a jump over them;
        /// either way the collision flags are cleared so the reaction fires once per reported
        /// collision. With no collision nothing changes.
        /// </summary>
        protected virtual void DoGeneralManuevering()
        {
            if (GetPlayer().PlayerCollide && !GetPlayer().TeamCollide)
            {
                m_bAIJump = false;
                m_bAIAttack = true;
                m_bAISpecial = false;
                GetPlayer().PlayerCollide = false;
                GetPlayer().TeamCollide = false;
                GetPlayer().CollidingPlayer = null;
            }
            else if (GetPlayer().PlayerCollide && GetPlayer().TeamCollide)
            {
                m_bAIJump = true;
                m_bAIAttack = false;
                m_bAISpecial = false;
                GetPlayer().PlayerCollide = false;
                GetPlayer().TeamCollide = false;
                GetPlayer().CollidingPlayer = null;
            }
        }

        /// <summary>
        /// While carrying, any player contact gets a jump and never an attack.
        /// </summary>
        protected virtual void DoBombManuevering()
        {
            if (GetPlayer().PlayerCollide)
            {
                m_bAIJump = true;
                GetPlayer().PlayerCollide = false;
            }
        }

        protected virtual void DoSearch()
        {
            // Setup pass: refresh the target, reset to full speed and pick a heading.
            if (m_bStartState)
            {
                GetBomb();
                
                m_AISpeedX = m_AIMaxSpeedX;
                m_bStartState = false;
                if (m_CurBomb != null)
                {

                    // Within 200 units the player heads straight for the pickup.
                    if (System.Math.Abs(m_CurBomb.Actor.Position.X - GetPlayer().Actor.Position.X) < 200.0f)
                    {
                            if (m_CurBomb.Actor.Position.X < GetPlayer().Actor.Position.X)
                            {
                                m_AIMoveX = -m_AISpeedX;
                            }
                            else
                            {
                                m_AIMoveX = m_AISpeedX;
                            }
                    }
                    else if (m_CurBomb.Actor.Position.X > Arena.ArenaEnd - 100.0f 
                        && GetPlayer().Actor.Position.X < Arena.ArenaStart + 100.0f)
                    {
                        m_AIMoveX = -m_AISpeedX;
                    }
                    else if (m_CurBomb.Actor.Position.X < Arena.ArenaStart + 100.0f
                            && GetPlayer().Actor.Position.X > Arena.ArenaEnd - 100.0f)
                    {
                        m_AIMoveX = m_AISpeedX;
                    }
                    else
                    {
                        // Otherwise the heading is a coin flip: a roll of 50 or less goes right.
                        int iRandom = TorqueUtil.GetFastRandomInt(0, 100);
                        if (iRandom <= 50)
                        {
                            m_AIMoveX = m_AISpeedX;
                        }
                        else
                        {
                            m_AIMoveX = -m_AISpeedX;
                        }
                    }
                }
            }

            // An exploding pickup is abandoned; with none, m_bStartState is re-armed so the next
            // pass calls GetBomb again, and the current heading is kept meanwhile.
            if (m_CurBomb != null && m_CurBomb.IsExploding)
            {
                m_CurBomb = null;
            }
            if (m_CurBomb == null)
            {
                m_bStartState = true;
                return;
            }
                // The same three closeness tests as the setup pass; when none holds, the else
                // branch keeps the current heading at full speed and only handles collisions.
                if (System.Math.Abs(m_CurBomb.Actor.Position.X - GetPlayer().Actor.Position.X) < 200.0f
                    || (m_CurBomb.Actor.Position.X > Arena.ArenaEnd - 100.0f
                && GetPlayer().Actor.Position.X < Arena.ArenaStart + 100.0f) || (m_CurBomb.Actor.Position.X < Arena.ArenaStart + 100.0f
                        && GetPlayer().Actor.Position.X > Arena.ArenaEnd - 100.0f))
                {
                    // Already carrying something: no search input; DetermineNextState switches to
                    // BOMB on this pass.
                    if (GetPlayer().HoldingObject)
                    {
                        return;
                    }

                    // Beyond twice the pickup width the player runs at full speed; inside it speed
                    // falls linearly with distance. For width 32 and distance 48: 0.85 × 48 / 64 =
                    // 0.6375, and 0 when directly level. The slower speed only takes effect where
                    // m_AIMoveX is next assigned from m_AISpeedX.
                    if (System.Math.Abs(m_CurBomb.Actor.Position.X - GetPlayer().Actor.Position.X) > m_CurBomb.Actor.Size.X * 2.0f)
                    {
                        m_AISpeedX = m_AIMaxSpeedX;
                        DoGeneralManuevering();
                    }
                    else
                    {
                        m_AISpeedX = m_AIMaxSpeedX * (System.Math.Abs(m_CurBomb.Actor.Position.X - GetPlayer().Actor.Position.X) / (m_CurBomb.Actor.Size.X * 2.0f));
                    }

                    // Within one pickup width horizontally the branches below are tried in order
                    // and the first match wins.
                    if (System.Math.Abs(m_CurBomb.Actor.Position.X - GetPlayer().Actor.Position.X) < m_CurBomb.Actor.Size.X)
                    {
                        // The pickup's Y is below the player's Y by more than half its height, its
                        // Y speed is not positive, it is free and not on this team's target: jump
                        // only. At a Y speed of exactly 0 this branch takes the case before the
                        // special-jump branch below.
                        if (m_CurBomb.Actor.Position.Y < GetPlayer().Actor.Position.Y - (m_CurBomb.Actor.Size.Y / 2.0f)
                            && m_CurBomb.MoveSpeed.Y <= 0.0f && !m_CurBomb.IsHeld 
                            && !StructureObjects.CastleTowerMgr.IsBombOnTarget(m_CurBomb.Actor.Position.X, GetPlayer().TeamColor))
                        {
                            m_bAIJump = true;
                            m_bAIAttack = false;
                            m_bAISpecial = false;
                            return;
                        }
                        else if (m_CurBomb.Actor.Position.Y < GetPlayer().Actor.Position.Y - (m_CurBomb.Actor.Size.Y / 2.0f)
                            && m_CurBomb.IsHeld
                            && m_CurBomb.HolderTeam != GetPlayer().TeamColor)
                        {
                            m_bAIJump = true;
                            m_bAIAttack = true;
                            m_bAISpecial = false;
                            return;

                        }
                        else if (m_CurBomb.Actor.Position.Y < GetPlayer().Actor.Position.Y - (m_CurBomb.Actor.Size.Y / 2.0f)
                            && !GetPlayer().HoldingObject && !m_CurBomb.IsHeld && m_CurBomb.MoveSpeed.Y >= 0.0f
                            && !StructureObjects.CastleTowerMgr.IsBombOnTarget(m_CurBomb.Actor.Position.X, GetPlayer().TeamColor))
                        {
                            m_bAIJump = true;
                            m_bAIAttack = false;
                            m_bAISpecial = true;
                            return;
                        }
                        else if (m_CurBomb.IsHeld && m_CurBomb.HolderTeam != GetPlayer().TeamColor)
                        {
                            m_bAIJump = false;
                            m_bAIAttack = true;
                            m_bAISpecial = false;
                            return;
                        }
                        else if (!GetPlayer().HoldingObject && !m_CurBomb.IsHeld && m_CurBomb.MoveSpeed.Y >= 0.0f
                            && (!StructureObjects.CastleTowerMgr.IsBombOnTarget(m_CurBomb.Actor.Position.X, GetPlayer().TeamColor) || !m_CurBomb.CanExplode))
                        {
                            m_bAIJump = false;
                            m_bAIAttack = false;
                            m_bAISpecial = true;
                            return;
                        }

                        else if (m_CurBomb.Actor.Position.X < GetPlayer().Actor.Position.X)
                        {
                            m_AIMoveX = -m_AISpeedX;
                        }
                        else
                        {
                            m_AIMoveX = m_AISpeedX;
                        }
                    }
                    else
                    {
                        // Outside one width the same edge rules as the setup pass apply, otherwise
                        // head toward the pickup.
                        if (m_CurBomb.Actor.Position.X > Arena.ArenaEnd - 100.0f
                            && GetPlayer().Actor.Position.X < Arena.ArenaStart + 100.0f)
                        {
                            m_AIMoveX = -m_AISpeedX;
                        }
                        else if (m_CurBomb.Actor.Position.X < Arena.ArenaStart + 100.0f
                             && GetPlayer().Actor.Position.X > Arena.ArenaEnd - 100.0f)
                        {
                            m_AIMoveX = m_AISpeedX;
                        }

                        else if (m_CurBomb.Actor.Position.X < GetPlayer().Actor.Position.X)
                        {
                            m_AIMoveX = -m_AISpeedX;
                        }
                        else
                        {
                            m_AIMoveX = m_AISpeedX;
                        }
                    }
                }
                else
                {
                    m_AISpeedX = m_AIMaxSpeedX;
                    DoGeneralManuevering();
                }
        }

        protected virtual void DoBomb()
        {
            // Setup pass: fetch the target X and choose a heading using the same pattern as
            // DoSearch, with wider limits of 300 and 150.
            if (m_bStartState)
            {
                m_bStartState = false;
                m_AISpeedX = m_AIMaxSpeedX;
                m_BombPositionX = StructureObjects.CastleTowerMgr.GetOptimalTargetPositionX(GetPlayer().Actor.Position.X, GetPlayer().TeamColor);
                if (System.Math.Abs(m_BombPositionX - GetPlayer().Actor.Position.X) < 300.0f)
                {
                    if (m_BombPositionX < GetPlayer().Actor.Position.X)
                    {
                        m_AIMoveX = -m_AISpeedX;
                    }
                    else
                    {
                        m_AIMoveX = m_AISpeedX;
                    }
                }
                else if (m_BombPositionX > Arena.ArenaEnd - 150.0f
                    && GetPlayer().Actor.Position.X < Arena.ArenaStart + 150.0f)
                {
                    m_AIMoveX = -m_AISpeedX;
                }
                else if (m_BombPositionX < Arena.ArenaStart + 150.0f
                        && GetPlayer().Actor.Position.X > Arena.ArenaEnd - 150.0f)
                {
                    m_AIMoveX = m_AISpeedX;
                }
                else
                {
                    int iRandom = TorqueUtil.GetFastRandomInt(0, 100);
                    if (iRandom <= 50)
                    {
                        m_AIMoveX = m_AISpeedX;
                    }
                    else
                    {
                        m_AIMoveX = -m_AISpeedX;
                    }
                }
            }

            // The flag is checked before it is set below, so the special press comes one decision
            // pass after arrival while the player keeps its heading; for a target at 500 and the
            // player at 420, 80 < 100 arms the drop and the next pass presses special.
            if (m_bDropBombNext)
            {
                m_bAIJump = false;
                m_bAIAttack = false;
                m_bAISpecial = true;
                m_bDropBombNext = false;
            }

            if (System.Math.Abs(m_BombPositionX - GetPlayer().Actor.Position.X) < 100.0f)
            {
                m_bDropBombNext = true;
            }
            else
            {
                DoBombManuevering();
            }
        }

        /// <summary>
        /// Intentionally empty; progress out of STANDBY happens entirely in DetermineNextState.
        /// </summary>
        protected virtual void DoStandby()
        {
        }

        /// <summary>
        /// Follows the pickup at full speed, using the same edge rules as DoSearch, and reacts to
        /// collisions with DoGeneralManuevering. If the pickup is lost it calls GetBomb and
        /// returns; when nothing is found DetermineNextState then falls back to SEARCH.
        /// </summary>
        protected virtual void DoTeamDefend()
        {
            if (m_bStartState)
            {
                m_bStartState = false;
            }

            if (m_CurBomb != null && m_CurBomb.IsExploding)
            {
                m_CurBomb = null;
            }
            if (m_CurBomb == null)
            {
                GetBomb();
                return;
            }
                if (m_CurBomb.Actor.Position.X > Arena.ArenaEnd - 100.0f 
                    && GetPlayer().Actor.Position.X < Arena.ArenaStart + 100.0f)
                {
                    m_AIMoveX = -m_AIMaxSpeedX;
                }
                else if (m_CurBomb.Actor.Position.X < Arena.ArenaStart + 100.0f
                   && GetPlayer().Actor.Position.X > Arena.ArenaEnd - 100.0f)
                {
                    m_AIMoveX = m_AIMaxSpeedX;
                }
                else if (m_CurBomb.Actor.Position.X < GetPlayer().Actor.Position.X)
                {
                    m_AIMoveX = -m_AIMaxSpeedX;
                }
                else
                {
                    m_AIMoveX = m_AIMaxSpeedX;
                }
                DoGeneralManuevering();
        }

        /// <summary>
        /// Called once per unlocked tick; the counter resets to 0 and is compared with &gt;=, so
        /// with a delay of 6 the handler runs on calls 6, 12, 18 and so on. END only handles
        /// collisions.
        /// </summary>
        protected virtual void ProcessState()
        {
            m_CurProcessDelay++;
            if (m_CurProcessDelay >= m_ProcessDelay)
            {
                m_CurProcessDelay = 0;

                if (m_CurState == (int)AIStates.e_SEARCH)
                {
                    DoSearch();
                }
                else if (m_CurState == (int)AIStates.e_BOMB)
                {
                    DoBomb();
                }
                else if (m_CurState == (int)AIStates.e_STANDBY)
                {
                    DoStandby();
                }
                else if (m_CurState == (int)AIStates.e_TEAMDEFEND)
                {
                    DoTeamDefend();
                }
                else if (m_CurState == (int)AIStates.e_END)
                {
                    DoGeneralManuevering();
                }
                // Transitions are checked right after the handler in the same pass; the new
                // state's handler first runs on the next pass with m_bStartState set.
                DetermineNextState();
            }
        }

        /// <summary>
        /// SEARCH moves to BOMB once the player holds something, or to TEAMDEFEND when a teammate
        /// holds the pickup. BOMB returns to SEARCH once nothing is held. TEAMDEFEND returns to
        /// SEARCH when the pickup is lost, dropped or taken by the other team. END has no exits.
        /// </summary>
        protected virtual void DetermineNextState()
        {
            if (m_CurState == (int)AIStates.e_SEARCH)
            {
                if (GetPlayer().HoldingObject)
                {
                    m_CurState = (int)AIStates.e_BOMB;
                    m_bStartState = true;
                }
                else if (m_CurBomb != null && m_CurBomb.IsHeld && !GetPlayer().HoldingObject
                    && m_CurBomb.HolderTeam == GetPlayer().TeamColor)
                {
                    m_CurState = (int)AIStates.e_TEAMDEFEND;
                    m_bStartState = true;
                }
            }
            else if (m_CurState == (int)AIStates.e_BOMB)
            {
                if (!GetPlayer().HoldingObject)
                {
                    m_CurState = (int)AIStates.e_SEARCH;
                    m_bStartState = true;
                }
            }
            else if (m_CurState == (int)AIStates.e_STANDBY)
            {
                // From STANDBY a free pickup starts SEARCH, while one held by an opponent keeps
                // the player in STANDBY.
                if (m_CurBomb != null && !m_CurBomb.IsHeld)
                {
                    m_CurState = (int)AIStates.e_SEARCH;
                    m_bStartState = true;
                }
                else if (m_CurBomb == null)
                {
                    // Acquires the pickup here because DoStandby is empty; the state changes on a
                    // later pass once m_CurBomb is set.
                    GetBomb();
                }
                else if (m_CurBomb != null && m_CurBomb.IsHeld && !GetPlayer().HoldingObject
                    && m_CurBomb.HolderTeam == GetPlayer().TeamColor)
                {
                    m_CurState = (int)AIStates.e_TEAMDEFEND;
                    m_bStartState = true;
                }
            }
            else if (m_CurState == (int)AIStates.e_TEAMDEFEND)
            {
                if (m_CurBomb == null)
                {
                    m_CurState = (int)AIStates.e_SEARCH;
                    m_bStartState = true;
                }
                else if (m_CurBomb != null && (!m_CurBomb.IsHeld || m_CurBomb.HolderTeam != GetPlayer().TeamColor))
                {
                    m_CurState = (int)AIStates.e_SEARCH;
                    m_bStartState = true;
                }
            }
        }
    }
}
