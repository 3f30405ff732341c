/*
 * Tags a one-way platform as a floating platform when it registers and reports its horizontal
 * edges; ExplodeTossObject checks for this component to make a dropped bomb roll instead of
 * explode.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;


namespace BelraDor.Platforms
{
    [TorqueXmlSchemaType]
    public class FloatingPlatform : OneWayPlatformComponent
    {
        /// <summary>
        /// Position is the centre of the platform, so each edge is half the width away.
        /// </summary>
        public float getRightEdgeCoordinates()
        {
            return SceneObject.Position.X + SceneObject.Size.X / 2;
        }

        /// <summary>
        /// Mirrors the right edge: a platform at X 100 with width 40 gives 80 here and 120 on the
        /// right.
        /// </summary>
        public float getLeftEdgeCoordinates()
        {
            return SceneObject.Position.X - SceneObject.Size.X / 2;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            _platform.SetObjectType(PlatformerData.FloatingPlatformObjectType, true);
            
            return true;
        }
    }
}
