// Stand-in for the Unity engine (coroutines and yield instructions): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int m_doneFrame;

		public bool isDone
		{
			get { return Time.frameCount >= m_doneFrame; }
		}

		/// <summary>
		/// Jumps straight from 0 to 1 on the done frame, unlike Unity, whose progress passes
		/// through values in between.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1.0f : 0.0f; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum eWait
		{
			Frame,
			FixedUpdate,
			EndOfFrame,
		}

		readonly MonoBehaviour m_owner;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_waitFor;
		float m_resumeTime;
		int m_lastFrame = -1;
		internal string m_methodName;
		internal bool m_done;
		internal bool m_stopped;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_stack.Push(routine);
			m_methodName = methodName;
			Engine.g_coroutines.Add(this);
		}

		internal bool Holds(IEnumerator routine)
		{
			return m_stack.Contains(routine);
		}

		void Finish()
		{
			m_done = true;
			m_stack.Clear();
			m_owner.m_coroutines.Remove(this);
		}

		/// <summary>Resumes the routine if what it waits for has come in this phase of the frame.</summary>
		internal void Tick(eWait phase)
		{
			if (m_done)
			{
				return;
			}
			if (m_stopped || m_owner.m_destroyed || !m_owner.gameObject.activeInHierarchy)
			{
				Finish();
				return;
			}
			if (m_lastFrame == Time.frameCount && phase == eWait.Frame)
			{
				return;
			}
			bool ready;
			object w = m_waitFor;
			if (w is WaitForFixedUpdate)
			{
				ready = phase == eWait.FixedUpdate;
			}
			else if (w is WaitForEndOfFrame)
			{
				ready = phase == eWait.EndOfFrame;
			}
			else if (phase != eWait.Frame)
			{
				ready = false;
			}
			else if (w is WaitForSeconds)
			{
				ready = Time.time >= m_resumeTime;
			}
			else if (w is Coroutine)
			{
				ready = ((Coroutine)w).m_done;
			}
			else if (w is AsyncOperation)
			{
				ready = ((AsyncOperation)w).isDone;
			}
			else
			{
				ready = true;
			}
			if (ready)
			{
				Resume();
			}
		}

		internal void Resume()
		{
			m_lastFrame = Time.frameCount;
			m_waitFor = null;
			while (m_stack.Count > 0 && !m_stopped)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (m_stopped || m_done)
				{
					break;
				}
				if (!more)
				{
					m_stack.Pop();
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					m_stack.Push(nested);
					continue;
				}
				m_waitFor = y;
				WaitForSeconds wait = y as WaitForSeconds;
				if (wait != null)
				{
					m_resumeTime = Time.time + wait.m_seconds;
				}
				return;
			}
			Finish();
		}
	}
}
