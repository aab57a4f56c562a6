/*
 * Builds transactions that fetch a single notice by id, and the player's notice overview. In the
 * overview, the notice list is sorted by read status before the caller receives it.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

public class NoticeDao
{
	/// <summary>
	/// Returns the notice data once the HTTP request succeeds; the response status is not
	/// inspected.
	/// </summary>
	public static WebTransaction get(int id, Action<Notice> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/notice/get";
		rq.AddParamKey ("id");
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		rqParams.Add ("id", id);
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					LomResponse<Notice> response = JsonConvert.DeserializeObject<LomResponse<Notice>>(webRs.Text);
					callback(response.data);
				}
			}
		};
	}

	public static WebTransaction getUserNoticeInfo(Action<UserNoticeInfo> callback)
	{
		WebRQ rq = new WebRQ ();
		rq.Url = "/notice/user-notice-info";
		Dictionary<string,object> rqParams = new Dictionary<string, object>();
		return new WebTransaction{
			webRQ=rq,
			rqParams=rqParams,
			callback = delegate(WebRS webRs)
			{
				if (webRs.StatusCode == WebRS.STATUS_SUCCESS)
				{
					// Assumes the data and its notices list are present, since both are
					// dereferenced directly.
					LomResponse<UserNoticeInfo> response = JsonConvert.DeserializeObject<LomResponse<UserNoticeInfo>>(webRs.Text);
					UserNoticeInfo userNoticeInfo = response.data;
					List<Notice> notices = userNoticeInfo.notices;
					// Sorts in place by ascending readStatus, so lower read-status values come
					// first. For example, statuses 1, 0, 1 become 0, 1, 1. List.Sort is not
					// stable, so notices with equal status can change their relative order.
					notices.Sort(delegate(Notice x, Notice y) 
					{ 
						return x.readStatus.CompareTo(y.readStatus); 
					});
					
					callback(userNoticeInfo);
				}
			}
		};
	}
}
