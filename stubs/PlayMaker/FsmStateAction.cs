// Stand-in for the PlayMaker plug-in (FsmStateAction): written from the project's callers.
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// One action of a state: OnEnter when the state is entered, OnUpdate each frame until it calls
	/// Finish, OnExit when the state is left. Awake runs once, when the Fsm first starts.
	/// </summary>
	public abstract class FsmStateAction
	{
		public bool Enabled = true;

		public Fsm Fsm { get; internal set; }

		public FsmState State { get; internal set; }

		public bool Finished { get; internal set; }

		public GameObject Owner
		{
			get { return Fsm != null && Fsm.Owner != null ? Fsm.Owner.gameObject : null; }
		}

		public virtual void Awake()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		public void Finish()
		{
			Finished = true;
		}

		/// <summary>
		/// A copy for an instantiated PlayMakerFSM: the fields are copied, variables as new values.
		/// </summary>
		internal FsmStateAction Clone()
		{
			FsmStateAction copy = (FsmStateAction)MemberwiseClone();
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				NamedVariable variable = field.GetValue(copy) as NamedVariable;
				if (variable != null)
				{
					field.SetValue(copy, variable.Clone());
				}
			}
			return copy;
		}
	}
}
