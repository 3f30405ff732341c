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
        /// Right edge is the left edge plus the full width, so this assumes Position is the left
        /// edge of the platform.
        /// </summary>
        public float getRightEdgeCoordinates()
        {
            return SceneObject.Position.X + SceneObject.Size.X;
        }

        public float getLeftEdgeCoordinates()
        {
            return SceneObject.Position.X;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            // Tagging the platform lets ExplodeTossObject tell floating platforms apart, where it
            // rolls instead of exploding.
            _platform.SetObjectType(PlatformerData.FloatingPlatformObjectType, true);
            
            return true;
        }
    }
}
