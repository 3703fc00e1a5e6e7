/*
 * Sets the skybox by current sector, falling back to the last material when too few are given.
 */
using UnityEngine;

public class SkyboxManager : MonoBehaviour
{
	public Material[] skyboxMaterials;
	
	void Awake ()
	{
		if (skyboxMaterials.Length > 0) {
			var skyboxIndex = Mathf.Min(Level.Current.NumSector() - 1, skyboxMaterials.Length - 1);
			RenderSettings.skybox = skyboxMaterials[skyboxIndex];
		}
	}
}
