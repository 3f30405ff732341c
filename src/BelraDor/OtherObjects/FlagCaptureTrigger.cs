/*
 * Counts flag captures at a team's capture point. When a player carrying a flag enters a trigger
 * of the player's own team color, the flag mounted on the player is dropped and exploded, and the
 * count goes up. Registration resets the count and tags the trigger with the flag-trigger object
 * type, which FlagObject adds to its collision mask. It also adds the trigger to CTFGame's capture
 * point list, so a CTFGame instance must exist first.
 */
namespace BelraDor.OtherObjects
{
    using GameplayLogic;
    using GarageGames.Torque.Core;
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;
    using BelraDor.Player;
    using PickupObjects;
    using System.Collections.Generic;

    [TorqueXmlSchemaType]
    class FlagCaptureTrigger : DirectionalTriggerComponent
    {

        protected string _teamColor;
        protected int _captureCount;

        public int CaptureCount
        {
            get { return _captureCount; }
            set { _captureCount = value; }
        }

        public string TeamColor
        {
            get { return _teamColor; }
            set { _teamColor = value; }
        }

        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            base._onEnter(ourObject, theirObject, info);

            MBBasePlayer player = theirObject.Components.FindComponent<MBBasePlayer>();
          
            // Anything without an MBBasePlayer, or a player not marked as holding a flag, gets
            // only the base enter handling.
            if (player == null || !player.HoldingFlag)
                return;

            // A capture counts only at the carrier's own team's trigger; entering another team's
            // trigger leaves the flag held.
            if (player.TeamColor == _teamColor)
            {
                List<T2DSceneObject> mounted = new List<T2DSceneObject>();
                player.SceneObject.GetMountedObjects("*", mounted);

                FlagObject flagHeld = null;

                // If several flags are mounted, the last one found in the list is the one
                // exploded.
                for (int i = 0; i < mounted.Count; i++)
                {
                    FlagObject flag = mounted[i].Components.FindComponent<FlagObject>();
                    if (flag != null)
                    {
                        flagHeld = flag;
                    }
                }

                player.DropObject();

                if (flagHeld != null)
                {
                    flagHeld.Explode(30);
                }

                _captureCount++;
            }

        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            _captureCount = 0;
            base._OnRegister(owner);
            SceneObject.SetObjectType(PlatformerData.FlagTriggerType, true);
            // Lets the trigger keep reporting collisions while the objects are not moving.
            this.SceneObject.Physics.ProcessCollisionsAtRest = true;

            CTFGame.Instance.CapturePoints.Add(this);

            return true;
        }

    }
}
