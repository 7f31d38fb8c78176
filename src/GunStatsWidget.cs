/*
 * Fills a gun stats panel. Awake looks up four slider bars and two optional ammo labels by child
 * name, and Init then writes one gun's display values and clip sizes into them, so Awake must have
 * run before Init.
 */
using UnityEngine;

class GunStatsWidget : MonoBehaviour
{
	private UISlider					m_accuracy;
	private UISlider					m_damage;
	private UISlider					m_firerate;
	private UISlider					m_range;
	private UILabel						m_clipSize;
	private UILabel						m_maxClipSize;

	private void	Awake()
	{
		m_accuracy		= GameObjectUtils.GetChildComponent<UISlider>(transform, "AccuracyBar");
		m_damage		= GameObjectUtils.GetChildComponent<UISlider>(transform, "DamageBar");
		m_firerate		= GameObjectUtils.GetChildComponent<UISlider>(transform, "FireRateBar");
		m_range			= GameObjectUtils.GetChildComponent<UISlider>(transform, "RangeBar");

		// The ammo labels are optional: when "AmmoStat" or "StartAmmoStat" is missing, the field
		// stays null and Init skips that label.
		Transform		ammoStat	= GameObjectUtils.FindChildTransform(transform, "AmmoStat");
		if (ammoStat != null)
		{
			m_clipSize		= GameObjectUtils.GetChildComponent<UILabel>(ammoStat, "ValueLabel");
		}

		Transform		startAmmoStat	= GameObjectUtils.FindChildTransform(transform, "StartAmmoStat");
		if (startAmmoStat != null)
		{
			m_maxClipSize		= GameObjectUtils.GetChildComponent<UILabel>(startAmmoStat, "ValueLabel");
		}
	}

	public void		Init(GunStats stats)
	{
		// The four sliders are not null-checked, so every bar must exist under this object.
		m_accuracy.value	= stats.GetStat(GunStats.eStat.Accuracy).GetDisplayValue();
		m_damage.value		= stats.GetStat(GunStats.eStat.Damage).GetDisplayValue();
		m_firerate.value	= stats.GetStat(GunStats.eStat.Firerate).GetDisplayValue();
		m_range.value		= stats.GetStat(GunStats.eStat.Range).GetDisplayValue();
		if (m_clipSize != null)
		{
			m_clipSize.text		= stats.GetClipSize().ToString();
		}
		if (m_maxClipSize != null)
		{
			m_maxClipSize.text	= stats.GetMaxClipSize().ToString();
		}
	}
}
