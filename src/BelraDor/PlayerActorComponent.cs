/*
 * On registration, tags its owner as a player object and has a new MBBaseController take control
 * of this actor.
 */
namespace BelraDor
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.Util;
    using Player;

    [TorqueXmlSchemaType]
    class PlayerActorComponent: ActorComponent
    {
        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);
            owner.SetObjectType(PlatformerData.PlayerObjectType, true);
            MBBaseController controller = new MBBaseController();
            controller.PossessMover(this);

            return true;
        }
    }
}
