/*
 * Turns a mission's inspector-tuned progression tables into a LevelSpec for one mission.
 * SetupLevelSpec is the entry point: it writes a fixed grid size and the per-level counts, and
 * clears both enemy lists before SetupEnemies refills them. It then runs SetupEnemyPods and
 * SetupPickups, and finally copies the mode and reward amounts. Most values are read at
 * progressionLevel, while pod scaling, respawn timing and respawn counts are read at
 * infectionLevel. GetCoverage is static and is used for both the normal and spawn enemy arrays.
 */
using UnityEngine;


public class MissionSpec : MonoBehaviour
{

    // Serialized fields for inspector

    public enum eMode { MODE_SEARCH_AND_REPAIR, MODE_REINFORCEMENT };
    public global::eMode m_mode;

    public EnemyProgressionSpec[] m_enemies;
    public EnemyProgressionSpec[] m_spawnEnemies; // used for reinforcements

    public string m_debugName=string.Empty;

    public FloatCurveProgression m_creationBias = new FloatCurveProgression(1,1, 0, 24);  // level that this mission was created at
    public IntCurveProgression m_numRooms = new IntCurveProgression( 5, 15, 0, 24);

    public FloatCurveProgression m_distanceToObjective = new FloatCurveProgression(50, 250, 0, 24);
    public IntCurveProgression m_numCivilians = new IntCurveProgression( 2,4,0, 6);

    public IntCurveProgression m_numObjectsToRepair = new IntCurveProgression( 1, 6, 0, 24);

    public IntLinearProgression m_OddsOfExplosiveObject = new IntLinearProgression(20,5, 5, 20);
   
    public IntCurveProgression m_numAmmoPickups = new IntCurveProgression( 2,4, 0, 8);
    /// <summary>
    /// Evaluated at progressionLevel and added to the ammo pickup count to form the maximum passed
    /// to AddPickup.
    /// </summary>
    public IntCurveProgression m_enemiesForExtraAmmoPickup = new IntCurveProgression(50, 150, 0, 1);
    public bool m_allowResearchPickups = true;
    public bool m_allowCreditPickups = true;

    // Pods
    public IntLinearProgression m_progToMaxPods = new IntLinearProgression(0, 18, 0, 1);
    /// <summary>
    /// Evaluated at infectionLevel and multiplied into the progression-based pod count, so the
    /// default range of 0 to 1 scales pods from none up to the full count.
    /// </summary>
    public FloatCurveProgression m_infectionLevelToPodScale = new FloatCurveProgression(0, 1, 0, 1);
    public FloatCurveProgression m_progToMaxPodSpread = new FloatCurveProgression(0,1,0,1);
    public FloatCurveProgression m_infectionLevelToPodSpreadScale = new FloatCurveProgression(0, 1, 0, 1);	

    public FloatCurveProgression m_progToMaxEnemyCoverage = new FloatCurveProgression(0, 1, 0, 1);
    public FloatCurveProgression m_infectionToEnemyCoverageScale = new FloatCurveProgression(0, 1, 0, 1);
    /// <summary>
    /// Read at infectionLevel, not progressionLevel; by default the delay runs from 10 down to 3 as
    /// infection rises from 0 to 1.
    /// </summary>
    public FloatCurveProgression m_timeBetweenRespawns = new FloatCurveProgression(10, 3, 0, 1);
    /// <summary>
    /// With both values at 0, the default curve gives no respawns whatever the infection level.
    /// </summary>
    public IntCurveProgression m_maxNumRespawns = new IntCurveProgression(0, 0, 0, 1);


    // Scoring
    public IntCurveProgression m_completeSuccessBonusMoney = new IntCurveProgression( 2000, 2000*6, 0,24);
    public IntCurveProgression m_moneyPerCivilian = new IntCurveProgression( 3000, 3000, 0,20);
    public IntCurveProgression m_moneyPerObjectRepaired = new IntCurveProgression( 3000, 3000, 0,20);
    public IntCurveProgression m_moneyForNeutralization = new IntCurveProgression( 200, 200, 0,20);

    // Hardcore adjustments
    public float m_hardcoreAddEnemiesPerRoomScale = 0.5f;
    public float m_hardcoreNumEnemiesFactorLowDiff = 1.25f;
    public float m_hardcoreNumEnemiesFactorHighDiff = 1.5f;

    public void SetupLevelSpec( ref LevelSpec levelSpec, float progressionLevel, float infectionLevel,float difficulty, int numSoldiers )
    {
        // Fixed for now
		levelSpec.m_gridRows = 400;
		levelSpec.m_gridColumns = 400;
        levelSpec.m_progressionLevel = progressionLevel;
		levelSpec.m_difficultyScale = difficulty;
  

		levelSpec.m_numRooms = m_numRooms.Evaluate( progressionLevel );
        levelSpec.m_numCivilians = m_numCivilians.Evaluate( progressionLevel );
		levelSpec.m_specificCivilians.Clear();
		levelSpec.m_numSpawnBlocks = 1;
		
		levelSpec.m_numObjectsToRepair = m_numObjectsToRepair.Evaluate( progressionLevel );

        levelSpec.m_objectiveDistance = m_distanceToObjective.Evaluate(progressionLevel);
        levelSpec.m_oddsOfSpawningExplosiveObject = m_OddsOfExplosiveObject.Evaluate(progressionLevel);

		// SetupEnemies itself clears nothing, so clearing here keeps one setup's enemy types from
		// mixing with those left by an earlier call on the same LevelSpec.
		levelSpec.m_enemies.Clear();
        levelSpec.m_spawnEnemies.Clear();
        SetupEnemies(ref levelSpec, progressionLevel, infectionLevel, difficulty, numSoldiers);
        SetupEnemyPods(ref levelSpec, progressionLevel, infectionLevel);


        SetupPickups(ref levelSpec, progressionLevel, infectionLevel);
 
        levelSpec.m_ModeType = m_mode;

        levelSpec.m_moneyForCompleteSuccess = m_completeSuccessBonusMoney.Evaluate(progressionLevel );
        levelSpec.m_moneyPerCivilian = m_moneyPerCivilian.Evaluate(progressionLevel );
        levelSpec.m_moneyPerRepairedObject = m_moneyPerObjectRepaired.Evaluate(progressionLevel );
        levelSpec.m_moneyForNeutralization = m_moneyForNeutralization.Evaluate(progressionLevel);
    }

    private void SetupEnemyPods(ref LevelSpec levelSpec, float progressionLevel, float infectionLevel)
    {
        // The pod count is the progression amount times an infection scale, rounded up and floored
        // at 3. For example, 10 × 0.25 = 2.5 ceils to 3, and an infection scale of 0 still yields
        // 3 pods.
        float podsToSpawnFraction = m_progToMaxPods.Evaluate(progressionLevel);

        float podScale = m_infectionLevelToPodScale.Evaluate(infectionLevel);
        levelSpec.m_numPodsToSpawn = Mathf.CeilToInt(podsToSpawnFraction * podScale);
        levelSpec.m_numPodsToSpawn = Mathf.Max(levelSpec.m_numPodsToSpawn, 3 );  // never less than this

        float podSpreadCoverage = m_progToMaxPodSpread.Evaluate(progressionLevel);
        float podSpreadScale = m_infectionLevelToPodSpreadScale.Evaluate(infectionLevel);
        // Spread is the product of both curves, so it is zero whenever either the progression or
        // infection factor is zero.
        levelSpec.m_podSpread = podSpreadCoverage * podSpreadScale;
    }

    // Max coverage within level is 1.0 unless its spawn enemy
    public static float[] GetCoverage( EnemyProgressionSpec[] specs, float progressionLevel)
    {
        // Entries whose m_maxCoverage level range excludes progressionLevel keep 0. Guaranteed
        // entries take their full evaluated coverage first. Active non-guaranteed entries are then
        // scaled together to fill whatever remains of 1.0. For example, with guaranteed 0.3 and
        // two others at 0.2 each, scale = 0.7 / 0.4 = 1.75, giving 0.35 each and a total of 1.0.
        float[] coverages = new float[specs.Length];
        for (int i = 0; i < specs.Length; ++i)
        {
            coverages[i] = 0;
        }

        float totalCoverageGuaranteed = 0;
        for (int i = 0; i < specs.Length; ++i)
        {
            // The range check uses the curve's own min and max levels, so an entry outside them
            // gets 0 instead of the clamped end value that Evaluate would return.
            if (specs[i].m_isGuaranteedCoverage && progressionLevel >= specs[i].m_maxCoverage.m_minLevel && progressionLevel <= specs[i].m_maxCoverage.m_maxLevel)
            {
                coverages[i] = specs[i].m_maxCoverage.Evaluate(progressionLevel);
                totalCoverageGuaranteed += coverages[i];
            }
        }

        float totalCoverageNonGuaranteed = 0;
        for (int i = 0; i < specs.Length; ++i)
        {
            if (!specs[i].m_isGuaranteedCoverage && progressionLevel >= specs[i].m_maxCoverage.m_minLevel && progressionLevel <= specs[i].m_maxCoverage.m_maxLevel)
            {
                coverages[i] = specs[i].m_maxCoverage.Evaluate(progressionLevel);
                totalCoverageNonGuaranteed += coverages[i];
            }
        }

        float scale = (1-totalCoverageGuaranteed) / totalCoverageNonGuaranteed;  // scale coverages to fit up any slack from guaranteed coverage
      
        for (int i = 0; i < specs.Length; ++i)
        {
            // Only non-guaranteed entries with positive coverage are rescaled; guaranteed ones
            // keep their raw value.
            if (coverages[i] > 0 && !specs[i].m_isGuaranteedCoverage)
            {
                coverages[i] *=  scale;
                totalCoverageGuaranteed += coverages[i];
            }
        }

        return coverages;
    }

    private void SetupPickups( ref LevelSpec levelSpec, float progressionLevel,float infectionLevel )
    {
        // Resources.Load with an "as GameObject" cast yields null if the asset is absent at that
        // path.
        GameObject ammoPrefab = Resources.Load("Extraction15/PickUps/AmmoPickup", typeof(GameObject)) as GameObject;
        GameObject creditsPrefab = Resources.Load("Extraction15/PickUps/CreditsPickup", typeof(GameObject)) as GameObject;
		GameObject researchPrefab = Resources.Load("Extraction15/PickUps/ResearchPickup", typeof(GameObject)) as GameObject;
        
        levelSpec.m_pickups.Clear();

        int minNumAmmoPickups = m_numAmmoPickups.Evaluate(progressionLevel);
        // The maximum is the base ammo count plus the extra amount from
        // m_enemiesForExtraAmmoPickup; for example, 3 + 50 gives a range of 3 to 53.
        int maxNumAmmoPickups = m_numAmmoPickups.Evaluate(progressionLevel)+ m_enemiesForExtraAmmoPickup.Evaluate(progressionLevel);
        levelSpec.AddPickup(LevelSpec.ePickupType.AMMO, ammoPrefab, 30, minNumAmmoPickups, maxNumAmmoPickups);
		
		if (m_allowCreditPickups)
		{
            levelSpec.AddPickup(LevelSpec.ePickupType.CREDITS, creditsPrefab,  10, MissionPickupControl.Instance().GetNumCreditPickups(), 0);
		}

        levelSpec.m_numIntelDroppers = 0;
		if (m_allowResearchPickups)
		{
            int numResearchPickups = MissionPickupControl.Instance().GetNumResearchPickups();

            // m_numIntelDroppers was set to 0 just above, so for any research count of at least
            // zero this Min gives 0. No pickups are diverted to droppers, and the field ends at 0.
            int numIntelDroppers = Mathf.Min( numResearchPickups/2 , levelSpec.m_numIntelDroppers );
            levelSpec.m_numIntelDroppers = numIntelDroppers;
            levelSpec.m_numIntelDroppers = 0;
            numResearchPickups -= numIntelDroppers;
            numResearchPickups = Mathf.Max(0,numResearchPickups);  // clip min
            levelSpec.AddPickup( LevelSpec.ePickupType.RESEARCH_POINTS, researchPrefab,  50, numResearchPickups, 0);
		}
        // no upgrade pickups for now
    }

    private void SetupEnemies( ref LevelSpec levelSpec, float progressionLevel, float infectionLevel ,float difficulty, int numSoldiers )
    {
        // Enemy types whose coverage is zero or lower are not added, so only types active at this
        // progression level reach the LevelSpec.
        float[] coverages = GetCoverage( m_enemies, progressionLevel );
        for (int i = 0; i < m_enemies.Length; ++i)
        {
            if (coverages[i] > 0)
            {
                levelSpec.AddEnemyType(m_enemies[i].GetEnemySpec(), coverages[i]);
            }
        }

		// repeat for spawn enemies
		coverages = GetCoverage( m_spawnEnemies, progressionLevel );
		for (int i = 0; i < m_spawnEnemies.Length; ++i)
		{
			if (coverages[i] > 0)
			{
				// For spawn enemies the coverage decides only whether a type is included; the
				// value itself is not passed on.
				levelSpec.AddSpawnEnemyType(m_spawnEnemies[i].GetEnemySpec());
			}
		}



        float enemyCoverage = m_progToMaxEnemyCoverage.Evaluate(progressionLevel );
        float enemyScale = m_infectionToEnemyCoverageScale.Evaluate(infectionLevel );

        // Each soldier beyond the first adds 10 percent, so 4 soldiers give 1 + 3 × 0.1 = 1.3.
        float extraScale = 1 + (numSoldiers-1)*0.1f;  
        levelSpec.m_enemyCoverage = enemyCoverage * enemyScale * extraScale;
        // For example, 0.5 × 1 × 1.3 = 0.65 stays as is, while results outside 0.05 to 2.0 are
        // pinned to those limits.
        levelSpec.m_enemyCoverage = Mathf.Clamp( levelSpec.m_enemyCoverage, 0.05f, 2.0f );  // clip

        levelSpec.m_timeBetweenRespawns = m_timeBetweenRespawns.Evaluate(infectionLevel);

        // Each soldier beyond the first cuts the delay by 10 percent, so with 4 soldiers a 10
        // second delay becomes 7.
        levelSpec.m_timeBetweenRespawns *= ( 1 - (numSoldiers-1)*0.1f);
              
        // The respawn count grows with the same soldier scale and rounds up; for example, 5 × 1.3
        // = 6.5 becomes 7.
        levelSpec.m_maxNumRespawns = Mathf.CeilToInt(m_maxNumRespawns.Evaluate(infectionLevel) * extraScale);
    }
}
