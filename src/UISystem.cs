/*
 * Central UI entry point that opens pooled info and confirm pop-ups, a generic loading display and
 * queued notifications. Notifications show one at a time. Each request enqueues a deferred action
 * keyed by a timestamp string, and the action runs only when its item reaches the head of the
 * queue, recording the spawned object under that key. When a UIAnimator reports a returned element
 * that is a tracked notification, the head item leaves both the queue and the dictionary and the
 * next one plays. Init must run first, because it makes the subscription that lets the queue
 * advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISystem : VELTEREL_WB_Singleton<UISystem>, IInitCallBack
{

    /// <summary>
    /// The last loading display taken from the pool, kept so that ShowGenericLoading can return it
    /// before taking another.
    /// </summary>
    GameObject genericLoadingCanvas;
    // public methods
    public void Init(Action callBack)
    {
        // Without this subscription the queue never moves past its first notification.
        UIAnimator.uiElementReturnedBack += HandleuiElementReturnedBack;
        InitComplete();
        callBack();
    }

    void InitComplete()
    {
        UISplashScreen.UnRegisterSingleton(gameObject);
    }

    void HandleuiElementReturnedBack(GameObject obj)
    {
        // Only the head item's action has run, so the dictionary can hold only its object; a
        // returned element that is not in it is ignored.
        if (notificationQ.Count > 0 && notificationObjRefDict.Values.Contains(obj))
        {
            // The key is removed before dequeuing because Peek needs the head item still in place.
            notificationObjRefDict.Remove(notificationQ.Peek().ID);
            notificationQ.Dequeue();
            ShowNextNotification();
        }
    }

    public void OpenInfoPopUp(string info, string iconID = "")
    {
        var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoPopUp");
        obj.GetComponent<UIPopUpHelper>().Initialize(info, iconID);
    }

    public void OpenInfoPopUp(string info, Action<bool> callbackOnConfirm)
    {
        var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoPopUp");
        obj.GetComponent<UIPopUpHelper>().Initialize(info, callbackOnConfirm);
    }

    public void OpenInfoPopUp(string info,string iconID, Action<bool> callbackOnConfirm)
    {
        var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoPopUp");
        // Passes an empty title so that this info pop-up uses the same helper overload as the
        // confirm menus.
        obj.GetComponent<UIPopUpHelper>().Initialize(info, string.Empty, callbackOnConfirm,iconID);
    }

    public void OpenConfirmPopUp(string message, string Title, Action<bool> onConfirmAction)
    {
        var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_ConfirmMenu");
        obj.GetComponent<UIPopUpHelper>().Initialize(message, Title, onConfirmAction);
    }

    public void OpenConfirmPopUp(string message, string Title, Action<bool> onConfirmAction, string iconID)
    {
        var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_ConfirmMenu");
        obj.GetComponent<UIPopUpHelper>().Initialize(message, Title, onConfirmAction, iconID);
    }

    public enum NotificationLocation
    {
        Top,
        Middle,
    }

    public void ShowGenericUINotification(string message, NotificationLocation loc = NotificationLocation.Top)
    {
        // The current time as text is the key that links this queue item to its spawned object in
        // notificationObjRefDict.
        var ins_id = System.DateTime.Now.ToString();
        // Deferred: the pooled object is fetched when this item reaches the queue head, not when
        // the request is made.
        Action playAction = () =>
        {
            GameObject obj;
            if (loc == NotificationLocation.Top)
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotification");
            }
            else
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotificationMiddle");
            }
            obj.GetComponent<UIInfoNotification>().Initialize(message);
            notificationObjRefDict.Add(ins_id, obj);
        };
        RegisterNotificationToQ(ins_id,playAction);
    }

    public void ShowGenericUINotification(string message, string iconName, NotificationLocation loc = NotificationLocation.Top)
    {
        var ins_id = System.DateTime.Now.ToString();
        Action playAction = () =>
        {
            GameObject obj;
            if (loc == NotificationLocation.Top)
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotification");
            }
            else
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotificationMiddle");
            }
            obj.GetComponent<UIInfoNotification>().Initialize(message, iconName);
            notificationObjRefDict.Add(ins_id, obj);
        };
        RegisterNotificationToQ(ins_id,playAction);
    }

    public void ShowGenericUINotification(string message, Texture tex, NotificationLocation loc = NotificationLocation.Top)
    {
        var ins_id = System.DateTime.Now.ToString();
        Action playAction = () =>
        {
            GameObject obj;
            if (loc == NotificationLocation.Top)
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotification");
            }
            else
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotificationMiddle");
            }
            obj.GetComponent<UIInfoNotification>().Initialize(message, tex);
            notificationObjRefDict.Add(ins_id, obj);
        };
        RegisterNotificationToQ(ins_id,playAction);
    }

    public void ShowGenericUINotification(string message, float timeInSeconds, NotificationLocation loc = NotificationLocation.Top)
    {
        var ins_id = System.DateTime.Now.ToString();
        Action playAction = () =>
        {
            GameObject obj;
            if (loc == NotificationLocation.Top)
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotification");
            }
            else
            {
                obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InfoNotificationMiddle");
            }
            obj.GetComponent<UIInfoNotification>().Initialize(message);
            // Unlike the other overloads, this one also asks the notification to close itself
            // after timeInSeconds.
            obj.GetComponent<UINotification>().CloseNotificationAfterSeconds(timeInSeconds);
            notificationObjRefDict.Add(ins_id, obj);
        };
        RegisterNotificationToQ(ins_id, playAction);
    }

    public enum PopUpPosition
    {
        Above,
        Below,
    }

    public void ShowGenericLoading()
    {
        // Returns the previous display to the pool before taking a new one.
        CloseGenericLoading();
        genericLoadingCanvas = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_GenericLoadingDisplay");
    }

    public void CloseGenericLoading()
    {
        if (genericLoadingCanvas != null)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(genericLoadingCanvas);
        }
    }

    // private methods ---
    private void ShowNextNotification()
    {
        // Runs the head's action without dequeuing; the item stays at the head until its object is
        // reported returned.
        if (notificationQ.Count > 0)
        {
            notificationQ.Peek().action();
        }
    }

    private void RegisterNotificationToQ(string ID, Action action)
    {
        var item = new NotificationQueueItem();
        item.ID = ID;
        item.action = action;
        notificationQ.Enqueue(item);
        // A count of one means the queue was empty, so this item shows at once. For example, with
        // two quick requests the first sees a count of 1 and shows, while the second sees 2 and
        // waits for HandleuiElementReturnedBack.
        if (notificationQ.Count == 1)
        {
            ShowNextNotification();
        }
    }

    // private fields ---
    private Queue<NotificationQueueItem> notificationQ = new Queue<NotificationQueueItem>();
    /// <summary>
    /// Maps a queue item's ID to its on-screen object; play actions fill it and
    /// HandleuiElementReturnedBack empties it.
    /// </summary>
    private Dictionary<string, GameObject> notificationObjRefDict = new Dictionary<string, GameObject>();
}

/// <summary>
/// Pairs the dictionary key with the deferred action that spawns and registers the notification.
/// </summary>
public class NotificationQueueItem
{
    public string ID;
    public Action action;
}
