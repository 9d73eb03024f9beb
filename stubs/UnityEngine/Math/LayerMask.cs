// Stand-in for UnityEngine.LayerMask (Unity engine): a 32-bit mask of layers, and the table of layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Names of the 32 layers; null or empty means unnamed. Only Unity's built-in layers are
		// named here.
		internal static readonly string[] layerNames = BuiltInLayerNames();

		static string[] BuiltInLayerNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// The layer with this name, or -1 when no layer has it.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < layerNames.Length; i++)
				if (layerNames[i] == layerName)
					return i;
			return -1;
		}
	}
}
