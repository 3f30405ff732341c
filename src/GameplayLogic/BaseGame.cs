/*
 * Base for game modes: it holds a game-over flag, four team scores that are static and so shared
 * by every instance, and a per-instance score limit. EndGame sets the flag, plays the victory
 * sound, reloads the play screen's input map, and offers a purchase to player one's pad in trial
 * mode.
 */
using System;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using GarageGames.Torque.XNA;
using GarageGames.Torque.PlatformerFramework;
using BelraDor.GUI;
using Packages;

namespace GameplayLogic
{
	class BaseGame : TorqueObject
	{
		protected bool _gameOver;
		
		protected static int _redScore = 0;
		protected static int _blueScore = 0;
		protected static int _greenScore = 0;
		protected static int _yellowScore = 0;

		protected int _maxScore = 0;

		public bool GameOver
		{
			get { return _gameOver; }
			set { _gameOver = value; }
		}
		
		protected virtual void EndGame()
		{
			_gameOver = true;
			
			BelraDor.Game.Instance.PlaySound("MB_Victory");
			
			// return to select layout
			BelraDor.Game.Instance.PlayScreen.LoadInputMap();
			
			if (BelraDor.Game.Instance.isTrial()) 
			{
				BelraDor.Game.Instance.OfferPurchase(BelraDor.Game.Instance.Player1PadID, false);
			}
			
			Console.WriteLine("Game Over");
		}
	}
}
