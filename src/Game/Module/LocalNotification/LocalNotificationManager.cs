/*
 * Keeps one instance of each local-notification condition type and uses it to schedule or cancel
 * device notifications as the app goes to the background and comes back. Initialize builds the
 * conditions once from the key-to-type table, records each condition's id, and clears anything
 * still pending under those ids. When focus is lost and the "PUZZLEBOX_NOTIFICATION_SWITCH"
 * preference is on (it defaults to true), each condition schedules its own notification, and only
 * one is kept per exact push time. When focus returns, or the switch is turned off, every recorded
 * id is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Hawk;
using System;
using Object = UnityEngine.Object;

public class LocalNotificationManager : BaseMonoSingleton<LocalNotificationManager>
    {
        /// <summary>
        /// Each key becomes the condition's push name and its key in notificationConditions. Each
        /// type must derive from BaseNotificationCondition and have a parameterless constructor,
        /// otherwise Initialize logs the exception and skips that entry.
        /// </summary>
        Dictionary<string, Type> notifications = new Dictionary<string, Type>()
        {
            {"pushLevelUp", typeof(LevelUpNotification)},
            {"pushSectionPass", typeof(SectionWillPassNotification)},
            {"pushNoCoin", typeof(NoCoinsNotification)},
            {"pushGiveUpGame", typeof(GiveUpGameNotification)},
            {"pushMission", typeof(MissionHasCollectNotification)},
            {"pushNoActive", typeof(NotActiveTodayCondition)},
           
        };

        Dictionary<string, BaseNotificationCondition> notificationConditions = new Dictionary<string, BaseNotificationCondition>();
        /// <summary>
        /// Ids of the conditions that were created, passed in full to
        /// HLocalNotification.ClearNotifications so that whatever they scheduled can be cancelled.
        /// </summary>
        readonly List<int> notificationIds = new List<int>();

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see, and can change, the same
        /// conditions this manager schedules from.
        /// </summary>
        public Dictionary<string, BaseNotificationCondition> GetNotificationConditions()
        {
            return notificationConditions;
        }
        
        public override void Initialize()
        {
            HLocalNotification.Initialize(ClientVersion.IsTestClient);
          
            // Conditions are only built when the dictionary is empty, so a repeated Initialize
            // call re-initialises HLocalNotification but creates no duplicate conditions or ids.
            if (notificationConditions.Count <= 0)
            {
                foreach (var item in notifications)
                {
                    // If any step throws, the exception is logged and the rest of that entry is
                    // skipped, and the loop goes on to the next type.
                    try
                    {
                        BaseNotificationCondition baseNotification =
                            (BaseNotificationCondition)Activator.CreateInstance(item.Value);
                        baseNotification.SetPushName(item.Key);
                        notificationConditions.TryAdd<string, BaseNotificationCondition>(item.Key, baseNotification);
                        notificationIds.Add(baseNotification.GetId());
                    }
                    catch (Exception e)
                    {
                        LogUtil.LogError(e);
                    }
                }
                
                // Cancels notifications left over from an earlier run, using the ids just
                // collected.
                clearNotifications();
            }
        }



        private void ReisterNotifications()
        {
            // Keys are push times that have already been registered, so two conditions whose real
            // push time is the same instant never both schedule.
            Dictionary<DateTime, bool> dic = new Dictionary<DateTime, bool>();
            foreach (var item in notificationConditions)
            {
                DateTime itemRealTime = item.Value.GetRealPushTime();
                if (dic.ContainsKey(itemRealTime))
                {
                    continue;
                }
                
                // A time slot is only claimed when RegisterNotification reports success, so a
                // condition that declines leaves its time free for a later one.
                if (item.Value.RegisterNotification(false))
                {
                    dic.Add(item.Value.GetRealPushTime(), item.Value.IsRepeat());
                    // A non-repeating condition that registered hands its id and time to
                    // RegisterRepeatNotification, which may also schedule a different condition
                    // set for the same clock time.
                    if (!item.Value.IsRepeat())
                    {
                        RegisterRepeatNotification(item.Value.GetId(), itemRealTime);
                    }
                }
            }
        }

        private void RegisterRepeatNotification(int id, DateTime dateTime)
        {
            var notication = GetNoficicationByTime(id, dateTime);
            if (notication != null)
            {
                if (notication.Value.Value.RegisterNotification(true))
                {
                    
                }
            }
        }

        /// <summary>
        /// Returns the first other condition that is switched on, passes CheckCondition, and whose
        /// GetPushTime matches dateTime in hour, minute and second. Returns null if there is none.
        /// </summary>
        private KeyValuePair<string, BaseNotificationCondition>? GetNoficicationByTime(int id, DateTime dateTime)
        {
            foreach (var item in notificationConditions)
            {
                var time = item.Value.GetPushTime();
                if(id != item.Value.GetId() && item.Value.IsSwitchOn() && item.Value.CheckCondition() && isEqualMonent(item.Value.GetPushTime(), dateTime))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares clock time only and ignores the date, so 09:30:00 today equals 09:30:00 next
        /// week, while 09:30:00 and 09:30:01 differ.
        /// </summary>
        private bool isEqualMonent(DateTime dt1, DateTime dt2)
        {
            return dt1.Hour == dt2.Hour && dt1.Minute == dt2.Minute && dt1.Second == dt2.Second;
        }

        public void SetNotificationInfo()
        {
            if (HPrefs.GetValue<bool>("PUZZLEBOX_NOTIFICATION_SWITCH", true))
            {
                ReisterNotifications();
            }
        }

        private void initActiveUserNotification()
        {
            var data = ServerConfig.GetInstance().ServerData.pushActiveUser;
            if (data == null || data.IsEnable == false)
                return;
            
            var spec = data.PushTime;
            // Builds tomorrow's date at the configured time. For example, spec 08:15:00 gives
            // tomorrow at 08:15:00, and it then repeats daily under notification id 1.
            var dateTime = DateTime.Today.AddDays(1).AddHours(spec.Hour).AddMinutes(spec.Minute).AddSeconds(spec.Second);
            HLocalNotification.SendRepeatingNotification(1, dateTime, TimeSpan.FromDays(1),
                Application.productName, data.GetPushText(LanguagesManager.Instance.GetLanguageType()), Color.black,
                "en", "1");
        }

        private void initDailyRewardNotification()
        {
            var data = ServerConfig.GetInstance().ServerData.pushDailyReward;
            if (data == null || data.IsEnable == false)
                return;
            
            var spec = data.PushTime;
            var dateTime = DateTime.Today.AddDays(1).AddHours(spec.Hour).AddMinutes(spec.Minute).AddSeconds(spec.Second);
            
            // Hours from now until that first delivery. For example, at 20:00 with spec 09:00 this
            // is 13, which is under 24, so the first delivery moves to the day after tomorrow.
            // With spec 22:00 it is 26, so tomorrow is kept.
            var dt = (dateTime - DateTime.Now).TotalHours;
            if (dt < 24)
            {
                dateTime = dateTime.AddDays(1);
            }
            
            HLocalNotification.SendRepeatingNotification(2, dateTime, TimeSpan.FromDays(1),
                Application.productName, data.GetPushText(LanguagesManager.Instance.GetLanguageType()), Color.black,
                "en", "2");
        }

        /// <summary>
        /// Gaining focus cancels pending notifications. Losing focus either schedules them or
        /// clears them, depending on the switch preference.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                clearNotifications();
            }
            else
            {
                if (HPrefs.GetValue<bool>("PUZZLEBOX_NOTIFICATION_SWITCH", true))
                {
                    SetNotificationInfo();
                }
                else
                {
                    clearNotifications();
                }
            }
        }

        /// <summary>
        /// Always clears first, so turning notifications on reschedules from scratch and turning
        /// them off leaves nothing pending.
        /// </summary>
        public void UpdateNoficication(bool value)
        {
            clearNotifications();
            if (value)
            {
                SetNotificationInfo();
            }
        }

        private void clearNotifications()
        {
            HLocalNotification.ClearNotifications(notificationIds);
        }
    }
