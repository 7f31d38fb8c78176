/*
 * Drives a warning blip as the doomsday countdown from TimeData runs down. With under 300 seconds
 * left, Update plays the child animations and a "DoomsdayBlip" clip once every seven seconds. From
 * 30 seconds down it switches to a looping coroutine, which runs until the countdown leaves the 0
 * to 300 range. Each coroutine start is preceded by StopAllCoroutines so two never overlap, and
 * OnDisable stops the sound and the animations.
 */
using System.Collections;
using UnityEngine;

internal class DoomsdayEffect : MonoBehaviour
{
	private const float TIME_TO_START_BLIP = 300f;

	private const float TIME_TO_START_BLIP_RECIP = 0.0033333334f;

	private Animation[] m_animations;

	private float m_nextBlipTime = 1f;

	private void Awake()
	{
		// Animations are gathered including inactive children and stopped at once, so nothing
		// plays until a blip is triggered.
		this.m_animations = base.gameObject.GetComponentsInChildren<Animation>(true);
		for (int i = 0; i < this.m_animations.Length; i++)
		{
			Animation animation = this.m_animations[i];
			animation.Stop();
		}
		GameObjectUtils.EnableChildren(base.transform, false, true);
	}

	private void Start()
	{
		// The first blip waits at least five seconds after Start.
		this.m_nextBlipTime = Time.time + 5f;
	}

	private void OnEnable()
	{
		// When enabled with between 2 and 30 seconds left, the loop starts at once rather than
		// waiting for Update.
		if (TimeData.Instance().GetTimeToDoomsday() > 2f && TimeData.Instance().GetTimeToDoomsday() < 30f)
		{
			base.StartCoroutine(this.PlayAnimationsLooped());
		}
	}

	private void OnDisable()
	{
		if (GeneralAudioManager.Instance())
		{
			GeneralAudioManager.Instance().StopClip("DoomsdayBlip");
		}
		for (int i = 0; i < this.m_animations.Length; i++)
		{
			Animation animation = this.m_animations[i];
			if (animation != null)
			{
				animation.Stop();
			}
		}
		GameObjectUtils.EnableChildren(base.transform, false, false);
	}

	private void Update()
	{
		float timeToDoomsday = TimeData.Instance().GetTimeToDoomsday();
		if (timeToDoomsday > 0f)
		{
			if (timeToDoomsday < TIME_TO_START_BLIP && Time.time > this.m_nextBlipTime)
			{
				// For example, with 120 seconds left a single blip plays and the next is due seven
				// seconds later; with 20 seconds left the loop starts instead.
				if (timeToDoomsday > 30f)
				{
					this.m_nextBlipTime = Time.time + 7f;
					base.StopAllCoroutines();
					base.StartCoroutine(this.PlayAnimationsOnce());
				}
				else
				{
					// Only Start otherwise sets this field, so MaxValue stops Update from
					// triggering again and the loop coroutine carries the effect from here on.
					this.m_nextBlipTime = float.MaxValue;
					base.StopAllCoroutines();
					base.StartCoroutine(this.PlayAnimationsLooped());
				}
			}
		}
	}

	private IEnumerator PlayAnimationsLooped()
	{
		GeneralAudioManager.Instance().PlayClip("DoomsdayBlip", 1f, true);
		GameObjectUtils.EnableChildren(base.transform, true, true);
		for (int i = 0; i < this.m_animations.Length; i++)
		{
			Animation anim = this.m_animations[i];
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Play();
		}
		while (TimeData.Instance().GetTimeToDoomsday() > 0f && TimeData.Instance().GetTimeToDoomsday() < TIME_TO_START_BLIP)
		{
			yield return 0;
		}
		for (int i = 0; i < this.m_animations.Length; i++)
		{
			Animation anim = this.m_animations[i];
			anim.Stop();
		}
		GameObjectUtils.EnableChildren(base.transform, false, true);
		GeneralAudioManager.Instance().StopClip("DoomsdayBlip");
		yield break;
	}

	private IEnumerator PlayAnimationsOnce()
	{
		AudioSource source = GeneralAudioManager.Instance().PlayClip("DoomsdayBlip", 0.5f, false);
		GameObjectUtils.EnableChildren(base.transform, true, true);
		for (int i = 0; i < this.m_animations.Length; i++)
		{
			Animation anim = this.m_animations[i];
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Play();
		}
		// The animations keep looping until the one-shot clip's AudioSource stops, which ties the
		// visual blip to the length of the sound.
		while (source.isPlaying)
		{
			yield return 0;
		}
		for (int i = 0; i < this.m_animations.Length; i++)
		{
			Animation anim = this.m_animations[i];
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Stop();
		}
		GameObjectUtils.EnableChildren(base.transform, false, true);
		yield break;
	}
}
