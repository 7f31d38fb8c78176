// Stand-in for the PlayMaker plug-in (PlayMakerFSM): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// The component that runs one Fsm: it starts the start state before the first Update and runs the
/// active state's actions each frame. A host builds the states with AddState and AddTransition.
/// An instantiated copy gets a copy of the original's states and variables, as the serialized FSM
/// would give it: the serialized id names the Fsm to copy.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	private static int g_nextFsmId;
	private static Dictionary<int, WeakReference<Fsm>> g_fsms = new Dictionary<int, WeakReference<Fsm>>();

	[SerializeField]
	private int m_fsmId;
	private Fsm m_fsm;

	public Fsm Fsm
	{
		get
		{
			if (m_fsm == null)
			{
				CreateFsm();
			}
			return m_fsm;
		}
	}

	public FsmVariables FsmVariables
	{
		get { return Fsm.Variables; }
	}

	public string ActiveStateName
	{
		get { return Fsm.ActiveStateName; }
	}

	public void SendEvent(string eventName)
	{
		Fsm.Event(eventName);
	}

	public FsmState AddState(string stateName, params FsmStateAction[] actions)
	{
		return Fsm.AddState(stateName, actions);
	}

	public void AddTransition(string fromState, string eventName, string toState)
	{
		Fsm.AddTransition(fromState, eventName, toState);
	}

	void Awake()
	{
		if (m_fsm == null)
		{
			CreateFsm();
		}
	}

	void Start()
	{
		Fsm.Start();
	}

	void Update()
	{
		Fsm.Update();
	}

	private void CreateFsm()
	{
		Fsm source = null;
		WeakReference<Fsm> reference;
		if (g_fsms.TryGetValue(m_fsmId, out reference))
		{
			reference.TryGetTarget(out source);
		}
		m_fsm = new Fsm(this, source);
		m_fsmId = ++g_nextFsmId;
		g_fsms[m_fsmId] = new WeakReference<Fsm>(m_fsm);
	}
}
