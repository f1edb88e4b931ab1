/*
 * Holds a notification's sending GameObject and its untyped arguments, keeping the caller's own
 * array.
 */
using UnityEngine;

public class Notification
{
    public GameObject sender;
    public object[] param;

    public Notification(GameObject sender, object[] param)
    {
        this.sender = sender;
        this.param = param;
    }
}
