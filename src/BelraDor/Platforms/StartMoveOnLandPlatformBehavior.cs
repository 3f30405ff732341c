/*
 * Platform behaviors that react when an actor lands. The move-start behavior starts the platform's
 * PlatformMoveComponent when a player lands on it. The grass, dirt and wood behaviors only run the
 * base landing logic. The trampoline hands itself to a landing MBBasePlayer so that the player can
 * bounce.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using BelraDor.Player;

namespace BelraDor.Platforms
{
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaDependency(Type = typeof(PlatformMoveComponent))]
    class StartMoveOnLandPlatformBehavior : PlatformBehavior
    {
        public override void ActorLanded(ActorComponent actor)
        {
            base.ActorLanded(actor);

            // Only actors of the player object type start the platform; other actors get only the
            // base handling.
            if (!actor.Actor.TestObjectType(PlatformerData.PlayerObjectType))
                return;

            PlatformMoveComponent moveComponent = _platform.Components.FindComponent<PlatformMoveComponent>();

            // A platform without a move component is left alone.
            if (moveComponent == null)
                return;

            // Start is called only when the component is not already running, so later landings do
            // not restart a platform that is moving.
            if (!moveComponent.IsRunning)
                moveComponent.Start();
        }
    }

    [TorqueXmlSchemaType]
    class GrassMaterialPlatformBehavior : PlatformBehavior
    {
        public override void ActorLanded(ActorComponent actor)
        {
            base.ActorLanded(actor);
        }

    }

    [TorqueXmlSchemaType]
    class DirtMaterialPlatformBehavior : PlatformBehavior
    {
        public override void ActorLanded(ActorComponent actor)
        {
            base.ActorLanded(actor);
        }
    }

    [TorqueXmlSchemaType]
    class WoodMaterialPlatformBehavior : PlatformBehavior
    {
        public override void ActorLanded(ActorComponent actor)
        {
            base.ActorLanded(actor);
        }
    }

    [TorqueXmlSchemaType]
    public class TrampolinePlatformBehavior : PlatformBehavior
    {
        public float BounceMagnitude;
        public float JumpBounceMagnitude;

        public override void ActorLanded(ActorComponent actor)
        {
            base.ActorLanded(actor);

            MBBasePlayer player = actor as MBBasePlayer;

            if (player != null)
                player.Bounce(this);
        }
    }
}
