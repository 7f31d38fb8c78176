/*
 * Starts an epicentre by passing the call on to its serialised parameters.
 */
using UnityEngine;

public class StageStartEpicentre : MonoBehaviour
{
	public StartEpicentreParams m_params = new StartEpicentreParams();

	public void StartEpicentre()
	{
		m_params.CreateEpicentre();
	}
}
