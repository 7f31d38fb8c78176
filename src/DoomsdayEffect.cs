using System.Collections;
using UnityEngine;

/// <summary>
/// Doomsday countdown warning: single blips every 7 seconds under 300 seconds left, then a
/// continuous loop from 30 seconds.
/// </summary>
internal class DoomsdayEffect : MonoBehaviour
{
	private const float TIME_TO_START_BLIP = 300f;

	private const float TIME_TO_START_BLIP_RECIP = 0.0033333334f;

	private Animation[] m_animations;

	private float m_nextBlipTime = 1f;

	private void Awake()
	{
		this.m_animations = base.gameObject.GetComponentsInChildren<Animation>(true);
		Animation[] animations = this.m_animations;
		for (int i = 0; i < animations.Length; i++)
		{
			Animation animation = animations[i];
			animation.Stop();
		}
		// Animations are stopped and children hidden, so nothing shows until a blip starts.
		GameObjectUtils.EnableChildren(base.transform, false, true);
	}

	private void Start()
	{
		// First blip no sooner than 5 seconds after start.
		this.m_nextBlipTime = Time.time + 5f;
	}

	private void OnEnable()
	{
		// Re-enabling within the final window restarts the loop at once, because Update will not
		// start it again after nextBlipTime was pushed out.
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
		Animation[] animations = this.m_animations;
		for (int i = 0; i < animations.Length; i++)
		{
			Animation animation = animations[i];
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
			if (timeToDoomsday < 300f && Time.time > this.m_nextBlipTime)
			{
				if (timeToDoomsday > 30f)
				{
					this.m_nextBlipTime = Time.time + 7f;
					base.StopAllCoroutines();
					base.StartCoroutine(this.PlayAnimationsOnce());
				}
				else
				{
					// float.MaxValue stops further blip scheduling; the loop runs until the
					// countdown leaves the window.
					this.m_nextBlipTime = 3.40282347E+38f;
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
		Animation[] array = this.m_animations;
		for (int i = 0; i < array.Length; i++)
		{
			Animation anim = array[i];
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Play();
		}
		// Exits once time reaches zero or rises back above 300.
		while (TimeData.Instance().GetTimeToDoomsday() > 0f && TimeData.Instance().GetTimeToDoomsday() < 300f)
		{
			yield return 0;
		}
		Animation[] array2 = this.m_animations;
		for (int i = 0; i < array2.Length; i++)
		{
			Animation anim2 = array2[i];
			anim2.Stop();
		}
		GameObjectUtils.EnableChildren(base.transform, false, true);
		GeneralAudioManager.Instance().StopClip("DoomsdayBlip");
		yield break;
	}

	private IEnumerator PlayAnimationsOnce()
	{
		AudioSource source = GeneralAudioManager.Instance().PlayClip("DoomsdayBlip", 0.5f, false);
		GameObjectUtils.EnableChildren(base.transform, true, true);
		Animation[] array = this.m_animations;
		for (int i = 0; i < array.Length; i++)
		{
			Animation anim = array[i];
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Play();
		}
		// The single blip lasts exactly as long as its audio clip.
		while (source.isPlaying)
		{
			yield return 0;
		}
		Animation[] array2 = this.m_animations;
		for (int i = 0; i < array2.Length; i++)
		{
			Animation anim2 = array2[i];
			anim2.wrapMode = WrapMode.Loop;
			anim2.Rewind();
			anim2.Stop();
		}
		GameObjectUtils.EnableChildren(base.transform, false, true);
		yield break;
	}
}
