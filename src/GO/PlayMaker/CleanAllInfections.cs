/*
 * A PlayMaker action that sets the infection level of every zompod location to zero when its state
 * is entered. Each frame after that, it cleans every infected city by an amount that grows over
 * time. The state finishes on the first frame that finds no infected city.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace GO.PlayMaker
{
	[ActionCategory( "Global Outbreaks" )]
	public class CleanAllInfections : FsmStateAction
	{
		private float m_cleanSpeed			= 5.0f;

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			m_cleanSpeed		= 5.0f;

			List<GlobeLocationData> zompods		= OutbreakDataController.Instance().GetZompodLocations();
			for ( int i = zompods.Count - 1; i >= 0; --i )
			{
				zompods[ i ].SetInfectionLevelFromMission( 0.0f );
			}
		}

		// Code that runs every frame.
		public override void OnUpdate()
		{
			// The speed starts at 5 and rises toward 20 by 5 per second, so it reaches its cap
			// three seconds after entry.
			m_cleanSpeed		= Mathf.MoveTowards( m_cleanSpeed, 20.0f, Time.deltaTime * 5.0f );
			bool bCleaned		= false;
			List<GlobeLocationData> locations	= GlobeDataController.Instance().GetLocations();
			foreach ( GlobeLocationData locationData in locations )
			{
				if( locationData.GetLocationType() == GlobeLocationData.eLocationType.CITY && locationData.IsInfected() )
				{
					locationData.CleanupInfection( m_cleanSpeed * Time.deltaTime );
					bCleaned	= true;
				}
			}

			if ( ! bCleaned )
			{
				Finish();
			}
		}
	}
}
