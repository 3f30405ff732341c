// Stand-in for Torque X (GarageGames.Torque.Sim and the finite state machine): ticks, moves and
// states, written from the game's calls.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Sim
{
    public interface ITickObject
    {
        void ProcessTick(Move move, float elapsed);
        void InterpolateTick(float k);
    }

    public class MoveStick
    {
        public float X;
        public float Y;
    }

    public class MoveButton
    {
        public bool Pushed;
    }

    /// <summary>The input state of one tick: sticks and buttons, filled by InputMap.BindMove.</summary>
    public class Move
    {
        public List<MoveStick> Sticks = new List<MoveStick>();
        public List<MoveButton> Buttons = new List<MoveButton>();

        internal MoveStick Stick(int index)
        {
            while (Sticks.Count <= index)
                Sticks.Add(new MoveStick());
            return Sticks[index];
        }

        internal MoveButton Button(int index)
        {
            while (Buttons.Count <= index)
                Buttons.Add(new MoveButton());
            return Buttons[index];
        }
    }

    public class MoveManager
    {
        public Move Move = new Move();
    }

    /// <summary>A tick callback that runs a stand-in component's own tick.</summary>
    internal class TickAction : ITickObject
    {
        private readonly Action<float> _tick;
        public TickAction(Action<float> tick) { _tick = tick; }
        public void ProcessTick(Move move, float elapsed) { _tick(elapsed); }
        public void InterpolateTick(float k) { }
    }

    /// <summary>Calls each tick callback's ProcessTick once a tick.</summary>
    public class ProcessList
    {
        private class Callback
        {
            public TorqueObject Owner;
            public ITickObject Tick;
            public bool WasRegistered;
        }

        private static ProcessList _instance = new ProcessList();
        private readonly List<Callback> _callbacks = new List<Callback>();
        private readonly Dictionary<TorqueObject, MoveManager> _moveManagers = new Dictionary<TorqueObject, MoveManager>();

        public static ProcessList Instance { get { return _instance; } }

        /// <summary>Seconds in one tick.</summary>
        public const float TickSeconds = 1.0f / 60.0f;

        public void AddTickCallback(TorqueObject owner, ITickObject tick)
        {
            _callbacks.Add(new Callback { Owner = owner, Tick = tick, WasRegistered = owner != null && owner.IsRegistered });
        }

        public void SetMoveManager(TorqueObject owner, MoveManager moveManager)
        {
            _moveManagers[owner] = moveManager;
        }

        /// <summary>Runs one tick: each callback in order, then the deletes marked during it.</summary>
        internal void Tick(float elapsed)
        {
            foreach (Callback cb in _callbacks.ToArray())
            {
                if (cb.Owner != null)
                {
                    if (cb.Owner.IsRegistered)
                        cb.WasRegistered = true;
                    else if (cb.WasRegistered)
                    {
                        _callbacks.Remove(cb);
                        _moveManagers.Remove(cb.Owner);
                        continue;
                    }
                }
                MoveManager mm = null;
                if (cb.Owner != null)
                    _moveManagers.TryGetValue(cb.Owner, out mm);
                // Only ProcessTick is ever called here, so InterpolateTick never runs in this
                // stub, whereas Torque X calls it between ticks to smooth rendering.
                cb.Tick.ProcessTick(mm == null ? null : mm.Move, elapsed);
            }
            TorqueObjectDatabase.Instance._DeleteMarked();
        }
    }
}

namespace GarageGames.Torque.Core
{
    public interface IFSMObject
    {
        IFSMState CurrentState { get; set; }
        IFSMState PreviousState { get; set; }
    }

    public interface IFSMState
    {
        string StateName { get; set; }
        void Enter(IFSMObject obj);
        string Execute(IFSMObject obj);
        void Exit(IFSMObject obj);
    }

    public class FSMState : IFSMState
    {
        public string StateName { get; set; }
        public virtual void Enter(IFSMObject obj) { }
        public virtual string Execute(IFSMObject obj) { return null; }
        public virtual void Exit(IFSMObject obj) { }
    }

    /// <summary>Per-object named states; Execute returns the name of the next state.</summary>
    public class FSM
    {
        private static FSM _instance = new FSM();
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<IFSMObject, Dictionary<string, IFSMState>> _states =
            new System.Runtime.CompilerServices.ConditionalWeakTable<IFSMObject, Dictionary<string, IFSMState>>();

        public static FSM Instance { get { return _instance; } }

        public void RegisterState<T>(IFSMObject obj, string name) where T : IFSMState, new()
        {
            T state = new T();
            state.StateName = name;
            _states.GetOrCreateValue(obj)[name] = state;
        }

        public IFSMState GetState(IFSMObject obj, string name)
        {
            if (name == null || !_states.TryGetValue(obj, out Dictionary<string, IFSMState> states))
                return null;
            states.TryGetValue(name, out IFSMState state);
            return state;
        }

        public void SetState(IFSMObject obj, string name)
        {
            IFSMState next = GetState(obj, name);
            if (next == null)
                return;
            if (obj.CurrentState != null)
                obj.CurrentState.Exit(obj);
            obj.PreviousState = obj.CurrentState;
            obj.CurrentState = next;
            next.Enter(obj);
        }

        public void Execute(IFSMObject obj)
        {
            if (obj.CurrentState == null)
                return;
            string next = obj.CurrentState.Execute(obj);
            if (next != null)
                SetState(obj, next);
        }
    }
}
