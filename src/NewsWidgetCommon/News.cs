/*
 * Holds one ticker news item: its kind, an optional helicopter and location, its text, its globe
 * coordinates, and an absolute expiry time set 30 seconds after construction from Time.time.
 */
using UnityEngine;

namespace NewsWidgetCommon
{
	public class News
	{
		private const float NEWS_PERSIST_TIME = 30;
		
		public enum Type
		{
			RedChopperFinished,
			YellowChopperFinished,
			HelicopterFullyRefueled,
			ProtectFinished,
			LocationInfected
		}

		public Type m_type;
		public HelicopterData m_helicopter;
		public GlobeLocationData m_location;
		public float m_timeout;
		public string m_text;
		public Quaternion m_coords;

		public News(Type type)
		{
			m_type = type;
			m_timeout = Time.time + NEWS_PERSIST_TIME;
		}
	}
}
