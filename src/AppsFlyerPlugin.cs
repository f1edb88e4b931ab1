/*
 * Starts the AppsFlyer SDK with the configured key, then requests conversion data through a named
 * callback object.
 */
using RenveVel;
using UnityEngine;

public class AppsFlyerPlugin
{
    public void Init()
    {
        AppsFlyer.init(AppConfig.AppsFlyer);//这个必须放在最前面，首先执行bundle ID初始化AF账号
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");//这个回调获取转换数据
        Debug.Log("xqxq AppsFlyer  : " + AppConfig.AppsFlyer);
    }
}
