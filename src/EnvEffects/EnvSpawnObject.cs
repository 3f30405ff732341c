/*
 * Actor component that only adds an EnvName string property exposed to Torque's XML schema;
 * registration is left to ActorComponent.
 */
namespace EnvEffects
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.T2D;

    [TorqueXmlSchemaType]
    class EnvSpawnObject : ActorComponent
    {
        private string _name;
        public string EnvName
        {
            get { return _name; }
            set { _name = value; }
        }

        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            return base._OnRegister(owner);
        }
    }
}
