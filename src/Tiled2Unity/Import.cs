using System;

using UnityEngine;

namespace Tiled2Unity
{
	// This component is in the Tile-To-Unity Importer project
	// Remove this component at runtime
	public class ImportBehaviour : MonoBehaviour
	{
		public string ImportName;

		/// <summary>
		/// Logs an error every frame for as long as the component stays in the scene.
		/// </summary>
		void Update()
		{
			// This component is in the Tmx to Unity Importer project
			// Remove this component at runtime
			Debug.LogError(String.Format("ImportBehaviour {0} left in scene after importing. Check if import was successful and remove this object from scene {1}", ImportName, gameObject.name));
		}
	}

	/// <summary>
	/// Empty component, with no behaviour of its own.
	/// </summary>
	public class SortingLayerExposed : MonoBehaviour
	{
	}
}
