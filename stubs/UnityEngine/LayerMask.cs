// Plain stand-in for UnityEngine, written from this project's calls.
// LayerMask: a bit mask of layers; NameToLayer reads the layer table the host fills (EngineHost.SetLayer).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		internal static Dictionary<int, string> names = new Dictionary<int, string>();
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		public static int NameToLayer(string layerName)
		{
			foreach (KeyValuePair<int, string> p in names)
			{
				if (p.Value == layerName) return p.Key;
			}
			return -1;
		}
	}
}
