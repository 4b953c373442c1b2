using UnityEngine;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

public static class ThirdPartyCommunityDataInterfaceScript  {

	/*experience points required per level:  level 0: 0, level 1: 400, levels 2 - 4: +500 each,
	 * from level 5 on each level adds (level / 5) * 1000
	 * 
	 * song completions (difficulty based)
	 *          easy	medium	hard	expert
	 *  uploaded 25      100     250     500
	 *  featured 100	 250	 500	 750
	 * 
	 * add song: 500
	 *  
	 */ 
	public static int[] EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL;
	public static int[] EXPERIENCE_POINTS_FOR_FINISHING_UPLOADED_SONG_IN_DIFFICULTY_LEVEL = new int[]{25, 100, 250, 500};
	public static int[] EXPERIENCE_POINTS_FOR_FINISHING_FEATURED_SONG_IN_DIFFICULTY_LEVEL = new int[]{100, 250, 500, 750};
	public static int EXPERIENCE_POINTS_FOR_ADDING_SONG = 500;
	public static int LEVEL_CAP = 251;
	public static int MINIUMUM_SECONDS_FOR_EXPERIENCE_THRESHOLD = 45;
	
	public static string[] THIRD_PARTY_COMMUNITY_NAMES = new string[]{"NONE", "STEAM"};
	
	
	public delegate void CommunityDataCallbackType(bool returnVal);
	
	
	
	//Steam variables
	public static string PlatformName
	{
		get {return THIRD_PARTY_COMMUNITY_NAMES[(int)thirdPartyCommunity];}
	}

	private static string userDataDirectory;
	
	//Don't change the values of the enums since it affects the user's achievements
	public enum STATS
	{
		TOTAL_SONGS_ADDED,
		ARTISTS_ADDED,
		SONGS_COMPLETED_EXPERT,
		SONGS_COMPLETED_HARD,
		SONGS_COMPLETED_MEDIUM,
		SONGS_COMPLETED_EASY,
		QUICKPLAY_SONGS_COMPLETED,
		TOTAL_SONGS_COMPLETED,
		TOTAL_FEATURED_SONGS_COMPLETED,
		NUM_VISUALIZERS_SEEN,
		TOTAL_POINTS_EARNED,
		TOTAL_MULTIPLIERS_EARNED,
		TIMES_FOCUS_POWER_DEPLOYED,
		TIMES_FOCUS_POWER_DEPLOYED_WHEN_FAILING,
		TIMES_SONG_FAILED_WITHIN_25_SECS,
		SONGS_COMPLETED_100_PERCENT_EASY,
		SONGS_COMPLETED_100_PERCENT_MEDIUM,
		SONGS_COMPLETED_100_PERCENT_HARD,
		SONGS_COMPLETED_100_PERCENT_EXPERT,
		FEATURED_SONGS_COMPLETED_100_PERCENT_EASY,
		FEATURED_SONGS_COMPLETED_100_PERCENT_MEDIUM,
		FEATURED_SONGS_COMPLETED_100_PERCENT_HARD,
		FEATURED_SONGS_COMPLETED_100_PERCENT_EXPERT,
		MAX_NOTE_STREAK,
		TIMES_FAILED_AFTER_95_PERCENT_EASY,
		TIMES_FAILED_AFTER_95_PERCENT_MEDIUM,
		TIMES_FAILED_AFTER_95_PERCENT_HARD,
		TIMES_FAILED_AFTER_95_PERCENT_EXPERT,
		TOTAL_CHORDS_PLAYED,
		CURRENT_LEVEL,
		TOTAL_SONGS_COMPLETED_100_PERCENT,
		TOTAL_SONGS_FAILED,
		EXPERIENCE_POINTS,
		NUM_STATS,
		NUM_DAYS_PLAYED,
		NONE		
	}

	public static string[] defaultStatsNames = 
	{
		"Songs Added",
		"Artists Added",
		"Songs Completed on Expert",
		"Songs Completed on Hard",
		"Songs Completed on Medium",
		"Songs Completed on Easy",
		"Quickplay Songs Completed",
		"Total Songs Completed",
		"Total Featured Songs Completed",
		"Number of Visualizers Seen",
		"Total Points Earned",
		"Total Multipliers Earned",
		"Total Times Focus Power Deployed",
		"Total Times Focus Power Deployed While Failing",
		"Total Times Song Failed Within 25 Seconds",
		"Total Songs Completed at 100% on Easy",
		"Total Songs Completed at 100% on Medium",
		"Total Songs Completed at 100% on Hard",
		"Total Songs Completed at 100% on Expert",
		"Total Featured Songs Completed at 100% on Easy",
		"Total Featured Songs Completed at 100% on Medium",
		"Total Featured Songs Completed at 100% on Hard",
		"Total Featured Songs Completed at 100% on Expert",
		"Max Note Streak",
		"Total Failures after 95% on Easy",
		"Total Failures after 95% on Medium",
		"Total Failures after 95% on Hard",
		"Total Failures after 95% on Expert",
		"Total Chords Played",
		"Current Level",		
		"Total Songs Completed at 100%",
		"Total Songs Failed",	
		"Experience Points"	
		
	};
	
	
	public struct USER_STAT
	{
		public string statName;
		public string statIdentifier;
		public int statValue;
	}
	
	public struct USER_ACHIEVEMENT
	{
		public string displayName;
		public string description;
		public bool unlocked;
		public ICON icon;		
	}
	
	public static USER_STAT[] userStats;
	public static USER_ACHIEVEMENT[] userAchievements;
	
	public enum ACHIEVEMENTS
	{
		ONE_MILLION_POINTS,
		TEN_MILLION_POINTS,
		HUNDRED_MILLION_POINTS,
		ONE_HUNDRED_MULTIPLIERS,
		FIVE_HUNDRED_MULTIPLIERS,
		TWO_THOUSAND_MULTIPLIERS,
		FOCUS_POWER_WHILE_FAILING,
		FOCUS_POWER_WHILE_FAILING_TIER_TWO,
		FOCUS_POWER_DEPLOYED_TIER_ONE,
		FOCUS_POWER_DEPLOYED_TIER_TWO,
		FOCUS_POWER_DEPLOYED_TIER_THREE,
		FAIL_SONG_IN_25_SECONDS,
		SONGS_COMPLETED_HUNDRED_PERCENT_TIER_ONE,
		SONGS_COMPLETED_HUNDRED_PERCENT_TIER_TWO,
		SONGS_COMPLETED_HUNDRED_PERCENT_TIER_THREE,
		SONGS_COMPLETED_HUNDRED_PERCENT_TIER_FOUR,
		SONGS_COMPLETED_HUNDRED_PERCENT_TIER_FIVE,
		NOTE_STREAK_INTRO_ONE,
		NOTE_STREAK_INTRO_TWO,
		NOTE_STREAK_TIER_ONE,
		NOTE_STREAK_TIER_TWO,
		NOTE_STREAK_TIER_THREE,
		NOTE_STREAK_TIER_FOUR,
		EASY_HUNDRED_PERCENT,
		EASY_FAIL_NINETYFIVE_PERCENT,
		MEDIUM_HUNDRED_PERCENT,
		MEDIUM_FAIL_NINETYFIVE_PERCENT,
		HARD_HUNDRED_PERCENT,
		HARD_FAIL_NINETYFIVE_PERCENT,
		EXPERT_HUNDRED_PERCENT,
		EXPERT_FAIL_NINETYFIVE_PERCENT,
		FEATURED_SONG_COMPLETE_INTRO,
		FEATURED_SONG_COMPLETE_TIER_ONE,
		FEATURED_SONG_COMPLETE_TIER_TWO,
		FEATURED_SONG_COMPLETE_TIER_THREE,
		SONGS_ADDED_INTRO,
		SONGS_ADDED_TIER_ONE,
		SONGS_ADDED_TIER_TWO,
		SONGS_ADDED_TIER_THREE,
		SONGS_ADDED_TIER_FOUR,
		SONGS_ADDED_TIER_FIVE,
		SONGS_ADDED_TIER_SIX,
		SONGS_ADDED_TIER_SEVEN,
		SONGS_ADDED_TIER_EIGHT,
		COMPLETE_SONGS_EASY_INTRO,
		COMPLETE_SONGS_EASY,
		COMPLETE_SONGS_MEDIUM_INTRO,
		COMPLETE_SONGS_MEDIUM,
		COMPLETE_SONGS_HARD_INTRO,
		COMPLETE_SONGS_HARD,
		COMPLETE_SONGS_EXPERT_INTRO,
		COMPLETE_SONGS_EXPERT,
		LEVEL_UP_INTRO,
		LEVEL_UP_ONE,
		LEVEL_UP_TWO,
		LEVEL_UP_THREE,
		LEVEL_UP_FOUR,
		LEVEL_UP_FIVE,
		CHORDS_PLAYED_TIER_ONE,
		CHORDS_PLAYED_TIER_TWO,
		CHORDS_PLAYED_TIER_THREE,		
		FEATURED_SONG_HUNDRED_PERCENT_EASY,
		FEATURED_SONG_HUNDRED_PERCENT_MEDIUM,
		FEATURED_SONG_HUNDRED_PERCENT_HARD,
		FEATURED_SONG_HUNDRED_PERCENT_EXPERT,
		EXPERT_BADASSERY,
            CONTROL_SCHEME,
            NUM_ACHIEVEMENTS
	}
	
	public static string[] leaderboardNames =
	{
		"Songs Added to Library",
		"Artists Added to Library",
		"Songs Failed",
		"Total Points Earned",
		"Songs Completed",
		"Highest Note Streak",
		"100% Expert Finishes",
		"100% Hard Finishes",
		"Multipliers Earned",
		"Deployed Focus Power"		
	};	
	
	//Don't change the values of the enums since it affects the user's achievements
	public enum LEADERBOARD_ID
	{
		SONGS_ADDED,
		ARTISTS_ADDED,
		SONGS_FAILED,
		TOTAL_POINTS_EARNED,
		SONGS_COMPLETED,
		HIGHEST_NOTE_STREAK,
		EXPERT_HUNDRED_PERCENT,
		HARD_HUNDRED_PERCENT,
		MULTIPLIERS_EARNED,
		DEPLOYED_FOCUS_POWER,
		NUM_LEADERBOARD_ID,
		NONE
	}
	
	
	//Don't change the values of the enums since it affects the user's achievements
	public static LEADERBOARD_ID[] STAT_TO_LEADERBOARD_MAP =
	{
		LEADERBOARD_ID.SONGS_ADDED,  //TOTAL_SONGS_ADDED,
		LEADERBOARD_ID.ARTISTS_ADDED,  //ARTISTS_ADDED,
  		LEADERBOARD_ID.NONE,  //SONGS_COMPLETED_EXPERT,
            LEADERBOARD_ID.NONE,  //SONGS_COMPLETED_HARD,
            LEADERBOARD_ID.NONE,  //SONGS_COMPLETED_MEDIUM,
            LEADERBOARD_ID.NONE,  //SONGS_COMPLETED_EASY,
		LEADERBOARD_ID.NONE, //QUICKPLAY_SONGS_COMPLETED,
		LEADERBOARD_ID.SONGS_COMPLETED,  //TOTAL_SONGS_COMPLETED,
            LEADERBOARD_ID.NONE,  //TOTAL_FEATURED_SONGS_COMPLETED,
            LEADERBOARD_ID.NONE,  //NUM_VISUALIZERS_SEEN,
            LEADERBOARD_ID.TOTAL_POINTS_EARNED,  //TOTAL_POINTS_EARNED,
            LEADERBOARD_ID.MULTIPLIERS_EARNED,  //TOTAL_MULTIPLIERS_EARNED,
            LEADERBOARD_ID.DEPLOYED_FOCUS_POWER,  //TIMES_FOCUS_POWER_DEPLOYED,
		LEADERBOARD_ID.NONE, //TIMES_FOCUS_POWER_DEPLOYED_WHEN_FAILING,
		LEADERBOARD_ID.NONE,  //TIMES_SONG_FAILED_WITHIN_25_SECS,
		LEADERBOARD_ID.NONE, //SONGS_COMPLETED_100_PERCENT_EASY,
		LEADERBOARD_ID.NONE, //SONGS_COMPLETED_100_PERCENT_MEDIUM,
            LEADERBOARD_ID.HARD_HUNDRED_PERCENT,  //SONGS_COMPLETED_100_PERCENT_HARD,
            LEADERBOARD_ID.EXPERT_HUNDRED_PERCENT,  //SONGS_COMPLETED_100_PERCENT_EXPERT,
            LEADERBOARD_ID.NONE,  //FEATURED_SONGS_COMPLETED_100_PERCENT_EASY,
            LEADERBOARD_ID.NONE,  //FEATURED_SONGS_COMPLETED_100_PERCENT_MEDIUM,
            LEADERBOARD_ID.NONE,  //FEATURED_SONGS_COMPLETED_100_PERCENT_HARD,
            LEADERBOARD_ID.NONE,  //FEATURED_SONGS_COMPLETED_100_PERCENT_EXPERT,
            LEADERBOARD_ID.HIGHEST_NOTE_STREAK,  //MAX_NOTE_STREAK,
            LEADERBOARD_ID.NONE,  //TIMES_FAILED_AFTER_95_PERCENT_EASY,
            LEADERBOARD_ID.NONE,  //TIMES_FAILED_AFTER_95_PERCENT_MEDIUM,
            LEADERBOARD_ID.NONE,  //TIMES_FAILED_AFTER_95_PERCENT_HARD,
            LEADERBOARD_ID.NONE,  //TIMES_FAILED_AFTER_95_PERCENT_EXPERT,
            LEADERBOARD_ID.NONE,  //TOTAL_CHORDS_PLAYED,
            LEADERBOARD_ID.NONE,  //CURRENT_LEVEL,
            LEADERBOARD_ID.NONE,  //TOTAL_SONGS_COMPLETED_100_PERCENT,
            LEADERBOARD_ID.SONGS_FAILED,  //TOTAL_SONGS_FAILED,
            LEADERBOARD_ID.NONE   //EXPERIENCE_POINTS,
	};
	
	public struct ICON
	{
		public uint width;
		public uint height;
		public Color[] pixels;
		public Texture2D texture;
		public bool ready;
	}	
	
	public struct FRIEND
	{
		public uint id;
		public string userName;
		public ICON icon;		
	}

	public static string PlatformUserName
	{
		get {return userName;}
	}
		
	public static ICON PlatformUserIcon
	{
		get {return userIcon;}
	}
	
	public struct LEADERBOARD_ENTRY
	{
		public string userName;
		public ulong rank;
		public ulong score;
		public ICON icon;		
	}	
	
	
	public struct LEADERBOARD
	{
		public string leaderboardName;
		public ulong steamHandle;
		public LEADERBOARD_ENTRY[] entries;
		public LEADERBOARD_ENTRY usersEntry;
	}
	
	private static uint userSteamID;
	private static string userName;
	private static ICON userIcon;

	public static uint PlatformUserId
	{
		get {return userSteamID;}
	}	
	
	public static FRIEND[] friends;	
	public static LEADERBOARD[] leaderboards;		
	
	private static THIRD_PARTY_COMMUNITY thirdPartyCommunity = THIRD_PARTY_COMMUNITY.NONE;			
	private static CommunityDataCallbackType actionCallback;
	private static Thread dllThread;
	private static bool initialized = false;
	private static bool serviceInitialized = false;
	private static bool	userIsOnline = true;

	private enum THIRD_PARTY_COMMUNITY{
		NONE,
		STEAM
	}	
	
	public static bool DurationLongerThanMinimum(object durationInMilliseconds)
	{
		int milli = 0;
		if(durationInMilliseconds == null) return false;
		if(durationInMilliseconds is int)
			milli = (int)durationInMilliseconds;
		else
			milli = Convert.ToInt32((durationInMilliseconds.ToString()));
		
		return (milli > MINIUMUM_SECONDS_FOR_EXPERIENCE_THRESHOLD * 1000);
	}
	
	
	
	public static bool initialize()
	{
		Util.Debug_Log ("ThirdPartyCommunityDataInterfaceScript.initialize()");
		
		#if UNITY_EDITOR
		Util.Always_Log ("steam");
		thirdPartyCommunity = THIRD_PARTY_COMMUNITY.STEAM;
		#elif UNITY_MAC
		#elif UNITY_STANDALONE_WIN
		Util.Always_Log ("steam");
		thirdPartyCommunity = THIRD_PARTY_COMMUNITY.STEAM;	
		#endif

		if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
		{
			userIsOnline = initializeSteam((uint)ACHIEVEMENTS.NUM_ACHIEVEMENTS);
		}
		
		//Initialize level up to experience point array
		initializeLevelUpArray();
		
		initialized = true;	
		getUserName();
		Util.Always_Log ("userName*********: " + userName);
		
		return userIsOnline;
	}
	
	public static string GetUsersDataDirectory()
	{				
		if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
		{
			if(!initialized) return Directory.GetCurrentDirectory();
			if(userDataDirectory != null) return userDataDirectory;
		}		
		return Directory.GetCurrentDirectory();
	}
	
	public static void release()
	{
		if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM) releaseSteam();
	}
	
	private static void initializeLevelUpArray()
	{
		EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL = new int[LEVEL_CAP];
		int diff = 0;
		EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[0] = 0;
		EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[1] = 400;
		for(int i = 2; i < EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL.Length; i++)
		{
			diff = i / 5 * 1000;
			if(i < 5) diff = 500;
			EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[i] = EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[i - 1] + diff;
		}
	}
	
	
	private static bool initializeSteam(uint numAchievements)
	{
		bool success = true;
						
		if(!SteamScript.InitSteam())
		{
			Util.Always_Log ("cannot InitSteam");
			serviceInitialized = false;
			return false;	
		}
		
		serviceInitialized = true;
		userSteamID = SteamScript.GetAccountID();
		Util.Always_Log ("SteamScript.GetAccountID()*********: "+userSteamID);
		
		IntPtr pS = SteamScript.GetSteamUserDataFolder();
		if(pS != IntPtr.Zero)
		{
			userDataDirectory = Marshal.PtrToStringAnsi(pS);
		}
		Util.Always_Log ("userDataDirectory: "+ userDataDirectory);
	
		if(!SteamScript.IsLogOn())
		{
			Util.Always_Log ("could not get log on status");
			success = false;
		}
		
		if(!SteamScript.InitLeaderboards())
		{
			Util.Always_Log ("could not init leaderboards");
		}
		
		if(!SteamScript.InitStatsAchievement(numAchievements))
		{
			Util.Always_Log ("could not init stats and achievements");
		}	
		Util.Always_Log ("success InitSteam");
		
		return success;
	}
	
	private static void releaseSteam()
	{		
		if(!Application.isEditor)
		{			
			SteamScript.FreeLeaderboards();
			SteamScript.FreeStatsAchievement();	
			SteamScript.FreeSteam();
		}
	}
	
	
	//True while a request runs: set when the request is taken, before its worker starts, and cleared when the worker ends
	private static bool dllExecuting = false;
	public static bool CanExecute{
		get{return !dllExecuting;}
	}

	public static bool serviceAvailable(){
		return serviceInitialized;
	}
	
	public static bool launchBrowser(string address)
	 {
	 
		if(!serviceAvailable())
		{
			Application.OpenURL(address);
			return true;
		}
		
		if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
		{
			SteamScript.LaunchSteamOverlayWithBrowser(address);
				return true;
		}
		else
		{			
			Application.OpenURL(address);
			return true;
		}
	 }

	
	//Steam get 
	public static string getUserName()
	{
		if(!serviceAvailable())
		{
			return null;
		}
		
		if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
		{
			IntPtr pS = SteamScript.GetLocalUserName();
			userName = Marshal.PtrToStringAnsi(pS);
			return userName;
		}
		return null;
	}
	
	
	public static bool getUserIcon(CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		
		if(userIcon.texture != null)
		{
			UnityEngine.Object.Destroy(userIcon.texture);	
			userIcon.ready = false;
		}
		actionCallback = cb;
		
		ThreadController tc = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		GetUserIconThread gt = (GetUserIconThread) tc.GetThreadContainer(typeof(GetUserIconThread));
		gt.CallBack = CompleteGetUserIcon_CallBack;
		dllExecuting = true;
		gt.execute();
		return true;	
	}
	
	class GetUserIconThread : ThreadController.ThreadContainer{
		
		public GetUserIconThread()
		{
			start = getUserIcon_exec;				
		}
		
		private void getUserIcon_exec()
		{
			bool ret_success = true;	
			CallBackParameters = new object[2];
			CallBackParameters[0] = false;
			CallBackParameters[1] = null;
			
			if(!serviceAvailable())
			{				
				ret_success = false;
			}
			else if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
			{
				dllExecuting = true;					
				userIcon.ready = false;
				
				uint bufSize = 0;
				IntPtr pS = SteamScript.GetLocalUserAvatarImage(ref bufSize, ref userIcon.width, ref userIcon.height);
				if(bufSize > 0)
				{
		       		userIcon.pixels = SteamScript.GetColorArrayFromIntrPtr(pS, bufSize, userIcon.width, userIcon.height);
					Util.Debug_Log("userIcon bufSize: " + bufSize + " dimensions: " + userIcon.width + "x" + userIcon.height);
				}
			}
			dllExecuting = false;	
			CallBackParameters[0] = ret_success;
		}
	}
	
	private static void CompleteGetUserIcon_CallBack(bool success, object result)
	{
		Util.Debug_Log("CompleteGetUserIcon_CallBack accessed");
		if(success) {			
			userIcon.texture = SteamScript.GetTexture2DFromColorArray(userIcon.pixels, userIcon.width, userIcon.height);
			userIcon.ready = true;									
		}
		if(actionCallback != null) actionCallback(success);
		
	}
	
	public static bool getAllFriends(CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		actionCallback = cb;
		
		if(friends != null){
			for(int i = 0; i < friends.Length; i++){
				if(friends[i].icon.texture != null){
					UnityEngine.Object.Destroy(friends[i].icon.texture);
					friends[i].icon.ready = false;
				}
			}
		}
		actionCallback = cb;
		
		ThreadController tc = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		GetFriendsThread gt = (GetFriendsThread) tc.GetThreadContainer(typeof(GetFriendsThread));
		gt.CallBack = CompleteGetFriends_CallBack;
		dllExecuting = true;
		gt.execute();
		return true;
	}
	
	class GetFriendsThread : ThreadController.ThreadContainer{
		
		public GetFriendsThread()
		{
			start = getAllFriends_exec;				
		}			
		private void getAllFriends_exec()
		{
			bool ret_success = true;			
			CallBackParameters = new object[2];
			CallBackParameters[0] = false;
			CallBackParameters[1] = null;
			
			if(!serviceAvailable())
			{
				ret_success = false;
			}
			else if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
			{					
				dllExecuting = true;
				uint num_friends = SteamScript.RetrieveFriends();
				if(num_friends == 0)
				{
					ret_success = false;
				}
				else
				{
					friends = new FRIEND[num_friends];
					uint retrievedLength = 0;
					IntPtr p = SteamScript.GetFriendsSteamIDs(ref retrievedLength);
					
					if(retrievedLength != num_friends)
					{
						ret_success = false;	
					}
					else
					{	
						int[] friendIds = new int[retrievedLength];
						Marshal.Copy(p, friendIds, 0, (int)retrievedLength);
						for(int i = 0; i < friends.Length; i++)
						{				
							IntPtr pName = SteamScript.GetFriendName (i);
							friends[i].userName = Marshal.PtrToStringAnsi(pName);
							friends[i].id = (uint)friendIds[i];
							friends[i].icon.ready = false;
							
							uint bufSize = 0;
							IntPtr pS = SteamScript.GetFriendAvatarIcon(i, ref bufSize, ref friends[i].icon.width, ref friends[i].icon.height);
							if(bufSize > 0)
							{					
								friends[i].icon.pixels = SteamScript.GetColorArrayFromIntrPtr(pS, bufSize, friends[i].icon.width, friends[i].icon.height);								
							}							
						}
					}
				}
			}
			dllExecuting = false;	
			CallBackParameters[0] = ret_success;
		}
		
		
	}

	private static void CompleteGetFriends_CallBack(bool success, object result)
	{
		Util.Debug_Log("CompleteGetFriends_CallBack accessed");
		if(success) {
			for(int i = 0; i < friends.Length; i++){
				friends[i].icon.texture = SteamScript.GetTexture2DFromColorArray(friends[i].icon.pixels, friends[i].icon.width, friends[i].icon.height);
				friends[i].icon.ready = true;
			}			
		}
		
		if(actionCallback != null) actionCallback(success);
		
	}
	
	public static bool initializeLeaderboards(CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		actionCallback = cb;
		destroyLeaderboardIcons();
		
		ThreadController tc = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		InitializeLeaderboardThread gt = (InitializeLeaderboardThread) tc.GetThreadContainer(typeof(InitializeLeaderboardThread));
		gt.CallBack = CompleteInitializeLeaderboard_CallBack;
		dllExecuting = true;
		gt.execute();
		return true;
		
	}
	
	class InitializeLeaderboardThread : ThreadController.ThreadContainer{
		
		public InitializeLeaderboardThread()
		{
			start = initializeLeaderboards_exec;				
		}
		
		private void initializeLeaderboards_exec()
		{
			bool ret_success = true;			
			CallBackParameters = new object[2];
			CallBackParameters[0] = false;
			CallBackParameters[1] = null;
			
			if(!serviceAvailable())
			{
				ret_success = false;
			}
			else if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
			{					
				dllExecuting = true;
				leaderboards = new LEADERBOARD[leaderboardNames.Length];			
				for(int i = 0; i < leaderboardNames.Length; i++)
				{
					leaderboards[i].leaderboardName = leaderboardNames[i];					
					leaderboards[i].steamHandle = SteamScript.FindLeaderboard(leaderboardNames[i]);									
					Util.Always_Log("leaderboards["+i+"].steamHandle: " + leaderboards[i].steamHandle);
				}
			}
		dllExecuting = false;
		CallBackParameters[0] = ret_success;
		}
	}
	
	private static void CompleteInitializeLeaderboard_CallBack(bool success, object result)
	{
		Util.Debug_Log("CompleteInitializeLeaderboard_CallBack accessed");
		
		if(actionCallback != null) actionCallback(success);
		
	}
	
	
	
	public static bool getAllLeaderboards(int maxEntriesPerLeaderboard, CommunityDataCallbackType cb)
	{
		if(dllExecuting) {
			Util.Debug_Log("getAllLeaderboards Already doing something");
			return false;
		}
		actionCallback = cb;		
		destroyLeaderboardIcons();
		actionCallback = cb;
		
		ThreadController tc = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		GetLeaderboardThread gt = (GetLeaderboardThread) tc.GetThreadContainer(typeof(GetLeaderboardThread));
		gt.maxLeaderboardEntries = maxEntriesPerLeaderboard;
		gt.CallBack = CompleteGetLeaderboard_CallBack;
		dllExecuting = true;
		gt.execute();
		return true;		
	}	
	
	private static void destroyLeaderboardIcons()
	{
		if(leaderboards != null){
			for(int i = 0; i < leaderboards.Length; i++)	
			{
				if(leaderboards[i].entries != null){
					for(int p = 0; p < leaderboards[i].entries.Length; p++){
						if(leaderboards[i].entries[p].icon.texture != null){
							UnityEngine.Object.Destroy(leaderboards[i].entries[p].icon.texture);
							leaderboards[i].entries[p].icon.ready = false;
						}
					}	
				}	
			}		
		}
	}
	
	
	class GetLeaderboardThread : ThreadController.ThreadContainer{
		
		public int maxLeaderboardEntries;

		public GetLeaderboardThread()
		{
			start = getAllLeaderboards_exec;				
		}	
		
		private void getAllLeaderboards_exec()
		{
			bool ret_success = true;			
			CallBackParameters = new object[2];
			CallBackParameters[0] = false;
			CallBackParameters[1] = null;
			
			if(!serviceAvailable())
			{				
				ret_success = false;
			}
			else
			{							
				if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
				{					
					dllExecuting = true;
					leaderboards = new LEADERBOARD[leaderboardNames.Length];			
					for(int i = 0; i < leaderboardNames.Length; i++)
					{
						leaderboards[i].leaderboardName = leaderboardNames[i];					
						leaderboards[i].steamHandle = SteamScript.FindLeaderboard(leaderboardNames[i]);									
						Util.Always_Log("leaderboards["+i+"].steamHandle: " + leaderboards[i].steamHandle);
						if(leaderboards[i].steamHandle == 0){					
							continue;
						}
						if(!SteamScript.GetLeaderboardList(leaderboards[i].steamHandle, false, maxLeaderboardEntries))					
						{
							Util.Always_Log("could not get list of leaders");
							ret_success = false;
							break;
						}
			
						uint bufSize;
						IntPtr pS;
						int num_entries = SteamScript.GetNumberOfLeaderboardEntries();
						
						if(num_entries > 0){					
							leaderboards[i].entries = new LEADERBOARD_ENTRY[num_entries];					
							for(int e = 0; e < num_entries; e++)
							{	
								pS = SteamScript.GetLeaderName(e);
								leaderboards[i].entries[e].userName = Marshal.PtrToStringAnsi(pS);
								leaderboards[i].entries[e].rank = SteamScript.GetLeaderRank(e);
								leaderboards[i].entries[e].score = SteamScript.GetLeaderScore(e);	
								leaderboards[i].entries[e].icon.ready = false;										
								bufSize = 0;
								pS = SteamScript.GetLeaderAvatar(e, ref bufSize, ref leaderboards[i].entries[e].icon.width, ref leaderboards[i].entries[e].icon.height);
								if(bufSize > 0)
								{					
									leaderboards[i].entries[e].icon.pixels = SteamScript.GetColorArrayFromIntrPtr(pS, bufSize, 
	                                                                        leaderboards[i].entries[e].icon.width, leaderboards[i].entries[e].icon.height);								
								}	
							}	
						}
						
						if(!SteamScript.GetLeaderboardList(leaderboards[i].steamHandle, true, 1))
						{
							Util.Always_Log("could not get current player's position");
							ret_success = false;
							break;
						}				
						num_entries = SteamScript.GetNumberOfLeaderboardEntries();		
						pS = SteamScript.GetLeaderName(0);						
						string userName = Marshal.PtrToStringAnsi(pS);		
						leaderboards[i].usersEntry.userName = (num_entries > 0) ? userName : "";
						leaderboards[i].usersEntry.rank = (num_entries > 0) ? SteamScript.GetLeaderRank(0) : 0;
						leaderboards[i].usersEntry.score = (num_entries > 0) ? SteamScript.GetLeaderScore(0) : 0;
						leaderboards[i].usersEntry.icon.ready = false;				
						if(num_entries > 0)
						{															
							bufSize = 0;
							pS = SteamScript.GetLeaderAvatar(0, ref bufSize, ref leaderboards[i].usersEntry.icon.width, ref leaderboards[i].usersEntry.icon.height);
							if(bufSize > 0)
							{					
								leaderboards[i].usersEntry.icon.pixels = SteamScript.GetColorArrayFromIntrPtr(pS, bufSize, 
                                                                    leaderboards[i].usersEntry.icon.width, leaderboards[i].usersEntry.icon.height);								
							}		
						}				
					}					
				}
				printLeaderboardInfo();
			}
			dllExecuting = false;	
			CallBackParameters[0] = ret_success;
		}	
	}

	private static void CompleteGetLeaderboard_CallBack(bool success, object result)
	{
		Util.Debug_Log("CompleteGetLeaderboard_CallBack accessed");
		if(success) {
			for(int i = 0; i < leaderboards.Length; i++)
			{
				if(leaderboards[i].entries != null)
				{					
					for(int e = 0; e < leaderboards[i].entries.Length; e++)
					{							
						leaderboards[i].entries[e].icon.texture = SteamScript.GetTexture2DFromColorArray(
                                               leaderboards[i].entries[e].icon.pixels, leaderboards[i].entries[e].icon.width, leaderboards[i].entries[e].icon.height);											
						leaderboards[i].entries[e].icon.ready = true;
					}
					
					leaderboards[i].usersEntry.icon.texture = SteamScript.GetTexture2DFromColorArray(
                                       leaderboards[i].usersEntry.icon.pixels, leaderboards[i].usersEntry.icon.width, leaderboards[i].usersEntry.icon.height);	
					leaderboards[i].usersEntry.icon.ready = true;
				}
			}		
		}
		
		if(actionCallback != null) actionCallback(success);
	}
	
	private static void printLeaderboardInfo()
	{
		if(leaderboards == null){
			Util.Always_Log("leaderboards is null");
			return;
		}
		
		for(int i = 0; i < leaderboards.Length; i++)
		{						
			Util.Always_Log(leaderboards[i].leaderboardName + ": " + leaderboards[i].steamHandle);
			Util.Always_Log("user: " + leaderboards[i].usersEntry.userName + " rank: " + leaderboards[i].usersEntry.rank + " score: "+leaderboards[i].usersEntry.score);
			if(leaderboards[i].entries != null)
			{
				Util.Always_Log("leaders:");
				for(int e = 0; e < leaderboards[i].entries.Length; e++)
				{
					Util.Always_Log 	("leader: " + leaderboards[i].entries[e].userName + " rank: " + leaderboards[i].entries[e].rank + " score: "+leaderboards[i].entries[e].score);
				}	
			}
		}		
	}
	
	private static LEADERBOARD_ID leaderboardScoreSubmit_id;
	private static uint leaderboardScoreSubmit_val;
	public static bool submitLeaderboardScore(LEADERBOARD_ID id, uint scoreVal, CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		Util.Debug_Log("submitLeaderboardScore: "+id);
		actionCallback = cb;		
		leaderboardScoreSubmit_id = id;
		leaderboardScoreSubmit_val = scoreVal;		
		
		dllThread = new Thread(submitLeaderboardScore_exec);
		dllExecuting = true;
		dllThread.Start();
		return true;
	}
	
	private static void submitLeaderboardScore_exec()
	{
		Util.Debug_Log("submitLeaderboardScore_exec()");
		bool ret_success = true;		
		if(!serviceAvailable() || leaderboards == null)
		{
			ret_success = false;
		}
		else if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
		{
			Util.Debug_Log("THIRD_PARTY_COMMUNITY.STEAM");
			dllExecuting = true;
			Util.Debug_Log("leaderboards[(int)leaderboardScoreSubmit_id]: "+ leaderboards[(int)leaderboardScoreSubmit_id].steamHandle);			
			if(!SteamScript.UpdateLeaderboard(leaderboards[(int)leaderboardScoreSubmit_id].steamHandle, leaderboardScoreSubmit_val))
			{
				ret_success = false;
			}
			Util.Debug_Log("steam script returned");
		}
		dllExecuting = false;		
		Util.Debug_Log("actionCallback != null: "+(actionCallback != null));
		if(actionCallback != null) actionCallback(ret_success);
	}		
	
	public static bool loadAllStatsAndAchievements(CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		actionCallback = cb;
				
		if(userAchievements != null){
			for(int i = 0; i < userAchievements.Length; i++){
				if(userAchievements[i].icon.texture != null){
					UnityEngine.Object.Destroy(userAchievements[i].icon.texture);	
					userAchievements[i].icon.ready = false;
				}
			}
		}
		
		ThreadController tc = (ThreadController)ControllerManager.Singleton.GetController(typeof(ThreadController));
		GetStatsAndAchievementsThread gt = (GetStatsAndAchievementsThread) tc.GetThreadContainer(typeof(GetStatsAndAchievementsThread));
		gt.CallBack = CompleteGetStatsAndAchievements_CallBack;
		dllExecuting = true;
		gt.execute();
		return true;
	}
			
	class GetStatsAndAchievementsThread : ThreadController.ThreadContainer{
		
		public GetStatsAndAchievementsThread()
		{
			start = loadAllStatsAndAchievements_exec;				
		}			
		private void loadAllStatsAndAchievements_exec()
		{
			bool ret_success = true;			
			CallBackParameters = new object[2];
			CallBackParameters[0] = false;
			CallBackParameters[1] = null;
			
			if(!serviceAvailable())
			{
				ret_success = false;
			}
			else{
				dllExecuting = true;
				if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
				{					
					Util.Always_Log ("loading steam stats");
					
					DateTime now = DateTime.Now;
					bool success = SteamScript.getUpdatedUserStatsAndAchievements();
					if(!success)
					{
						Util.Always_Log ("getUpdatedUserStatsAndAchievements() returned false");
						ret_success = false;
					}
					else
					{						
						userStats = SteamScript.getAllUserStats();
						DateTime after = DateTime.Now;
						TimeSpan execDuration = after - now;
						Util.Always_Log ("stats execDuration: " + execDuration);
						if(userStats == null)
						{
							Util.Always_Log ("could not pull stats from server");
							ret_success = false;
						}
						else 
						{	
							for(int i = 0; i < userStats.Length; i++)
							{					
								Util.Always_Log ("statName: " + userStats[i].statName +
									" statIdentifier: " + userStats[i].statIdentifier + 
									" statValue: " + userStats[i].statValue);
							}
							
							userAchievements = SteamScript.getAllUserAchievements();
							if(userAchievements == null)
							{
								Util.Always_Log ("could not pull achievements from server");
								ret_success = false;
							}
						}
					}
				}			
			}
			dllExecuting = false;	
			CallBackParameters[0] = ret_success;
		}
	}
	
	private static void CompleteGetStatsAndAchievements_CallBack(bool success, object result)
	{
		Util.Debug_Log("CompleteGetStatsAndAchievements_CallBack");
		if(success) {
			for(int i = 0; i < userAchievements.Length; i++){
				userAchievements[i].icon.texture = SteamScript.GetTexture2DFromColorArray(
                                       userAchievements[i].icon.pixels, userAchievements[i].icon.width, userAchievements[i].icon.height);
				userAchievements[i].icon.ready = true;
			}
		}
		if(actionCallback != null) actionCallback(success);
	}
	
	private static ACHIEVEMENTS achievementToUnlock;
	public static bool unlockAchievement(ACHIEVEMENTS a, CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		actionCallback = cb;
		achievementToUnlock = a;
		dllThread = new Thread(unlockAchievement_exec);
		dllExecuting = true;
		dllThread.Start();
		return true;
	}
	
	public static void unlockAchievement_exec()
	{
		dllExecuting = true;
		bool ret_success = true;
		if(!serviceAvailable())
		{
			ret_success = false;
		}
		else if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
		{					
			if(userAchievements == null){
				ret_success = false;
			}
			else if(!SteamScript.SetAchievement((int)achievementToUnlock))
			{				
				ret_success = false;
			}			
		}
		dllExecuting = false;
		if(actionCallback != null) actionCallback(ret_success);
	}	
	
	
	public static bool commitStats(CommunityDataCallbackType cb)
	{
		if(dllExecuting) return false;
		actionCallback = cb;
		dllThread = new Thread(commitStats_exec);
		dllExecuting = true;
		dllThread.Start();
		return true;
	}
	
	private static void commitStats_exec()
	{
		bool ret_success = true;
		if(!serviceAvailable())
		{
			ret_success = false;
		}
		else{
			dllExecuting = true;
			Util.Debug_Log("commitStats()");
			if(thirdPartyCommunity == THIRD_PARTY_COMMUNITY.STEAM)
			{
				if(userStats != null)
				{					
					for(int i = 0; i < userStats.Length; i++){
						bool ret = SteamScript.SetStat(userStats[i].statIdentifier, userStats[i].statValue);
						if(!ret)
							Util.Debug_Log("could not set stat for " + userStats[i].statIdentifier);
					}
					if(!SteamScript.CommitStats())
					{				
						ret_success = false;
					}
				}				
			}
			if(thirdPartyCommunity != THIRD_PARTY_COMMUNITY.STEAM || userStats != null)
				Util.Debug_Log("stats updated");
		}
		dllExecuting = false;
		if(actionCallback != null) actionCallback(ret_success);
	}

	
	public static int getStatValue(STATS s)
	{
		if(userStats == null) return 0;
		return userStats[(int)s].statValue;
	}

	public static void setStatValue(STATS s, int val)
	{
		if(userStats == null) return;
		userStats[(int)s].statValue = val;
	}


	public static void incrementStat(STATS s, int increment)
	{
		if(userStats == null) return;		
		int statVal = getStatValue(s);
		setStatValue(s, statVal + increment);
	}

	public static string getStatName(STATS s)
	{
		if(userStats == null) return null;
		return userStats[(int)s].statName;
	}

	public static float getNextLevelPercentage(int currentLevel, int additionalExperiencePoints)
	{
		if(currentLevel >= (EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL.Length -1)) //Max Level
			return 1.0f;
		int nextLevelPoints = EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[currentLevel+1];
		int currentLevelPoints = EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[currentLevel];
		int currLifeXP = getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS) +additionalExperiencePoints;
		
		float lvlPerc = ((currLifeXP - currentLevelPoints)/(float)(nextLevelPoints - currentLevelPoints));
		
		return lvlPerc;
		
	}
	
	
	public static int getLevelBasedOnExpPoints(int additionalPoints)
	{
		int expPoints = getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS);
		int length = EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL.Length;
		Util.Debug_Log("getLevelBasedOnExpPoints()");
		Util.Debug_Log("expPoints: " + expPoints + " additional points: " + additionalPoints);
		expPoints += additionalPoints;
		//If greater that max level, return last level
		if(expPoints >= EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[length - 1]) 
			return length - 1;
		
		for(int i = 1; i < length; i++)
		{
			if(expPoints < EXPERIENCE_POINTS_REQUIRED_FOR_LEVEL[i])
			{
				return i - 1;
			}
		}

		return 0;
	}
	
	public static int getLevelBasedOnExpPoints()
	{
		return getLevelBasedOnExpPoints(0); 
	}
	
}
