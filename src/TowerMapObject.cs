/*
 * Keeps a tower's data and passes it as an OnInit message to every script on this object.
 */
using UnityEngine;

public class TowerMapObject : MonoBehaviour {

	GlobeTowerData m_data;


	public void Init(GlobeTowerData data)
	{
		m_data = data;
		gameObject.SendMessage("OnInit",data);
	
	}//Init func

	public GlobeTowerData GetData()
	{
		return m_data;
	}//GetData



}//TowerMapObject class
