/*
 * Tags a solid platform with the floor object type once base registration succeeds;
 * ExplodeTossObject explodes when it lands on one of these.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;

namespace BelraDor.Platforms
{
    [TorqueXmlSchemaType]
    public class FloorPlatform : SolidPlatformComponent
    {
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            _platform.SetObjectType(PlatformerData.FloorPlatformObjectType, true);

            return true;
        }

    }

}
