// Stand-in for Torque X (GarageGames.Torque.Core): objects, components and the object database,
// written from the game's calls. It keeps state and calls the game's code where the engine would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GarageGames.Torque { }
namespace GarageGames.Torque.Core.Xml { }

namespace GarageGames.Torque.Core
{
    [AttributeUsage(AttributeTargets.All)]
    public class TorqueXmlSchemaTypeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaDependencyAttribute : Attribute
    {
        public Type Type;
    }

    /// <summary>A set of object type bits, made by name in the database.</summary>
    public struct TorqueObjectType
    {
        public ulong Bits;

        public TorqueObjectType(ulong bits) { Bits = bits; }

        public static TorqueObjectType operator +(TorqueObjectType a, TorqueObjectType b) { return new TorqueObjectType(a.Bits | b.Bits); }
        public static TorqueObjectType operator -(TorqueObjectType a, TorqueObjectType b) { return new TorqueObjectType(a.Bits & ~b.Bits); }
        public bool Test(TorqueObjectType other) { return (Bits & other.Bits) != 0; }
    }

    public class TorqueBase
    {
        public string Name { get; set; }
        public bool IsRegistered { get; internal set; }
    }

    public class TorqueComponentContainer
    {
        internal readonly List<TorqueComponent> _list = new List<TorqueComponent>();
        internal TorqueObject _owner;

        public void Add(TorqueComponent component)
        {
            _list.Add(component);
            if (_owner != null && _owner.IsRegistered)
                component._Register(_owner);
        }

        public T FindComponent<T>() where T : class
        {
            foreach (TorqueComponent c in _list)
                if (c is T found)
                    return found;
            return null;
        }
    }

    public class TorqueObject : TorqueBase
    {
        private readonly TorqueComponentContainer _components = new TorqueComponentContainer();
        private bool _markForDelete;

        public TorqueObject() { _components._owner = this; }

        public TorqueComponentContainer Components { get { return _components; } }

        public TorqueObjectType ObjectType;

        /// <summary>A scene template: the database finds it by name for cloning, but its components do not run.</summary>
        public bool IsTemplate { get; set; }

        /// <summary>Set true to unregister the object at the end of the tick.</summary>
        public bool MarkForDelete
        {
            get { return _markForDelete; }
            set
            {
                _markForDelete = value;
                if (value && IsRegistered)
                    TorqueObjectDatabase.Instance._MarkForDelete(this);
            }
        }

        public bool TestObjectType(TorqueObjectType type) { return ObjectType.Test(type); }

        public void SetObjectType(TorqueObjectType type, bool value)
        {
            ObjectType = value ? ObjectType + type : ObjectType - type;
        }

        /// <summary>A copy of the object with new component instances filled through CopyTo.</summary>
        public virtual TorqueObject Clone()
        {
            TorqueObject copy = (TorqueObject)Activator.CreateInstance(GetType());
            CopyTo(copy);
            return copy;
        }

        public virtual void CopyTo(TorqueObject obj)
        {
            obj.ObjectType = ObjectType;
            foreach (TorqueComponent c in _components._list)
            {
                TorqueComponent cc = (TorqueComponent)Activator.CreateInstance(c.GetType());
                c.CopyTo(cc);
                obj.Components.Add(cc);
            }
        }

        internal virtual bool _OnRegister()
        {
            IsRegistered = true;
            _markForDelete = false;
            if (IsTemplate)
                return true;
            foreach (TorqueComponent c in _components._list.ToArray())
                c._Register(this);
            return true;
        }

        internal virtual void _OnUnregister()
        {
            if (IsTemplate)
            {
                IsRegistered = false;
                return;
            }
            foreach (TorqueComponent c in _components._list.ToArray())
                c._Unregister();
            IsRegistered = false;
        }
    }

    public class TorqueFolder : TorqueObject
    {
        /// <summary>The objects placed in this folder.</summary>
        internal readonly List<TorqueObject> Children = new List<TorqueObject>();
    }

    public class TorqueComponent : TorqueBase
    {
        public TorqueObject Owner { get; private set; }

        internal void _Register(TorqueObject owner)
        {
            Owner = owner;
            _RegisterInterfaces(owner);
            _OnRegister(owner);
        }

        internal void _Unregister() { _OnUnregister(); }

        protected virtual bool _OnRegister(TorqueObject owner) { Owner = owner; return true; }
        protected virtual void _OnUnregister() { }
        protected virtual void _RegisterInterfaces(TorqueObject owner) { }

        /// <summary>Copies this component's settings into a fresh instance for a cloned object.</summary>
        public virtual void CopyTo(TorqueComponent obj) { }
    }

    /// <summary>Named registry of live objects.</summary>
    public class TorqueObjectDatabase
    {
        private static TorqueObjectDatabase _instance = new TorqueObjectDatabase();
        private readonly List<TorqueObject> _objects = new List<TorqueObject>();
        private readonly List<TorqueObject> _deleted = new List<TorqueObject>();
        private readonly Dictionary<string, TorqueObjectType> _types = new Dictionary<string, TorqueObjectType>();

        public static TorqueObjectDatabase Instance { get { return _instance; } }

        internal List<TorqueObject> Objects { get { return _objects; } }

        public TorqueObjectType GetObjectType(string name)
        {
            if (!_types.TryGetValue(name, out TorqueObjectType type))
            {
                type = new TorqueObjectType(1UL << _types.Count);
                _types[name] = type;
            }
            return type;
        }

        public bool Register(TorqueObject obj)
        {
            if (obj == null || obj.IsRegistered)
                return false;
            _objects.Add(obj);
            return obj._OnRegister();
        }

        public void Unregister(TorqueObject obj)
        {
            if (obj == null || !obj.IsRegistered)
                return;
            _objects.Remove(obj);
            obj._OnUnregister();
        }

        internal void _MarkForDelete(TorqueObject obj)
        {
            if (!_deleted.Contains(obj))
                _deleted.Add(obj);
        }

        /// <summary>Unregisters what was marked for delete; called at the end of each tick.</summary>
        internal void _DeleteMarked()
        {
            while (_deleted.Count > 0)
            {
                TorqueObject obj = _deleted[0];
                _deleted.RemoveAt(0);
                Unregister(obj);
            }
        }

        public TorqueObject FindObject(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            for (int i = _objects.Count - 1; i >= 0; i--)
                if (_objects[i].Name == name)
                    return _objects[i];
            return null;
        }

        public T FindObject<T>(string name) where T : class
        {
            return FindObject(name) as T;
        }

        public T CloneObject<T>(string name) where T : class
        {
            TorqueObject template = FindObject(name);
            return template == null ? null : template.Clone() as T;
        }
    }

    public static class Assert
    {
        public static void Fatal(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }
    }

    public static class Log { }
}
