/*
 * Base for components that alter a LevelSpec passed to UpdateLevelSpec.
 */
using UnityEngine;

abstract class LevelSpecMod : MonoBehaviour
{
    public abstract void UpdateLevelSpec(LevelSpec spec);
}
