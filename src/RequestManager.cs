using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the pending friend requests and race invites: each Refresh fetches them, keeps the known
/// ones (and whether they were dismissed) and announces the new ones.
/// </summary>
public class RequestManager
{
	public event Action<Request> OnNewFriendRequest;
	public event Action<Request> OnNewRaceInviteRequest;
	public event Action<List<Request>> OnNewRequests;

	readonly Action<Action<List<Request>>> m_FetchRequests;
	List<Request> m_Requests = new List<Request>();

	public RequestManager(Action<Action<List<Request>>> fetchRequests)
	{
		m_FetchRequests = fetchRequests;
	}

	/// <summary>
	/// Friend requests not answered yet.
	/// </summary>
	public List<Request> FriendRequests
	{
		get { return m_Requests.FindAll((r) => { return r.Type == "friend" && !r.IsDismissed; }); }
	}

	/// <summary>
	/// Race invites not dismissed yet.
	/// </summary>
	public List<Request> RaceInviteRequests
	{
		get { return m_Requests.FindAll((r) => { return r.Type == "race" && !r.IsDismissed; }); }
	}

	public int NewRequestCount
	{
		get { return FriendRequests.Count + RaceInviteRequests.Count; }
	}

	public Request LatestRaceInviteRequest
	{
		get
		{
			List<Request> invites = RaceInviteRequests;
			return invites.Count > 0 ? invites[invites.Count - 1] : null;
		}
	}

	public void Refresh()
	{
		m_FetchRequests((requests) =>
		{
			if(requests == null)
			{
				return;
			}

			List<Request> newRequests = new List<Request>();
			List<Request> current = new List<Request>();
			foreach(Request request in requests)
			{
				Request known = m_Requests.Find((r) => { return r.IsSameAs(request); });
				if(known == null)
				{
					newRequests.Add(request);
				}
				current.Add(known ?? request);
			}
			m_Requests = current;

			foreach(Request request in newRequests)
			{
				if(request.Type == "friend" && OnNewFriendRequest != null)
				{
					OnNewFriendRequest(request);
				}
				else if(request.Type == "race" && OnNewRaceInviteRequest != null)
				{
					OnNewRaceInviteRequest(request);
				}
			}

			if(OnNewRequests != null)
			{
				OnNewRequests(newRequests);
			}
		});
	}
}
