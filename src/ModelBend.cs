/*
 * Pushes a bend offset into the _QOffset vector of the materials on the CurvedObj objects, with
 * ShaderType choosing the route. Route 0 handles mesh and trail renderers whose shader is in a
 * fixed name table. Route 1 handles NGUI sprite atlas and label font materials, switching them to
 * the global shaders. Route 2 puts labels back on the font shader that route 1 saved. The first
 * instance to Start builds the static name table and publishes its inspector font and sprite
 * shaders as the globals, and each Start then applies the static BlendAngle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelBend : MonoBehaviour 
{
	
	public static float BlendAngle = 10;
    public static float Brightness = 2;

	public int ShaderType;

	public Shader m_fontShader = null;
    public Shader m_spriteShader = null;
    public static Shader GlobalBaseFontShader;
    public static Shader GlobalFontShader;
    public static Shader GlobalSpriteShader;
	
	public GameObject[] CurvedObj = null;
	
	protected static Dictionary<string, int> m_shaders = null;



    void Start() {

		// Only the first Start fills the table, so only that instance's m_fontShader and
		// m_spriteShader become the globals, and later instances' fields are ignored.
		if (m_shaders == null) { 

			m_shaders = new Dictionary<string, int>();
			
			m_shaders.Add("Custom/Curved",1);

            m_shaders.Add("Shader Forge/EmissionColor_Ref", 1);

			m_shaders.Add("Custom/Particles/Alpha Blended+100_Curved", 1);
			m_shaders.Add("Custom/Particles/Additive", 1);
			m_shaders.Add("Custom/Particles/Alpha Blended", 1);
			m_shaders.Add("Custom/Particles/Additive (Soft)", 1);
			m_shaders.Add("Custom/Particles/Multiply", 1);
            m_shaders.Add("Custom/Particles/Particle_yingzi", 1);


            m_shaders.Add("Custom/Simple_VertexColor01", 1);

            m_shaders.Add("Shader Forge/diffuse_Rim_lerp_UVpan", 1);
            m_shaders.Add("Shader Forge/Examples/LightCone", 1);
            m_shaders.Add("Shader Forge/Skills ball", 1);
            m_shaders.Add("Shader Forge/30Shader", 1);
			m_shaders.Add("Shader Forge/huan", 1);
			m_shaders.Add("Shader Forge/zhaozi", 1);
            m_shaders.Add("Shader Forge/zhizhao", 1);
            m_shaders.Add("Shader Forge/airplane", 1);
            m_shaders.Add("Shader Forge/shandian", 1);


            m_shaders.Add("Shader Forge/NewShader", 1);   

            m_shaders.Add("Shader Forge/lvse", 1); 

            m_shaders.Add("Shader Forge/zaoze", 1);

            m_shaders.Add("Shader Forge/shizifeidao", 1);

            m_shaders.Add("Shader Forge/fu l", 1);



            if (m_fontShader != null) {
                GlobalFontShader = m_fontShader;
            }

            if (m_spriteShader != null) {
                GlobalSpriteShader = m_spriteShader;
            }
		}
		setBlendOffset(BlendAngle);
	}
	
	/// <summary>
	/// 设置效果颜色
	/// </summary>
	/// <param name="color"></param>
	public void setColor(Color color)
	{
		// Only the first object in CurvedObj is tinted, and only on materials whose shader name
		// contains Curved.
		if (CurvedObj == null || CurvedObj.Length <= 0) {
			return;		
		}
		
		Material[] mtls = CurvedObj[0].renderer.materials;
		for(int j = 0; j < mtls.Length; j ++)
		{
			Shader shader=mtls[j].shader;
			if (shader.name.Contains("Curved")) {
				mtls[j].SetColor("_TintColor", color);
			}
		}
	}
	
	/// <summary>
	/// 设置效果偏移值
	/// </summary>
	/// <param name="angle">角度</param>
	public void setBlendOffset(float angle)
	{
		if (CurvedObj == null || CurvedObj.Length <= 0) {
			return;		
		}

		// A ShaderType with no matching case leaves every material unchanged.
		switch (ShaderType) {
		case 0:
			
			for(int i = 0; i < CurvedObj.Length; i++){
				
				Renderer renderer = CurvedObj[i].renderer;
                setRendererOffset(renderer, angle);

				// GetComponent returns null when the object has no trail, and setRendererOffset
				// skips a null renderer.
				TrailRenderer render = CurvedObj[i].GetComponent<TrailRenderer>();
                setRendererOffset(render, angle);
			}
			
			break;

		case 1:
                //UISprite和UILabel需要创建自己的材质球，并动态设置shader以及属性。使用instantiate的方式会创建一个新的材质球；
                //后续修改主材质球属性，克隆材质球不会自动更新内部属性。所以，需要动态更新new出来的材质球。故，每次切换场景都一起处理

			for(int i = 0; i < CurvedObj.Length; i ++){

                UISprite sprite = CurvedObj[i].GetComponent<UISprite>();
                if (sprite != null) {
                    // This is the atlas's material rather than one per sprite, so the change
                    // applies wherever that material is used.
                    Material material = sprite.atlas.spriteMaterial;
                    if (material != null){
                        material.shader = GlobalSpriteShader;
                        material.SetVector("_QOffset", new Vector4(angle, -25, 0, 0));
                    }
                }
				
				UILabel label = CurvedObj[i].GetComponent<UILabel>();
                if (label != null) {
                    Material material = label.trueTypeFont.material;
                    if (material != null) {

                        string name = material.shader.name;
                        if (name == "GUI/Text Shader") {//GUI/Text Shader

                            // The first stock text shader found is remembered so route 2 can
                            // restore it. Labels on any other shader keep it and only receive the
                            // offset.
                            if (GlobalBaseFontShader == null){
                                GlobalBaseFontShader=material.shader;
                            }

                            material.shader = GlobalFontShader;
                        }

                        material.SetVector("_QOffset", new Vector4(angle, -25, 0, 0));
                    }
                }
			}
			break;

        case 2:
            // Nothing is restored until a route-1 call has captured the original text shader.
            if (GlobalBaseFontShader != null) {

                for (int i = 0; i < CurvedObj.Length; i++) {
                    
                    UILabel label = CurvedObj[i].GetComponent<UILabel>();
                    if (label != null) {
                        Material material = label.trueTypeFont.material;
                        if (material != null) {

                            string name = material.shader.name;
                            if (name == "Custom/Unlit/Text") {
                                material.shader = GlobalBaseFontShader;
                            }
                        }
                    }
                }
            }
            break;
		}
	}
	private void setRendererOffset(Renderer renderer, float angle)
	{
		if (renderer != null){
			// Each material is matched by its exact shader name against the table built in Start.
			Material[] mtls = renderer.materials;
			for(int j = 0; j < mtls.Length; j ++){
				Shader shader=mtls[j].shader;
				
				if(m_shaders.ContainsKey(shader.name))
				{
					// Called with the default BlendAngle of 10 this sets _QOffset to (10, -25, 0, 0).
					// Materials whose shader name is not in the list are left untouched.
					mtls[j].SetVector("_QOffset", new Vector4(angle, -25, 0, 0));
					// Brightness is static, so every matched material gets the same value, which
					// is 2 unless changed.
					mtls[j].SetFloat("_Brightness", Brightness);
				}
			}
		}
	}

	void Update() {

	}
}
