/*
 * Keeps scene objects inside a horizontal band by warping them back to an edge when their X leaves
 * it. The bounds are static, so every object checked shares one arena. With level looping on,
 * crossing one edge sends the object to the opposite edge. With looping off, the object is put
 * back on the edge it crossed, and its Y is kept on every warp.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ArenaPlatform
{
  class Arena
  {
    protected static float _arenaStart;
    protected static float _arenaEnd;
    protected static float _arenaMaxHeight;
    protected static float _arenaMinHeight;

    public static float ArenaStart
    {
      get { return _arenaStart; }
      set { _arenaStart = value; }
    }

    public static float ArenaEnd
    {
      get { return _arenaEnd; }
      set { _arenaEnd = value; }
    }

    public static float ArenaMaxHeight
    {
      get { return _arenaMaxHeight; }
      set { _arenaMaxHeight = value; }
    }

    public static float ArenaMinHeight
    {
      get { return _arenaMinHeight; }
      set { _arenaMinHeight = value; }
    }

    /// <summary>
    /// The bounds must be set before this runs. Example with start 0, end 800: with looping on, X =
    /// -5 becomes 800; with looping off, X = -5 becomes 0.
    /// </summary>
    public static void checkArenaLoop(T2DSceneObject cur_object)
    {
      if (cur_object.Position.X < _arenaStart && MBConfig.ConfigGame.EnableLevelLoop)
      {
        _loopToBack(cur_object);
      }
      else if (cur_object.Position.X < _arenaStart)
      {
        _loopToFront(cur_object);
      }

      if (cur_object.Position.X > _arenaEnd && MBConfig.ConfigGame.EnableLevelLoop)
      {
        _loopToFront(cur_object);
      }
      else if (cur_object.Position.X > _arenaEnd)
      {
        _loopToBack(cur_object);
      }
    }

    protected static void _loopToFront(T2DSceneObject cur_object)
    {
      Vector2 warp_loc = new Vector2(_arenaStart, cur_object.Position.Y);
      
      cur_object.WarpToPosition(warp_loc, 0.0f);
    }

    protected static void _loopToBack(T2DSceneObject cur_object)
    {
      Vector2 warp_loc = new Vector2(_arenaEnd, cur_object.Position.Y);

      cur_object.WarpToPosition(warp_loc, 0.0f);
    }
  }
}
