/*
 * Hands a pickup to a player who walks into its trigger, after the base trigger handling runs.
 * Base-class players take a free pickup when their hands are empty. Players of other classes can
 * only take weapons.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using BelraDor.Player;
using MBConfig;

namespace PickupObjects
{
    [TorqueXmlSchemaType]
    public class PickupTriggerComponent : DirectionalTriggerComponent
    {
        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            base._onEnter(ourObject, theirObject, info);

            MBBasePlayer player = theirObject.Components.FindComponent<MBBasePlayer>();
            PickupObject pickup = ourObject.Components.FindComponent<PickupObject>();

            if (player == null || pickup == null) return;

            // Only base-class players pick up general objects, and only when neither side
            // is already holding one.
            if (player.PlayerType == ConfigGame.classBase)
            {
                if (player.HoldingObject || pickup.IsHeld) { return; }

                player.PickUpObject(pickup);
            }

            // A base-class player who is already holding something, or who meets a held pickup,
            // returned above and never reaches this check.
            if (pickup.IsWeapon && !pickup.IsHeld)
            {
                player.PickUpWeapon(pickup);

            }


        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            SceneObject.SetObjectType(PlatformerData.PickupTriggerType, true);
            // Keeps collisions processed while the trigger is at rest, so a stationary pickup can
            // still be entered.
            SceneObject.Physics.ProcessCollisionsAtRest = true;
            return true;
        }
    }
}
