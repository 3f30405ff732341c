/*
 * Binds a gamepad's two thumbsticks and its A, X, B and Y buttons to move stick and button slots
 * on the controller's input map, adds the keyboard's left and right arrows when keyboard play is
 * configured, then pushes that map to the input manager.
 */
using GarageGames.Torque.Platform;
using MBConfig;

using Microsoft.Xna.Framework.Input;

namespace BelraDor.Player
{
  public partial class MBBaseController
  {
    private void _setupInputMap(int i_PadID)
    {
      _myPadID = i_PadID;
      _myKeyId = InputManager.Instance.FindDevice("keyboard");
      int pad = InputManager.Instance.FindDevice("gamepad" + i_PadID);

      // Stick slot 0 is the left thumbstick and slot 1 the right; button slots 0 to 3 take A, X, B
      // and Y in that order.
      inputMap.BindMove(pad, (int)GamepadInputCode.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
      inputMap.BindMove(pad, (int)GamepadInputCode.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
      inputMap.BindMove(pad, (int)GamepadInputCode.RightThumbX, MoveMapTypes.StickAnalogHorizontal, 1);
      inputMap.BindMove(pad, (int)GamepadInputCode.RightThumbY, MoveMapTypes.StickAnalogVertical, 1);
      inputMap.BindMove(pad, (int)GamepadInputCode.BUTTON_A, MoveMapTypes.Button, 0);
      inputMap.BindMove(pad, (int)GamepadInputCode.BUTTON_X, MoveMapTypes.Button, 1);
      inputMap.BindMove(pad, (int)GamepadInputCode.BUTTON_B, MoveMapTypes.Button, 2);
      inputMap.BindMove(pad, (int)GamepadInputCode.BUTTON_Y, MoveMapTypes.Button, 3);

      if (ConfigGame.UsingKeyboard)
      {
        inputMap.BindMove(_myKeyId, (int)Keys.Left, MoveMapTypes.StickDigitalLeft, 0);
        inputMap.BindMove(_myKeyId, (int)Keys.Right, MoveMapTypes.StickDigitalRight, 0);
      }

      InputManager.Instance.PushInputMap(inputMap);
    }
  }
}
