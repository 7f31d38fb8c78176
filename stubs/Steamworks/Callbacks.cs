// Stand-in for the Steamworks plug-in (Callback, CallResult): written from the project's callers.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// Results wait here until SteamAPI.RunCallbacks hands them out: a call result to the CallResult
	/// set on its call handle, a broadcast to every Callback of its type.
	/// </summary>
	internal static class CallbackDispatcher
	{
		private struct Pending
		{
			public ulong m_call;
			public object m_result;
		}

		private static ulong g_nextCall = 1;
		private static List<Pending> g_pending = new List<Pending>();
		internal static List<ICallbackTarget> g_callbacks = new List<ICallbackTarget>();
		internal static List<ICallbackTarget> g_callResults = new List<ICallbackTarget>();

		internal static SteamAPICall_t QueueCallResult(object result)
		{
			ulong call = g_nextCall++;
			g_pending.Add(new Pending { m_call = call, m_result = result });
			return new SteamAPICall_t(call);
		}

		internal static void QueueCallback(object result)
		{
			g_pending.Add(new Pending { m_call = 0, m_result = result });
		}

		internal static void Clear()
		{
			g_pending.Clear();
		}

		internal static void Run()
		{
			List<Pending> pending = g_pending;
			g_pending = new List<Pending>();
			foreach (Pending item in pending)
			{
				List<ICallbackTarget> targets = item.m_call == 0 ? g_callbacks : g_callResults;
				foreach (ICallbackTarget target in targets.ToArray())
				{
					target.Dispatch(item.m_call, item.m_result);
				}
			}
		}
	}

	internal interface ICallbackTarget
	{
		void Dispatch(ulong call, object result);
	}

	public sealed class Callback<T> : ICallbackTarget where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private DispatchDelegate m_func;

		public Callback(DispatchDelegate func)
		{
			m_func = func;
			CallbackDispatcher.g_callbacks.Add(this);
		}

		void ICallbackTarget.Dispatch(ulong call, object result)
		{
			if (result is T)
			{
				m_func((T)result);
			}
		}
	}

	public sealed class CallResult<T> : ICallbackTarget where T : struct
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private APIDispatchDelegate m_func;
		private ulong m_call;

		public CallResult(APIDispatchDelegate func = null)
		{
			m_func = func;
			CallbackDispatcher.g_callResults.Add(this);
		}

		/// <summary>
		/// Waits for this call's result, replacing any call still awaited.
		/// </summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
			{
				m_func = func;
			}
			m_call = hAPICall.m_SteamAPICall;
		}

		void ICallbackTarget.Dispatch(ulong call, object result)
		{
			if (m_call != 0 && call == m_call && result is T)
			{
				m_call = 0;
				if (m_func != null)
				{
					m_func((T)result, false);
				}
			}
		}
	}
}
