/*
 * Writes each listed light's color, attenuation and position or direction into numbered global
 * shader properties on Awake, also in edit mode, so shaders can read lights by slot.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightSystem : MonoBehaviour {
	[SerializeField]
	private Light[] lights;

	private void Awake () {
		UpdateParams();
	}
		
	private void UpdateParams () {
		if (lights != null) {
			for (int i = 0; i < lights.Length; i++) {

				var light = lights[i];

				Color color = light.color;
				// A disabled light writes black, so it adds no light but keeps its slot index.
				if (!light.enabled) color = Color.black;

				Shader.SetGlobalColor("_CustomLightColor" + i, color * light.intensity);

				switch (light.type) {
					case LightType.Point:
					case LightType.Spot:
						// For example, a range of 5 gives 25/25 = 1.
						Shader.SetGlobalVector("_CustomLightAttenuation" + i, new Vector4(0, 0, 25f/(light.range*light.range), 0));
						Vector3 p = light.transform.position;
						Shader.SetGlobalVector("_CustomLightPosition" + i, new Vector4(p.x, p.y, p.z, 1));
						break;
					case LightType.Directional:
						Shader.SetGlobalVector("_CustomLightAttenuation" + i, new Vector4(0, 0, 0, 0));
						// Stores the direction opposite the light's forward axis, with w 0 where
						// positional lights use w 1.
						Vector4 d = (light.transform.rotation * new Vector3(0, 0, -1)).normalized;
						Shader.SetGlobalVector("_CustomLightPosition" + i, new Vector4(d.x, d.y, d.z, 0));
						break;
				}
			}
		}
	}
}
