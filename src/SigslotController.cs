using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// Static signal/slot dispatcher: signals are keyed by the hash of a method name, and sending one
/// calls that instance method on every registered slot by reflection.
/// </summary>
public class SigslotController : MonoBehaviour {


	private const int MAX_NUM_SIGNALS = 64;
	
	static private Dictionary< int , List<object> > m_signalsToSlots = new Dictionary< int , List<object> >(MAX_NUM_SIGNALS);

	//Register a signal with event name - max slots avaliable to the signals
	static public void ResisterSignal(string functionName, int maxSlots)
	{

		// Signals are keyed by string hash, so two names that hash the same would share one slot
		// list.
		int functionID = functionName.GetHashCode();

		List<object> slotsList = new List<object>(maxSlots);

		// Registering the same name twice keeps the first list and its slots.
		if(m_signalsToSlots.ContainsKey(functionID))
		{
			Debug.LogWarning("Signal already exits "+functionID);
			return;
		}

		m_signalsToSlots.Add( functionID , slotsList );

	}//ResisterSignal func

	static public void RegisterSlot(UnityEngine.Object toObject , string functionName)
	{

		int functionID = functionName.GetHashCode();

		// The signal must already be registered, or the dictionary lookup throws.
		List<object> slotsList = m_signalsToSlots[ functionID ];
		
		slotsList.Add(toObject);

	}//RegisterSlot func


	/// <summary>
	/// Unknown signals are ignored here, unlike RegisterSlot and SendSignal.
	/// </summary>
	static public void UnRegisterSlot(object toObject , string functionName)
	{
		
		int functionID = functionName.GetHashCode();
		
		List<object> slotsList = null;
		m_signalsToSlots.TryGetValue( functionID , out slotsList);

		if(slotsList != null)
		{
			slotsList.Remove(toObject);
		}
	}//UnRegisterSlot

	static public void SendSignal(  string functionName , params object[] objects )
	{
		int functionID = functionName.GetHashCode();

		// Throws if the signal was never registered.
		List<object> slotsList = m_signalsToSlots[functionID];

		// Walks backwards so removing dead slots doesn't skip entries; slots added last are called
		// first.
		for( int slotIndex=(slotsList.Count-1); slotIndex >=0 ;slotIndex--)
		{
			object currObject = slotsList[slotIndex];

			//if the karma police arrest the object - remove it from the slot list
			if(currObject == null || (currObject is UnityEngine.Object && (UnityEngine.Object)currObject == null))
			{
				slotsList.RemoveAt(slotIndex);
				continue;

			}//if object has been destroyed but not unregistered

			Type type = currObject.GetType();
			// The slot must have an instance method (public or private) with this exact name and
			// matching parameters, or the call fails.
			MethodInfo functionInfo = type.GetMethod( functionName , BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy );
			functionInfo.Invoke( currObject , objects);
			
			
		}//for slotIndex

	}//Send signal

}//SigslotController class
