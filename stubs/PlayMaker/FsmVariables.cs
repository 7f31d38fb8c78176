// Stand-in for the PlayMaker plug-in (Fsm variables): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class NamedVariable
	{
		public string Name = string.Empty;

		internal NamedVariable Clone()
		{
			return (NamedVariable)MemberwiseClone();
		}
	}

	public class FsmBool : NamedVariable
	{
		public bool Value;

		public static implicit operator FsmBool(bool value)
		{
			return new FsmBool { Value = value };
		}
	}

	public class FsmInt : NamedVariable
	{
		public int Value;
	}

	public class FsmFloat : NamedVariable
	{
		public float Value;
	}

	public class FsmString : NamedVariable
	{
		public string Value = string.Empty;

		public static implicit operator FsmString(string value)
		{
			return new FsmString { Value = value };
		}
	}

	public class FsmGameObject : NamedVariable
	{
		public GameObject Value;
	}

	public class FsmVector3 : NamedVariable
	{
		public Vector3 Value;
	}

	/// <summary>
	/// An Fsm's variables by type and name. With no FSM asset to declare them, a variable is
	/// declared the first time it is named, so Find and Get both return the same live variable.
	/// </summary>
	public class FsmVariables
	{
		private Dictionary<Type, Dictionary<string, NamedVariable>> m_variables = new Dictionary<Type, Dictionary<string, NamedVariable>>();

		/// <summary>
		/// A name not yet used declares a new variable here, while PlayMaker's Find methods give
		/// null for an undeclared name.
		/// </summary>
		public FsmBool FindFsmBool(string name)
		{
			return Get<FsmBool>(name);
		}

		public FsmInt FindFsmInt(string name)
		{
			return Get<FsmInt>(name);
		}

		public FsmFloat FindFsmFloat(string name)
		{
			return Get<FsmFloat>(name);
		}

		public FsmString FindFsmString(string name)
		{
			return Get<FsmString>(name);
		}

		public FsmGameObject FindFsmGameObject(string name)
		{
			return Get<FsmGameObject>(name);
		}

		public FsmVector3 FindFsmVector3(string name)
		{
			return Get<FsmVector3>(name);
		}

		public FsmBool GetFsmBool(string name)
		{
			return Get<FsmBool>(name);
		}

		public FsmInt GetFsmInt(string name)
		{
			return Get<FsmInt>(name);
		}

		public FsmFloat GetFsmFloat(string name)
		{
			return Get<FsmFloat>(name);
		}

		public FsmString GetFsmString(string name)
		{
			return Get<FsmString>(name);
		}

		internal void CopyFrom(FsmVariables source)
		{
			foreach (KeyValuePair<Type, Dictionary<string, NamedVariable>> byType in source.m_variables)
			{
				Dictionary<string, NamedVariable> copies = new Dictionary<string, NamedVariable>();
				foreach (KeyValuePair<string, NamedVariable> variable in byType.Value)
				{
					copies[variable.Key] = variable.Value.Clone();
				}
				m_variables[byType.Key] = copies;
			}
		}

		private T Get<T>(string name) where T : NamedVariable, new()
		{
			Dictionary<string, NamedVariable> byName;
			if (!m_variables.TryGetValue(typeof(T), out byName))
			{
				byName = new Dictionary<string, NamedVariable>();
				m_variables[typeof(T)] = byName;
			}
			NamedVariable variable;
			if (!byName.TryGetValue(name, out variable))
			{
				variable = new T { Name = name };
				byName[name] = variable;
			}
			return (T)variable;
		}
	}
}
