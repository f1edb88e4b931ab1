/*
 * Keeps a single star as a child of this object, reused and moved to a random spot on each
 * CARDS_READY until STOP_CREATING_STAR arrives.
 */
using UnityEngine;
using BSKCore;

public class StarController : MonoBehaviour {

    public GameObject StarPrefab;
    GameObject star;

    private bool isCreating;
    void Start() {
        isCreating = true;
        StarPrefab = Resources.Load("Prefabs/Star") as GameObject;
        CreateStar();
    }

    void OnEnable()
    {
        Singleton<NotificationController>.Instance.AddNotificationListener((uint)NOTIFICATION_ENUM.CARDS_READY, CreateStar);
        Singleton<NotificationController>.Instance.AddNotificationListener((uint)NOTIFICATION_ENUM.STOP_CREATING_STAR, StopCreating);
    }

    void OnDisable()
    {
        Singleton<NotificationController>.Instance.RemoveEventListener((uint)NOTIFICATION_ENUM.CARDS_READY, CreateStar);
        Singleton<NotificationController>.Instance.RemoveEventListener((uint)NOTIFICATION_ENUM.STOP_CREATING_STAR, StopCreating);
    }

    private Vector3 RandomStarPosition() {
        // Integer Random.Range excludes the upper bound, so x falls in -150..149 and y in
        // -460..319.
        return new Vector3(Random.Range(-150, 150), Random.Range(-460, 320), 0);
    }
    private void StopCreating(Notification notification) {
        isCreating = false;
        if (star != null) {
            star.SetActive(false);
        }
    }
    private void CreateStar(Notification notification = null) {
        // GetComponentInChildren finds only active children by default, so this hides the star
        // only when it is currently shown.
        if (GetComponentInChildren<StarCollision>() && star != null) {
            star.SetActive(false);
        }
        // Once stopped, no star is created or shown again by this component.
        if (!isCreating) {
            return;
        }
        if (star == null) {
            // Instantiated once; every later call reuses this same object.
            star = Instantiate(StarPrefab, RandomStarPosition(), new Quaternion(0, 0, 0, 0));
            star.AddComponent<SelfHide>();
        }
        star.transform.SetParent(gameObject.transform);
        star.transform.localPosition = RandomStarPosition();
        star.transform.localScale = new Vector3(1, 1, 1);

        // RectTransform's localPosition is the same property as the transform's, so this later
        // random position is the one kept.
        star.GetComponent<RectTransform>().localPosition = RandomStarPosition();
        star.SetActive(true);
    }
}
