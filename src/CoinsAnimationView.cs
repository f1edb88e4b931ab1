/*
 * Coin reward animation that shows the amount as "x" plus the number and sends twelve coin images
 * out of the chest to random points, then into the coin icon. When the last coin arrives, it
 * closes any BuyCoinsView above it and this window, then sends IAP_ANIM_DONE.
 */
using BSKCore;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoinsAnimationView : MonoBehaviour
{
    [SerializeField] private Animator increasedCoinAnimator;
    [SerializeField] private GameObject coinItem;
    [SerializeField] private GameObject chest;
    [SerializeField] private Image coinImg;
    [SerializeField] private Text _IncreasedCoins;
    private GameObject hostView;



    private void Start()
    {
    
    }

    private void Update()
    {

    }

    public void IncreaseCoins(int number)
    {
        _IncreasedCoins.text = "x" + number;
        coinFlyAnimation();
    }
    public void IncreaseCoins(GameObject obj,int number)
    {
        _IncreasedCoins.text = "x" + number;
        coinFlyAnimation();
        hostView = obj;
    }
    private void coinFlyAnimation()
    {
        increasedCoinAnimator.enabled = true;
        float x = 0;
        float y = 0;
        // x and y are drawn independently, so the scatter points fill a 300 by 300 square around
        // the chest, not a circle.
        float radius = 150;
        // The window closes when the last of the twelve coins lands.
        int flying = 12;
        for (int i = 0; i < 12;i++)
        {
            x = Random.Range(-radius, radius);
            y = Random.Range(-radius, radius);
            GameObject go = Instantiate(coinItem, Vector3.zero, Quaternion.Euler(Vector3.zero), chest.transform);
            Image image = go.GetComponent<Image>();
            image.color = new Color(1, 1, 1, 0);
            go.transform.localPosition = image.gameObject.transform.localPosition;
            var sequence = DOTween.Sequence();
            // Independent update makes the coins move on unscaled time, so a slowed Time.timeScale
            // does not slow them.
            sequence.SetUpdate(UpdateType.Normal, true);
            sequence.Append(go.transform.DOLocalMove(new Vector3(x, y, 0), 0.15f).SetDelay(Random.Range(0f,0.25f)));
            sequence.Join(image.DOFade(1,0.25f)).
                    Append(go.transform.DOLocalMove(coinImg.transform.localPosition, 0.5f).SetDelay(0.25f)).AppendCallback(
                    ()=>
                    {
                        // flying is shared by all twelve closures; each landing coin counts it
                        // down, and only the twelfth to land goes on to close the windows.
                        if (--flying > 0)
                        {
                            return;
                        }
                        BuyCoinsView view = gameObject.GetComponentInParent<BuyCoinsView>();
                        if (view)
                        {
                            view.OnClickClose();
                        }

                        BSKUtil.WindowUtil.CloseWindow(gameObject);
                    }).OnComplete(
                    ()=>
                    {
                        // Only the completion of the sequence whose callback reached zero sends
                        // the notification, because earlier completions still see a count above
                        // zero.
                        if (flying == 0)
                        {
                            Singleton<NotificationController>.Instance.SendNotification(NotificationName.IAP_ANIM_DONE);
                        }
                    });
        }
    }
}
