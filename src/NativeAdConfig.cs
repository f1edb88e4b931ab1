/*
 * Native ad settings asset. It holds inspector defaults for an on/off switch, an impression count
 * and a list of ad placements, all of which LoadRemoteConfig can overwrite from a JSON string held
 * by CommonDataManager. Each remote key is applied only when present, so missing keys keep their
 * current values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenveVel;
using LitJson;
using UnityEngine;

[CreateAssetMenu(menuName = "Config/NativeAd Config")]
public class NativeAdConfig : ScriptableObject
{
    [SerializeField]
    public List<NativeAds> NativeAds;
    public bool Enable = true;
    public int EveryImpressionTime = 3;

    void OnEnable()
    {
    }
    /// <summary>
    /// 从远程配置中重置值
    /// </summary>
    public void LoadRemoteConfig()
    {
        String configStr = Singleton<CommonDataManager>.Instance.NativeAdConfig;
        Debug.Log("remote native ad config : " + configStr);
        // A null or empty remote string turns native ads off instead of keeping the inspector
        // value.
        if (!String.IsNullOrEmpty(configStr))
        {
            JsonData configData = JsonMapper.ToObject(configStr);
            //解析enable
            if (JsonDataContainsKey(configData, "enable"))
            {
                Enable = (bool)configData["enable"];
            }
            //解析
            if (JsonDataContainsKey(configData, "maxImpressionTime"))
            {
                // The remote key maxImpressionTime feeds the EveryImpressionTime field.
                EveryImpressionTime = (int)configData["maxImpressionTime"];
            }
            //解析广告数组
            if (JsonDataContainsKey(configData, "native_ad"))
            {
                JsonData adArray = configData["native_ad"];
                // Only the array mapping is guarded. The list is cleared only after mapping
                // succeeds, so a malformed array leaves the previous placements in place.
                try
                {
                    // The array is turned back into JSON text so JsonMapper can map it onto typed
                    // NativeAds objects.
                    List<NativeAds> nativeArray = JsonMapper.ToObject<List<NativeAds>>(adArray.ToJson());
                    this.NativeAds.Clear();
                    this.NativeAds.AddRange(nativeArray);
                }
                catch (Exception)
                {

                }
            }
        }
        else
        {
            Enable = false;
        }
    }
    /// <summary>
    /// Returns false for a null value, a non-object value, or a value not exposing IDictionary.
    /// Otherwise it reports whether the key exists.
    /// </summary>
    static bool JsonDataContainsKey(JsonData data, string key)
    {
        var keyIncluded = false;
        if (data == null)
            return keyIncluded;
        if (!data.IsObject)
            return keyIncluded;

        var dic = data as System.Collections.IDictionary;
        if (dic == null)
            return keyIncluded;

        if (dic.Contains(key))
            keyIncluded = true;

        return keyIncluded;
    }
}


[System.Serializable]
public class NativeAds
{
    /// <summary>
    /// 广告位置名
    /// </summary>
    [SerializeField]
    public String name;
    /// <summary>
    /// 广告位ID
    /// </summary>
    [SerializeField]
    public String placement_id;
    /// <summary>
    /// 广告位顺序
    /// </summary>
    [SerializeField]
    public int order;
    /// <summary>
    /// 广告位开关
    /// </summary>
    [SerializeField]
    public bool enable;
    /// <summary>
    /// 广告加载重试次数
    /// </summary>
    [SerializeField]
    public int retry_limit;
}
