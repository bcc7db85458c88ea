/*
 * Manages local notifications around app focus. When the app pauses, it schedules the daily and
 * one-week notifications with ids 1 and 2. When the app resumes, and at start, it clears all
 * pending notifications.
 */
using UnityEngine;
using System;

namespace DORLAVIA
{
public class NotiController : MonoBehaviour
	, IEventListener
	,IEventBehaviour {

	[SerializeField]private NotiConfig m_DailyNoti;
	[SerializeField]private NotiConfig m_OneWeekNoti;

	public void OnEventRaise(GameEvent gameEvent, object sender, params object[] param)
	{
		switch(gameEvent)
		{
			case GameEvent.SCHEDULE_DAILY_NOTI:
				{
				}
				break;
		}
	}

	public void BehaviourStart(EventController eventController)
	{
		LocalNotification.ClearNotifications();
	}


    public void BehaviourFixedUpdate(float deltaTime)
    {
    }

    public void BehaviourUpdate()
    {
    }

    void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			ScheduleNoti(m_DailyNoti,1);
			ScheduleNoti(m_OneWeekNoti, 2);
		}
		else
		{
			LocalNotification.ClearNotifications();
		}
	}

	/// <summary>
	/// The firing time is TimeDelay minutes for DELAY configs, 0 in test mode, and otherwise
	/// TimeStatic tomorrow. For example, at 20:30 with a 9:00 setting the delay is 750 minutes.
	/// </summary>
	void ScheduleNoti(NotiConfig config, int id)
	{
		bool hasSound = false;
		if (string.IsNullOrEmpty(config.Sound))
		{
			hasSound = false;
			// An empty sound is turned into null and sent with hasSound false.
			config.Sound = null;
		}
		else
			hasSound = true;
		int timeShowInMinute = 0;
		if (config.Type == NotiType.DELAY || config.isTest)
		{
			timeShowInMinute = config.TimeDelay;
			if (config.isTest)
			{
				timeShowInMinute = 0;
			}
		}
		else
		{
			DateTime now = DateTime.Now;
			DateTime tmrTime = now.AddDays(1);
			DateTime timeShow = new DateTime(tmrTime.Year, tmrTime.Month, tmrTime.Day, config.TimeStatic.hour, config.TimeStatic.min, 0);
			timeShowInMinute = (int)(timeShow - now).TotalMinutes;
		}
		// Converts minutes to milliseconds: 750 minutes gives 45,000,000.
		long delayTickTime = timeShowInMinute * 1000 * 60;
		LocalNotification.SendNotification(id, delayTickTime, config.Title, config.GetRandomMsg(), Color.white,hasSound,config.IsVibration,true,config.SmallIc, config.LargeIc,config.Sound, "default");

	}
}
}
