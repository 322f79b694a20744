// Stand-in for Voxel Busters Native Plugins: local notifications, the native share sheet and popover placement.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        Alert = 1,
        Badge = 2,
        Sound = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public enum eShareResult
    {
        CLOSED
    }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public int BadgeCount { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
        }
    }

    public class ShareSheet
    {
        public string Text { get; set; }

        internal Texture2D Image { get; private set; }

        public void AttachImage(Texture2D image)
        {
            Image = image;
        }
    }

    public static class NPBinding
    {
        private static readonly NotificationService notifications = new NotificationService();
        private static readonly SharingService sharing = new SharingService();
        private static readonly UIService ui = new UIService();

        public static NotificationService NotificationService
        {
            get { return notifications; }
        }

        public static SharingService Sharing
        {
            get { return sharing; }
        }

        public static UIService UI
        {
            get { return ui; }
        }
    }

    /// <summary>
    /// Keeps scheduled notifications in a list instead of handing them to the device; nothing ever fires.
    /// </summary>
    public sealed class NotificationService
    {
        private readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();

        internal NotificationService()
        {
        }

        /// <summary>Permission is taken as granted.</summary>
        public void RegisterNotificationTypes(NotificationType types)
        {
        }

        public void ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            scheduled.Add(notification);
            Console.Error.WriteLine("[notifications] scheduled \"{0}\" for {1:u}", notification.AlertBody, notification.FireDate);
        }

        /// <summary>
        /// Drops every scheduled notification here, whereas the plugin's clear only removes
        /// notifications already shown, so those still scheduled would go on to fire.
        /// </summary>
        public void ClearNotifications()
        {
            Console.Error.WriteLine("[notifications] cleared ({0} dropped)", scheduled.Count);
            scheduled.Clear();
        }

        public void CancelAllLocalNotification()
        {
            Console.Error.WriteLine("[notifications] all cancelled ({0} dropped)", scheduled.Count);
            scheduled.Clear();
        }
    }

    public sealed class SharingService
    {
        internal SharingService()
        {
        }

        /// <summary>Writes what would be shared and answers CLOSED at once.</summary>
        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
        {
            string image = sheet.Image == null ? "no image" : "image " + sheet.Image.width + "x" + sheet.Image.height;
            Console.Error.WriteLine("[share] " + sheet.Text + " with " + image);
            onCompletion?.Invoke(eShareResult.CLOSED);
        }
    }

    public sealed class UIService
    {
        internal UIService()
        {
        }

        /// <summary>
        /// An empty body here; the plugin sets the point that the next iPad popover, such as the
        /// share sheet, comes from to the last touch.
        /// </summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }
}
