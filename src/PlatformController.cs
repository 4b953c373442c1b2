/*
 * Wraps the static community-data interface for the menus. Startup queues four loads when the
 * platform initializes. Each Refresh first raises Updated for every request that has finished,
 * then starts the next queued load if no request is in flight. StartRequest and Request_CallBack
 * share requestPending and pendingType, so only one request is tracked at a time. Finished results
 * reach listeners only through the list that Refresh drains.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The game's face of the community platform (ThirdPartyCommunityDataInterfaceScript). Startup
/// connects to the platform; Refresh then loads the stats and achievements, the user icon, the
/// friends and the leaderboards one at a time, since the platform runs one call at a time.
/// </summary>
public class PlatformController : IController
{
	public enum UpdateEventType { Achievements, LEADERBOARD, UserIcon, Friends }
	
	public class UpdateEventArgs : EventArgs
	{
		public UpdateEventType type;
		public bool success;
		
		public UpdateEventArgs(UpdateEventType type, bool success)
		{
			this.type = type;
			this.success = success;
		}
	}
	
	public delegate void UpdatedEventHandler(object sender, UpdateEventArgs e);
	
	public event UpdatedEventHandler Updated;
	
	/// <summary>
	/// The constructor sets this, so Singleton returns the most recently constructed instance.
	/// </summary>
	private static PlatformController singleton;
	
	private bool isInitialized;
	private bool platformDataAvailable;
	
	private bool requestPending;
	private UpdateEventType pendingType;
	/// <summary>
	/// Holds results handed from Request_CallBack to Refresh; the lock in both methods guards this
	/// list.
	/// </summary>
	private ArrayList finishedRequests = new ArrayList();
	/// <summary>
	/// Startup loads still to be started, front first; an entry leaves the list only after its
	/// request has started.
	/// </summary>
	private ArrayList startupLoads = new ArrayList();
	
	public PlatformController()
	{
		singleton = this;
	}
	
	public static PlatformController Singleton {
		get { return singleton; }
	}
	
	public static bool HasSingleton {
		get { return singleton != null; }
	}
	
	public static bool SongAllowsExperience(Song song)
	{
		return ThirdPartyCommunityDataInterfaceScript.DurationLongerThanMinimum(song["milliseconds"]);
	}
	
	public static int CurrentExperience {
		get { return ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS); }
	}
	
	#region Interface Functions
	public void Startup()
	{
		platformDataAvailable = ThirdPartyCommunityDataInterfaceScript.initialize();
		isInitialized = true;
		// When initialization fails, nothing is queued and Refresh only drains finished results.
		if (platformDataAvailable) {
			startupLoads.Add(UpdateEventType.Achievements);
			startupLoads.Add(UpdateEventType.UserIcon);
			startupLoads.Add(UpdateEventType.Friends);
			startupLoads.Add(UpdateEventType.LEADERBOARD);
		}
	}
	
	public void Refresh()
	{
		lock (finishedRequests) {
			while (finishedRequests.Count > 0) {
				UpdateEventArgs args = (UpdateEventArgs)finishedRequests[0];
				finishedRequests.RemoveAt(0);
				if (Updated != null) {
					Updated(this, args);
				}
			}
		}
		
		// If StartRequest refuses because a request is pending or the platform cannot execute, the
		// entry stays at the front and is retried on a later Refresh.
		if (!requestPending && startupLoads.Count > 0) {
			UpdateEventType type = (UpdateEventType)startupLoads[0];
			if (StartRequest(type)) {
				startupLoads.RemoveAt(0);
			}
		}
	}
	
	public void Shutdown()
	{
		Util.Debug_Log("PlatformController.Shutdown");
		ThirdPartyCommunityDataInterfaceScript.release();
	}
	#endregion
	
	public bool IsInitialized {
		get { return isInitialized; }
	}
	
	public bool PlatformDataAvailable {
		get { return platformDataAvailable; }
	}
	
	public uint PlatformUserId {
		get { return ThirdPartyCommunityDataInterfaceScript.PlatformUserId; }
	}
	
	public string PlatformName {
		get { return ThirdPartyCommunityDataInterfaceScript.PlatformName; }
	}
	
	public string PlatformUserName {
		get { return ThirdPartyCommunityDataInterfaceScript.PlatformUserName; }
	}
	
	public Texture2D PlatformUserIcon {
		get {
			ThirdPartyCommunityDataInterfaceScript.ICON icon = ThirdPartyCommunityDataInterfaceScript.PlatformUserIcon;
			// Returns null until the platform reports the icon ready.
			return icon.ready ? icon.texture : null;
		}
	}
	
	public string[] PlatformFriendLogins {
		get {
			ThirdPartyCommunityDataInterfaceScript.FRIEND[] friends = ThirdPartyCommunityDataInterfaceScript.friends;
			// With no friend list yet, this gives an empty array rather than null.
			if (friends == null) {
				return new string[0];
			}
			string[] logins = new string[friends.Length];
			for (int i = 0; i < friends.Length; i++) {
				logins[i] = friends[i].id.ToString();
			}
			return logins;
		}
	}
	
	public ThirdPartyCommunityDataInterfaceScript.USER_ACHIEVEMENT[] UserAchievements {
		get { return ThirdPartyCommunityDataInterfaceScript.userAchievements; }
	}
	
	public ThirdPartyCommunityDataInterfaceScript.LEADERBOARD[] StatLeaderboards {
		get { return ThirdPartyCommunityDataInterfaceScript.leaderboards; }
	}
	
	public bool LoadStatsAndAchievements()
	{
		return StartRequest(UpdateEventType.Achievements);
	}
	
	public bool LoadLeaderboards()
	{
		return StartRequest(UpdateEventType.LEADERBOARD);
	}
	
	/// <summary>
	/// Logins are the decimal text of platform ids. The user's own id returns the user icon, and a
	/// friend's id returns that friend's icon once it is ready; anything else returns null.
	/// </summary>
	public Texture2D GetUserIcon(string login)
	{
		if (login == PlatformUserId.ToString()) {
			return PlatformUserIcon;
		}
		ThirdPartyCommunityDataInterfaceScript.FRIEND[] friends = ThirdPartyCommunityDataInterfaceScript.friends;
		if (friends != null) {
			foreach (ThirdPartyCommunityDataInterfaceScript.FRIEND friend in friends) {
				if (friend.id.ToString() == login && friend.icon.ready) {
					return friend.icon.texture;
				}
			}
		}
		return null;
	}
	
	private bool StartRequest(UpdateEventType type)
	{
		if (requestPending || !ThirdPartyCommunityDataInterfaceScript.CanExecute) {
			return false;
		}
		// pendingType records which load this is, because the callback reports only success.
		requestPending = true;
		pendingType = type;
		bool started = false;
		ThirdPartyCommunityDataInterfaceScript.CommunityDataCallbackType callback = Request_CallBack;
		switch (type) {
		case UpdateEventType.Achievements:
			started = ThirdPartyCommunityDataInterfaceScript.loadAllStatsAndAchievements(callback);
			break;
		case UpdateEventType.LEADERBOARD:
			started = ThirdPartyCommunityDataInterfaceScript.getAllLeaderboards(25, callback);
			break;
		case UpdateEventType.UserIcon:
			started = ThirdPartyCommunityDataInterfaceScript.getUserIcon(callback);
			break;
		case UpdateEventType.Friends:
			started = ThirdPartyCommunityDataInterfaceScript.getAllFriends(callback);
			break;
		}
		// A call that did not start clears the pending flag again, so the next request can go.
		requestPending = started;
		return started;
	}
	
	/// <summary>
	/// Queues the result under pendingType and frees the slot; listeners hear of it on the next
	/// Refresh.
	/// </summary>
	private void Request_CallBack(bool success)
	{
		lock (finishedRequests) {
			finishedRequests.Add(new UpdateEventArgs(pendingType, success));
		}
		requestPending = false;
	}
}
