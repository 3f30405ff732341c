/*
 * Flag pickup that marks its MBBasePlayer carrier as holding a flag, the state FlagCaptureTrigger
 * checks. While carried, its idle animation shows the holder team's flag; when dropped, it shows
 * the neutral flag again. Registration makes it collide with flag-trigger objects and allows
 * respawn.
 */
namespace PickupObjects
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;
    using BelraDor.Player;

    [TorqueXmlSchemaType]
    class FlagObject : PickupObject
    {
        protected T2DAnimationData _neutralTeamAnim;
        protected T2DAnimationData _blueTeamAnim;
        protected T2DAnimationData _redTeamAnim;

        public override void ObjectCollected(T2DSceneObject i_Collector)
        {
            base.ObjectCollected(i_Collector);

            MBBasePlayer collector = i_Collector.Components.FindComponent<MBBasePlayer>();

            if (collector == null)
                return;

            collector.HoldingFlag = true;

            // _holderTeam comes from the base class; only Red and Blue change the animation, and
            // any other team keeps the current idle animation.
            switch (_holderTeam)
            {
                case "Red":
                    IdleAnim = RedTeamAnim;
                    break;
                case "Blue":
                    IdleAnim = BlueTeamAnim;
                    break;
            }

            FSM.Instance.SetState(_animationManager, "idle");
        }

        public override void ResolveDrop(ActorComponent HolderObject)
        {
            base.ResolveDrop(HolderObject);

            MBBasePlayer owner = HolderObject.Actor.Components.FindComponent<MBBasePlayer>();

            // A holder without an MBBasePlayer gets only the base drop handling, leaving the
            // animation unchanged.
            if (owner == null)
                return;

            owner.HoldingFlag = false;
            IdleAnim = NeutralTeamAnim;

            FSM.Instance.SetState(_animationManager, "idle");
        }

        public T2DAnimationData NeutralTeamAnim
        {
            get { return _neutralTeamAnim; }
            set { _neutralTeamAnim = value; }
        }

        public T2DAnimationData RedTeamAnim
        {
            get { return _redTeamAnim; }
            set { _redTeamAnim = value; }
        }

        public T2DAnimationData BlueTeamAnim
        {
            get { return _blueTeamAnim; }
            set { _blueTeamAnim = value; }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);
            // Adding the flag-trigger type lets the flag's collisions reach capture triggers.
            _actor.Collision.CollidesWith += PlatformerData.FlagTriggerType;
            _allowRespawn = true;
            return true;
        }
    }
}
