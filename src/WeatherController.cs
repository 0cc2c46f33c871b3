/*
 * Builds the stage's sky and weather visuals at start. The stage's weather id from the Lua stage
 * table selects an entry in mWeathersInfo, whose sky and weather values choose prefabs by number.
 * Both are parented under this object. The sky stays visible. The weather effect, if its prefab
 * loads, starts inactive and is switched when this trigger meets objects named weatheropen or
 * weatherclose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleFramework;
using LuaInterface;
public class WeatherController : MonoBehaviour
{
	[Serializable]
	public enum Sky{
		Daytime, Moon, Cloud
	}
	[Serializable]
	public enum Weather{
		Normal, Rain, Snow, Lighting, RainLighting
	}

    [Serializable]
    public class WeatherInfo
    {
        public Sky sky;
        public Weather weather;
    }

	public WeatherInfo[] mWeathersInfo;

    public GameObject[] mLightings;

    List<GameObject> mWeatherObjs;

    void Start()
    {
        // 获取当前关卡天气信息
        int stageid = GameAttribute.StageId;
        object value = LuaManager.callFunctionWithOneParam(
            "xlsdata/ld_stage", "LuaData_stage.quickseekValue", stageid, "weather");
        int weatherid = Util.Int(value);
        // Ids outside 0 to 6 fall back to entry 0, and the chosen index must exist in
        // mWeathersInfo.
        if (weatherid < 0 || weatherid > 6)
        {
            weatherid = 0;
        }

        mWeatherObjs = new List<GameObject>();
        
        WeatherInfo weatherinfo = mWeathersInfo[weatherid];
        Sky sky = weatherinfo.sky;
        Weather weather = weatherinfo.weather;

        // load sky 也可以通过播放当前天气粒子的时候插入不同天空贴图等进行修改
        string skypath = string.Format("Prefabs/sky/sky_{0}", (int)sky);
        UnityEngine.Object skyobj = AssetsManager.Load(skypath);
        GameObject skyeffect = (GameObject)Instantiate(skyobj);
        // Local values are saved before parenting and put back afterwards. Setting the parent
        // keeps the world pose, so without this the prefab's authored offsets would not apply
        // relative to this object.
        Vector3 position = skyeffect.transform.localPosition;
        Vector3 rotation = skyeffect.transform.localEulerAngles;
        Vector3 scale = skyeffect.transform.localScale;
        skyeffect.transform.parent = this.transform;
        skyeffect.transform.localPosition = position;
        skyeffect.transform.localEulerAngles = rotation;
        skyeffect.transform.localScale = scale;

        // load weather
		string weatherpath = string.Format("Prefabs/effect/weather/Weather_{0}", (int)weather);
		UnityEngine.Object weatherobj = AssetsManager.Load(weatherpath);
        // A missing weather prefab is tolerated: the list stays empty, and OnTriggerEnter then
        // returns early.
        if (weatherobj != null)
        {
            GameObject weatherEffect = (GameObject)Instantiate(weatherobj);
            position = weatherEffect.transform.localPosition;
            rotation = weatherEffect.transform.localEulerAngles;
            scale = weatherEffect.transform.localScale;
            weatherEffect.transform.parent = this.transform;
            weatherEffect.transform.localPosition = position;
            weatherEffect.transform.localEulerAngles = rotation;
            weatherEffect.transform.localScale = scale;
            weatherEffect.SetActive(false);

            mWeatherObjs.Add(weatherEffect);
        }
    }
    void OnTriggerEnter(Collider e)
    {
        if (mWeatherObjs == null || mWeatherObjs.Count <= 0)
        {
            return;
        }
        // Matching is by object name; each switch turns every stored weather effect on or off
        // together.
        if (e.gameObject.name == "weatherclose")
        {
            foreach (GameObject weatherobj in mWeatherObjs)
            {
                weatherobj.SetActive(false);
            }
        }
        else if (e.gameObject.name == "weatheropen")
        {
            foreach (GameObject weatherobj in mWeatherObjs)
            {
                weatherobj.SetActive(true);
            }
        }
    }
}
