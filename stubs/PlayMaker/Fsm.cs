// Stand-in for the PlayMaker plug-in (Fsm, FsmState, FsmTransition): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmTransition
	{
		public string EventName;
		public string ToState;
	}

	public class FsmState
	{
		public string Name;
		public FsmStateAction[] Actions = new FsmStateAction[0];
		public List<FsmTransition> Transitions = new List<FsmTransition>();
	}

	/// <summary>
	/// Named states with actions and transitions by event name. Entering a state calls OnEnter on its
	/// actions; when they have all finished the FINISHED event is sent. Variables are declared on
	/// first use by name.
	/// </summary>
	public class Fsm
	{
		private const int MAX_LOOP = 1000;

		private List<FsmState> m_states = new List<FsmState>();
		private FsmState m_activeState;
		private bool m_started;
		private bool m_finishedSent;
		private int m_depth;
		private int m_entered;

		public string StartState;

		internal Fsm(PlayMakerFSM owner, Fsm source)
		{
			Owner = owner;
			Variables = new FsmVariables();
			if (source != null)
			{
				StartState = source.StartState;
				Variables.CopyFrom(source.Variables);
				foreach (FsmState state in source.m_states)
				{
					FsmStateAction[] actions = new FsmStateAction[state.Actions.Length];
					for (int i = 0; i < actions.Length; i++)
					{
						actions[i] = state.Actions[i].Clone();
					}
					AddState(state.Name, actions);
					foreach (FsmTransition transition in state.Transitions)
					{
						AddTransition(state.Name, transition.EventName, transition.ToState);
					}
				}
			}
		}

		public PlayMakerFSM Owner { get; private set; }

		public FsmVariables Variables { get; private set; }

		public string ActiveStateName
		{
			get { return m_activeState != null ? m_activeState.Name : string.Empty; }
		}

		public FsmBool GetFsmBool(string varName)
		{
			return Variables.GetFsmBool(varName);
		}

		public FsmInt GetFsmInt(string varName)
		{
			return Variables.GetFsmInt(varName);
		}

		internal FsmState AddState(string stateName, params FsmStateAction[] actions)
		{
			FsmState state = new FsmState();
			state.Name = stateName;
			state.Actions = actions ?? new FsmStateAction[0];
			foreach (FsmStateAction action in state.Actions)
			{
				action.Fsm = this;
				action.State = state;
				if (m_started)
				{
					action.Awake();
				}
			}
			m_states.Add(state);
			if (StartState == null)
			{
				StartState = stateName;
			}
			return state;
		}

		internal void AddTransition(string fromState, string eventName, string toState)
		{
			FsmTransition transition = new FsmTransition();
			transition.EventName = eventName;
			transition.ToState = toState;
			FindState(fromState).Transitions.Add(transition);
		}

		/// <summary>
		/// Runs the actions' Awake once and enters the start state. Called before the first Update,
		/// and again by Update or an event until there is a start state to enter.
		/// </summary>
		internal void Start()
		{
			if (!m_started)
			{
				m_started = true;
				foreach (FsmState state in m_states)
				{
					foreach (FsmStateAction action in state.Actions)
					{
						action.Awake();
					}
				}
			}
			if (m_entered == 0 && StartState != null)
			{
				EnterState(FindState(StartState));
			}
		}

		internal void Update()
		{
			Start();
			FsmState state = m_activeState;
			if (state == null)
			{
				return;
			}
			int entered = m_entered;
			foreach (FsmStateAction action in state.Actions)
			{
				if (action.Enabled && !action.Finished)
				{
					action.OnUpdate();
					if (m_entered != entered)
					{
						return;
					}
				}
			}
			CheckFinished(state);
		}

		/// <summary>
		/// Follows the active state's transition for this event at once; an event the state does not
		/// listen for is dropped.
		/// </summary>
		public void Event(string eventName)
		{
			Start();
			if (m_activeState == null)
			{
				return;
			}
			foreach (FsmTransition transition in m_activeState.Transitions)
			{
				if (transition.EventName == eventName)
				{
					ChangeState(FindState(transition.ToState));
					return;
				}
			}
		}

		private FsmState FindState(string stateName)
		{
			FsmState state = m_states.Find(s => s.Name == stateName);
			if (state == null)
			{
				throw new System.ArgumentException("Fsm has no state named " + stateName);
			}
			return state;
		}

		private void ChangeState(FsmState next)
		{
			FsmState previous = m_activeState;
			foreach (FsmStateAction action in previous.Actions)
			{
				if (action.Enabled)
				{
					action.OnExit();
				}
			}
			EnterState(next);
		}

		/// <summary>
		/// Events sent from OnEnter or by FINISHED enter the next state inside this call; the depth
		/// guard stops a loop of states that finish at once.
		/// </summary>
		private void EnterState(FsmState state)
		{
			if (m_depth >= MAX_LOOP)
			{
				Debug.LogError("Fsm loop count exceeded entering state " + state.Name);
				m_activeState = null;
				return;
			}
			m_depth++;
			try
			{
				EnterActions(state);
			}
			finally
			{
				m_depth--;
			}
		}

		private void EnterActions(FsmState state)
		{
			int entered = ++m_entered;
			m_activeState = state;
			m_finishedSent = false;
			foreach (FsmStateAction action in state.Actions)
			{
				action.Finished = false;
			}
			foreach (FsmStateAction action in state.Actions)
			{
				if (action.Enabled)
				{
					action.OnEnter();
					if (m_entered != entered)
					{
						return;
					}
				}
			}
			CheckFinished(state);
		}

		private void CheckFinished(FsmState state)
		{
			if (m_finishedSent)
			{
				return;
			}
			foreach (FsmStateAction action in state.Actions)
			{
				if (action.Enabled && !action.Finished)
				{
					return;
				}
			}
			m_finishedSent = true;
			Event("FINISHED");
		}
	}
}
