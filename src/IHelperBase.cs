/// <summary>
/// The native platform layer as PlatfromHelper sees it. Answers come back as messages to PlatfromHelper
/// (signUpCallback, signErrorCallback, purchaseCallback, PurchaseErrorCallback).
/// </summary>
public interface IHelperBase
{
    void init();

    /// <summary>Requests the user and the remote config; answered through signUpCallback or signErrorCallback.</summary>
    void signUp();

    void reportAppFlyer(string mediaSource);

    /// <summary>Starts a purchase; answered through purchaseCallback or PurchaseErrorCallback.</summary>
    void purchaseItem(string productKey, string productId, string price);

    void feedback();

    string getDeviceId();
}
