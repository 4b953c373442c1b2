using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Collects stat updates and sends them in one commit, followed one by one by leaderboard submits;
/// achievement unlocks run one at a time.
/// </summary>
public class StatUpdateScript : MonoBehaviour {
	/// <summary>
	/// A batch is sent once this many requests are waiting, this many seconds have passed since the
	/// first, or an immediate update was asked for.
	/// </summary>
	private const int NUM_REQUESTS_TO_BUNDLE = 10;
	private const float REQUEST_AGGREGATE_TIMEOUT = 5.0f;
	
	public enum ACTION {INCREMENT, DECREMENT, SET}
	
	// private class / structure
	private class STAT_UPDATE_REQUEST {
		public ThirdPartyCommunityDataInterfaceScript.STATS stat;
		public ACTION action;
		public int value;
		public bool handled;
		
		public STAT_UPDATE_REQUEST(ThirdPartyCommunityDataInterfaceScript.STATS s, ACTION a, int v) {
			stat = s;
			action = a;
			value = v;
			handled = false;
		}
	}

	// private variables
	private System.Collections.ArrayList requests;
	/// <summary>
	/// Only one service call chain runs at a time; callbacks clear this flag.
	/// </summary>
	private bool transactionPending;
	private float timeAggregateSinceFirstUpdateRequest = 0.0f;
	private bool dontWaitForAggregatesBeforeUpdating = false;
	private bool recalculateUsersCurrentLevel = false;
	private System.Collections.ArrayList leaderboardUpdateQueue;
	private System.Collections.ArrayList achievementUnlockQueue;
	
	// public methods
	
	public void UnlockAchievement(ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS a) {
		achievementUnlockQueue.Add(a);
	}
	
	/// <summary>
	/// SET needs a value, so a SET without one is ignored.
	/// </summary>
	public void UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS s, ACTION a, bool updateImmediately) {
		if(a != ACTION.SET) {
			UpdateStat(s, a, 0, updateImmediately);
		}
	}
	
	public void UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS s, ACTION a, int v, bool updateImmediately) {
		STAT_UPDATE_REQUEST r;
		
		// Requests are dropped, not kept, while the service is unavailable.
		if(!ThirdPartyCommunityDataInterfaceScript.serviceAvailable()) {
			// return, because we don't want the stat updates to pile up in memory
			return;
		}
		
		r = new STAT_UPDATE_REQUEST(s, a, v);
		requests.Add(r);
		// A non-immediate update after an immediate one keeps the early send.
		dontWaitForAggregatesBeforeUpdating |= updateImmediately;
	}

	// Use this for initialization
	void Start () {
		requests = new ArrayList(20);
		leaderboardUpdateQueue = new ArrayList(20);
		achievementUnlockQueue = new ArrayList(20);
		transactionPending = false;
		timeAggregateSinceFirstUpdateRequest = 0.0f;
		dontWaitForAggregatesBeforeUpdating = false;
	}

	// Update is called once per frame
	void Update () {
		// Update may run before Start has made the lists.
		if(requests == null) {
			return;
		}
		
		int numRequests = requests.Count;
		int numAchievementRequests = achievementUnlockQueue.Count;
		
		if(numRequests > 0) {
			timeAggregateSinceFirstUpdateRequest += Time.deltaTime;
		}
		
		// handle immediate achievement updates first (before aggregates)
		if(numAchievementRequests > 0 && !transactionPending) {
			ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS a = (ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS)achievementUnlockQueue[0];
			
			ThirdPartyCommunityDataInterfaceScript.CommunityDataCallbackType callback = achievementUnlockComplete_CB;
			
			// Set before the call, since the callback may come before the call returns.
			transactionPending = true;
			bool rv = ThirdPartyCommunityDataInterfaceScript.unlockAchievement(a, callback);
			
			// If the call is refused, the same achievement is tried again next frame.
			if(!rv) {
				transactionPending = false;
				return;
			}
		} else if(numRequests > 0 && !transactionPending) {
			if(dontWaitForAggregatesBeforeUpdating || numRequests >= NUM_REQUESTS_TO_BUNDLE || timeAggregateSinceFirstUpdateRequest >= REQUEST_AGGREGATE_TIMEOUT) {
				
				// first handle any standard stat updates
				foreach (STAT_UPDATE_REQUEST r in requests) { 
					if(r.handled) {
						continue;
					}
					
					// Stats are changed on the local copy and only sent by commitStats below.
					if(r.stat == ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS) {
						Util.Debug_Log("---------------------------- updating experience points -----------------------");
					}
					
					int currentValue = ThirdPartyCommunityDataInterfaceScript.getStatValue(r.stat);
					
					if(r.action == ACTION.SET) {
						ThirdPartyCommunityDataInterfaceScript.setStatValue(r.stat, r.value);
					} else if(r.action == ACTION.INCREMENT) {
						Util.Debug_Log("incrementing. orig: " + currentValue + " to add: " + r.value);
						ThirdPartyCommunityDataInterfaceScript.setStatValue(r.stat, currentValue+r.value);
					} else if(r.action == ACTION.DECREMENT) {
						ThirdPartyCommunityDataInterfaceScript.setStatValue(r.stat, currentValue-r.value);
					} else {
						Util.Debug_Log("unknown state for stat request action");
					}
					
					// check if need to queue leaderboard update for this stat
					if(ThirdPartyCommunityDataInterfaceScript.STAT_TO_LEADERBOARD_MAP[(int)r.stat] != ThirdPartyCommunityDataInterfaceScript.LEADERBOARD_ID.NONE) {
						int numInQueue = 0;
						for(int i = 0; i < leaderboardUpdateQueue.Count; i++) {
							if(((ThirdPartyCommunityDataInterfaceScript.STATS)leaderboardUpdateQueue[i]) == r.stat) {
								numInQueue++;
							}
						}
						
						if(numInQueue == 0) {
							leaderboardUpdateQueue.Add(r.stat);
						}
					}
					
					// handle additional points if this update is a milestone (checking if points can be added to user more than once)
					addExpRewardPoints(r.stat);
					
					// The level is recalculated from the new experience points.
					if(r.stat == ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS) {
						Util.Debug_Log("setting current level: " + ThirdPartyCommunityDataInterfaceScript.getLevelBasedOnExpPoints());
						ThirdPartyCommunityDataInterfaceScript.setStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.CURRENT_LEVEL, ThirdPartyCommunityDataInterfaceScript.getLevelBasedOnExpPoints());
					}
				
					r.handled = true;
				}
				
				// reset the list
				requests.Clear();
				
				// just send all the updates at once
				ThirdPartyCommunityDataInterfaceScript.CommunityDataCallbackType callback = transactionComplete_CB;
				
				transactionPending = true;
				// If the commit is refused, the list is already cleared, so these updates are not
				// sent again.
				bool rv = ThirdPartyCommunityDataInterfaceScript.commitStats(callback);
				
				if(!rv) {
					Util.Debug_Log("could not commit stats");
					transactionPending = false;
					return;
				}
				
				timeAggregateSinceFirstUpdateRequest = 0.0f;
			}
		} 
		
	}
	
	// private methods
	
	private void transactionComplete_CB(bool result) {
		// Leaderboards are still sent on failure, from the local stat values.
		if(!result) {
			Util.Debug_Log("failure committing stats");
		
			// throw away those stats. dont want them to pile up
		} else {
			Util.Debug_Log("stats committed");
		}
		
		// check if need to send leaderboards updates as well
		if(leaderboardUpdateQueue.Count > 0) {
			Util.Debug_Log("sending leaderboard update");
			sendLeaderboardUpdate();
		} else {
			Util.Debug_Log("nothing left to update. resetting flags");
			transactionPending = false;
			dontWaitForAggregatesBeforeUpdating = false;
		}

	}
	
	private void leaderboardUpdateComplete_CB(bool result) {
		Util.Debug_Log("leaderboardUpdateComplete_CB");
		
		// remove the first element.
		leaderboardUpdateQueue.RemoveAt(0);
		
		Util.Debug_Log("leaderboardUpdateQueue.Count: " + leaderboardUpdateQueue.Count);
		
		if(leaderboardUpdateQueue.Count > 0) {
			// send the next one
			sendLeaderboardUpdate();
		} else {
			// we are finished
			transactionPending = false;
			dontWaitForAggregatesBeforeUpdating = false;
		}
	}
	
	private void achievementUnlockComplete_CB(bool result) {
		Util.Debug_Log("achievementUnlockComplete_CB");
		
		// The head of the queue is removed even if the unlock failed.
		achievementUnlockQueue.RemoveAt(0);
		transactionPending = false;
	}
	
	private void sendLeaderboardUpdate() {
		Util.Debug_Log("sendLeaderboardUpdate()");
		
		// safety check in case the update gets called in 1 frame
		if(leaderboardUpdateQueue.Count == 0) {
			Util.Debug_Log("nothing to send. resetting flags");
			transactionPending = false;
			dontWaitForAggregatesBeforeUpdating = false;
			return;
		}
		
		ThirdPartyCommunityDataInterfaceScript.STATS s = (ThirdPartyCommunityDataInterfaceScript.STATS)leaderboardUpdateQueue[0];

		// A negative stat becomes a large unsigned value here.
		uint u = (uint)ThirdPartyCommunityDataInterfaceScript.getStatValue(s);
		
		ThirdPartyCommunityDataInterfaceScript.CommunityDataCallbackType callback = leaderboardUpdateComplete_CB;
		
		// just send the first one
		bool rv = ThirdPartyCommunityDataInterfaceScript.submitLeaderboardScore(ThirdPartyCommunityDataInterfaceScript.STAT_TO_LEADERBOARD_MAP[(int)s], u, callback);
		
		// If the submit is refused, the chain ends here and the queue goes out after the next commit.
		if(!rv) {
			Util.Debug_Log("could not submit leaderboard score");
			transactionPending = false;
		} else {
			Util.Debug_Log("leaderboard score sent");
		}
	}
	
	/// <summary>
	/// Adds bonus experience when a stat hits exactly 25, 50 or 100; a value that jumps past them
	/// earns nothing.
	/// </summary>
	private void addExpRewardPoints(ThirdPartyCommunityDataInterfaceScript.STATS s) {
		int pointsToAdd = 0;
		uint v = 0;
		
		if(s == ThirdPartyCommunityDataInterfaceScript.STATS.NUM_DAYS_PLAYED) {
			v = (uint)ThirdPartyCommunityDataInterfaceScript.getStatValue(s);
			if(v == 25) {
				pointsToAdd = 1000;
			} else if(v == 50) {
				pointsToAdd = 5000;
			} else if(v == 100) {
				pointsToAdd = 10000;
			}
		} else if(s == ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_SONGS_COMPLETED) {
			
			v = (uint)ThirdPartyCommunityDataInterfaceScript.getStatValue(s);
			
			if(v == 25) {
				pointsToAdd = 1000;
			} else if(v == 50) {
				pointsToAdd = 5000;
			} else if(v == 100) {
				pointsToAdd = 10000;
			}
		}
		
		// Experience points are changed in place here, and no level recalculation follows unless
		// experience points are updated again.
		if(pointsToAdd > 0) {
			int expPoints = ThirdPartyCommunityDataInterfaceScript.getStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS);
			Util.Debug_Log("adding additional experience points. current val: " + expPoints + " expPointsToAdd: " + pointsToAdd);
			ThirdPartyCommunityDataInterfaceScript.setStatValue(ThirdPartyCommunityDataInterfaceScript.STATS.EXPERIENCE_POINTS, expPoints+pointsToAdd);
		}
	}
}
