// Stand-in for the game's native Android layer: answers the way the Java side does, through UnitySendMessage to
// the GameObject "Platform_oc" (PlatfromHelper), on the main thread.
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// signUp answers signUpCallback with the bundled remote-config document (Resources "data/json") whose
/// user.user_id is this install's id (signErrorCallback if the document is missing). A purchase answers
/// PurchaseErrorCallback, or purchaseCallback when a test has set NextPurchasePaid (cleared by that purchase).
/// </summary>
public class AndroidHelper : IHelperBase
{
    public const string ReceiverName = "Platform_oc";
    public const string InstallIdKey = "native_install_id";
    public const string RemoteConfigPath = "data/json";

    private static readonly AndroidHelper instance = new AndroidHelper();

    private AndroidHelper()
    {
    }

    public static AndroidHelper Instance
    {
        get { return instance; }
    }

    /// <summary>Set by a test: the next purchaseItem is paid. Cleared by that purchase.</summary>
    public static bool NextPurchasePaid { get; set; }

    public void init()
    {
    }

    // The answer comes a moment later, as the native sign-up's network reply does (after the first window opens).
    public void signUp()
    {
        Engine.Schedule(0.5f, () =>
        {
            TextAsset document = Resources.Load(RemoteConfigPath) as TextAsset;
            if (document == null)
            {
                Send("signErrorCallback", "remote config document missing: " + RemoteConfigPath);
                return;
            }

            JsonData config = JsonMapper.ToObject(document.text);
            if (!config.Keys.Contains("user") || !config["user"].IsObject)
            {
                JsonData user = new JsonData();
                user.SetJsonType(JsonType.Object);
                config["user"] = user;
            }

            config["user"]["user_id"] = getDeviceId();
            Send("signUpCallback", config.ToJson());
        });
    }

    public void reportAppFlyer(string mediaSource)
    {
    }

    public void purchaseItem(string productKey, string productId, string price)
    {
        bool paid = NextPurchasePaid;
        NextPurchasePaid = false;

        JsonData answer = new JsonData();
        answer["product_key"] = productKey ?? string.Empty;
        answer["product_id"] = productId ?? string.Empty;
        answer["price"] = price ?? string.Empty;
        if (!paid)
        {
            answer["error"] = "not paid";
        }

        string result = answer.ToJson();
        Engine.Post(() => Send(paid ? "purchaseCallback" : "PurchaseErrorCallback", result));
    }

    public void feedback()
    {
    }

    public string getDeviceId()
    {
        string id = PlayerPrefs.GetString(InstallIdKey, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(InstallIdKey, id);
            PlayerPrefs.Save();
        }

        return id;
    }

    public void rateUsOnGooglePlay()
    {
    }

    private static void Send(string method, string message)
    {
        GameObject receiver = GameObject.Find(ReceiverName);
        if (receiver != null)
        {
            receiver.SendMessage(method, message);
        }
    }
}
