using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelvaLia {

        //--------------------------------------
        // TALDEVAN Notification Manager
        //--------------------------------------
        public class TaldevanNotificationManager : MonoBehaviour {
                
                    // Enum defining whether a notification can be sent in exact mode, not in exact mode or in exact mode with allow while idle
                    protected enum NotificationExecuteMode{Inexact,Exact,ExactAndAllowWhileIdle};
                             
                    // Vars to define your native plugin, and accessing the plugin
                    private static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
                    /// <summary>
                    /// This is passed as the last SetNotification argument, naming the activity
                    /// class to the plugin.
                    /// </summary>
                    private static string mainActivityClassName = "com.unity3d.player.UnityPlayerNativeActivity";
                
                    
                    // Keep track of outstanding notifications. Clear on pause.
                    private List<int> m_notificationIds = new List<int>();
                    
                    // Override.
                    protected string m_soundName;

                    
                    //--------------------------------------
                    // MonoBehaviour methods
                    //--------------------------------------
                    
                    protected virtual IEnumerator Start() {
                                Initialize();
                                yield break;
                    }
                    
                    
                    //--------------------------------------
                    // Class methods
                    //--------------------------------------
                   
                    protected virtual void Initialize()
                    {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanNotificationManager Initialize" );
                    }
             
                    //--------------------------------------
                    void OnApplicationFocus(bool isFocus)
                    {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanNotificationManager OnApplicationFocus: isFocus = " + isFocus );
                                
                                // If we are gaining focus...
                               if(isFocus)
                               {
                                                // ... clear any outstanding notifications, as on resume
                                                CancelLocalNotifications();
                               }
                   }
             
                    //--------------------------------------
                    void OnApplicationPause(bool isPause)
                    {
                                // Pausing schedules through the derived
                                // ScheduleLocalNotifications. Resuming cancels every tracked
                                // notification so reminders do not fire while the game is in use.
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanNotificationManager OnApplicationPause: isPause = " + isPause );
                                
                                // If we are being paused ...
                                if(isPause)
                                {
                                                // ... schedule notifications
                                                ScheduleLocalNotifications();
                                }
                                else
                                {
                                                // ... otherwise cancel them (in case we were paused but not terminated)
                                                CancelLocalNotifications();
                                }
                   }
                   
                    //--------------------------------------
                    protected virtual void ScheduleLocalNotifications() {
                                // Defined by derived class
                    }
                    
                   
                     //--------------------------------------
                     // Use this for simple two-argument notifications
                    public void ScheduleLocalNotification(long secsDelay, string message)
                    {       
                                // This log line also runs outside debug builds.
                                Debug.Log( string.Format("TaldevanNotificationManager ScheduleLocalNotification({0}, '{1}')", secsDelay, message ) );
                                
                                // Generate a unique Id for the Notification.
                                int id; 
                                
                                // Find an Id not already being used
                                do{
                                                // With ints, Random.Range excludes the upper bound,
                                                // so ids fall in 0..Int32.MaxValue-1. The loop only
                                                // avoids ids still in the list, and the list is
                                                // emptied on every cancel.
                                                id = UnityEngine.Random.Range(0, Int32.MaxValue);
                                } while(m_notificationIds.Contains(id)) ;
                                
                                // Only ids made here are tracked. Notifications scheduled through
                                // the protected overloads with a caller-chosen id are not
                                // cancelled by CancelLocalNotifications.
                                m_notificationIds.Add(id);
                
                                // The game's product name is used as the notification title.
                                ScheduleLocalNotification(id, secsDelay, Application.productName, message);
                    }

                    //--------------------------------------
                    // Use this for general-case local notification. 
                    // Notes:
                    //      The current work-flow is to schedule the notifications when the app is put in the background (OnApplicationPause() and go to Android Notification Manager)      
                    //      when the user opens the app the notifications are canceled
                    //
                    // secsDelay : number of seconds before popup shows
                    // title : title of the notification
                    // message : the text to display
                    // bgColor : the bgColor of the small icon
                    // sound : whether or not a sound should play when the notification pops up
                    // vibrate : whether or not the phone should vibrate when the notification pops up
                    // lights : whether or not the phone's lights should light up when the notification pops up
                    // bigIcon : path to the big icon image, for example "file://" + Application.dataPath + "/StreamingAssets/bigicon.png"
                    protected void ScheduleLocalNotification(int id, long secsDelay, string title, string message)
                    {       
                                // The defaults are a white small-icon background, no sound or
                                // vibration, lights on, no big icon and inexact timing.
                                ScheduleLocalNotification( id, secsDelay, title, message, Color.white );
                    }

                    /// <summary>
                    /// Color32 channels are bytes, so the packed color fits in 24 bits and alpha is
                    /// dropped. Color.white packs to 255*65536 + 255*256 + 255 = 16777215.
                    /// executeMode is sent as its ordinal (Inexact 0, Exact 1,
                    /// ExactAndAllowWhileIdle 2), so reordering the enum changes what the plugin
                    /// receives.
                    /// </summary>
                    protected void ScheduleLocalNotification( int id, long secsDelay, string title, string message, Color32 bgColor, bool sound = false, bool vibrate = false, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
                    {       
                                using var notificationManager = new AndroidJavaClass( fullClassName );
                                if( notificationManager != null)
                                {
                                                // The argument order and types must match the Java
                                                // method: ints for the flags and a long for the
                                                // delay. The delay goes in milliseconds, so 3600 s
                                                // becomes 3600000.
                                                notificationManager.CallStatic ("SetNotification", new object[]{
                                                                id,                                                             // schedule id
                                                                secsDelay * 1000,        // schedule time
                                                                title,                                                          // title
                                                                message,                                        // msg
                                                                message,                                        // msg shows in notification bar
                                                                sound ? 1 : 0,                          // sound
                                                                vibrate ? 1 : 0,                                // vibrate
                                                                lights ? 1 : 0,                         // lights
                                                                bigIcon,                        // big icon url
                                                                "notify_icon_small",            // small icon
                                                                bgColor.r * 65536 + bgColor.g * 256 + bgColor.b, // small icon BG Color in the format 0x00RRGGBB
                                                                (int)executeMode,                       // Execute Mode
                                                                mainActivityClassName // Full Main/Launch Activity Class Name
                                                });
                                }
                    }

                    //--------------------------------------
                    public void CancelLocalNotifications() 
                    {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanNotificationManager CancelLocalNotifications" );
                                
                                using var notificationManager = new AndroidJavaClass( fullClassName );
                                if( notificationManager != null)
                                {
                                                // Notifications are cancelled one id at a time. With
                                                // an empty list no plugin call is made, and the list
                                                // is cleared afterwards either way.
                                                foreach( int id in m_notificationIds)
                                                {
                                                                notificationManager.CallStatic ("CancelNotification", id);
                                                }
                                }
                                m_notificationIds.Clear();
                    }
    }
}
