// Stand-in for the Unity engine (LayerMask): the layer names are the project's, as its code names them.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] g_layerNames = new string[32];

		/// <summary>
		/// Layer names are fixed here, while Unity reads them from the project's Tags and Layers
		/// settings.
		/// </summary>
		static LayerMask()
		{
			string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
			builtIn.CopyTo(g_layerNames, 0);
			string[] user = { "World", "WorldNoBullets", "Enemy", "Player", "PlayerTrigger", "DoorHelperTrigger", "Door", "Scenery",
				"ShootableWorld", "CameraCollision", "ShootableDebris", "NonShootableDebris", "GroundCollision", "ScenarioObjects", "HUD" };
			user.CopyTo(g_layerNames, 8);
		}

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < g_layerNames.Length; i++)
			{
				if (!string.IsNullOrEmpty(g_layerNames[i]) && g_layerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int mask) { LayerMask m = new LayerMask(); m.m_mask = mask; return m; }
	}
}
