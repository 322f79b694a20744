/*
 * Tracks objective tiers against game statistics and hands out their rewards. Init subscribes to
 * stat updates, defines the objectives in code, overlays saved progress and rebuilds the list of
 * completed but unclaimed tiers. That order matters because the claim list is read from the loaded
 * statuses. Stat updates advance tiers, which report completion back here. ClaimReward grants one
 * tier's reward, resets or retires it, and saves through GameDataManager.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class VELTEREL_DR_ObjectivesManager : VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>, IInitCallBack
{
	public static event Action objectiveStatusUpdated;

	/// <summary>
	/// This is keyed by objective id, but stat updates look it up by stat id, so an objective only
	/// reacts when its id equals a stat id, as both defined here do.
	/// </summary>
	Dictionary<string,VELTEREL_DR_Objective> objectivesDict = new Dictionary<string, VELTEREL_DR_Objective>();

	/// <summary>
	/// Completed tiers awaiting a claim; any entry makes IsRewardAvaialable return true.
	/// </summary>
	List<VELTEREL_DR_ObjectiveTarget> targetsYetToBeClaimed = new List<VELTEREL_DR_ObjectiveTarget>();

	public void Init(Action callBack)
	{
		GameStatistics.gameStatUpdated += GameStatistics_gameStatUpdated;
		DefineObjectives();
		LoadObjsFromData();
		LoadYetToClaimTargets();

		UISplashScreen.UnRegisterSingleton (this.gameObject);

		callBack ();
	}

	void GameStatistics_gameStatUpdated (string statID, GameStat stat, int amountAdded)
	{
		HandleStatUpdated (statID,stat,amountAdded);
	}

	void DefineObjectives()
	{
		
		// Tiers are listed in ascending order. With both flags true, every in-progress tier takes
		// the stat's count, so a highscore stat of 35 completes 10, 20 and 30 and leaves 40 at 35.
		CreateObjective ("STAT_HIGHSCORE", "STAT_HIGHSCORE", VELTEREL_DR_ObjectiveType.Progressive, 
			new List<VELTEREL_DR_ObjectiveTarget> () { 
				new VELTEREL_DR_ObjectiveTarget ("highscore_10",10, 0, string.Format ("Get a highscore of {0}", 10), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 50)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_20",20, 0, string.Format ("Get a highscore of {0}", 20), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 75)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_30",30, 0, string.Format ("Get a highscore of {0}", 30), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 100)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_40",40, 0, string.Format ("Get a highscore of {0}", 40), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 125)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_50",50, 0, string.Format ("Get a highscore of {0}", 50), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 150)),

				new VELTEREL_DR_ObjectiveTarget ("highscore_70",70, 0, string.Format ("Get a highscore of {0}", 70), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 200)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_90",90, 0, string.Format ("Get a highscore of {0}", 90), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 250)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_100",100, 0, string.Format ("Get a highscore of {0}", 100), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 300)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_125",125, 0, string.Format ("Get a highscore of {0}", 125), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 400)),
				new VELTEREL_DR_ObjectiveTarget ("highscore_150",150, 0, string.Format ("Get a highscore of {0}", 150), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 500))

			}, 
			true,true);

		// EndSession logs this stat by 1 per game, but direct read copies the stat's total rather
		// than the delta.
		CreateObjective ("STAT_PLAY_COUNT", "STAT_PLAY_COUNT", VELTEREL_DR_ObjectiveType.Progressive, 
			new List<VELTEREL_DR_ObjectiveTarget> () { 
				new VELTEREL_DR_ObjectiveTarget ("gamecount_10",10, 0, string.Format ("Play {0} games", 10), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 25)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_25",25, 0, string.Format ("Play {0} games", 25), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 50)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_50",50, 0, string.Format ("Play {0} games", 50), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 75)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_100",100, 0, string.Format ("Play {0} games", 100), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 150)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_150",150, 0, string.Format ("Play {0} games", 150), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 250)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_200",200, 0, string.Format ("Play {0} games", 200), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 300)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_300",300, 0, string.Format ("Play {0} games", 300), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 500)),
				new VELTEREL_DR_ObjectiveTarget ("gamecount_500",500, 0, string.Format ("Play {0} games", 500), VELTEREL_DR_ObjectiveStatus.InProgress, new VELTEREL_DR_ObjectiveReward ("Gems", 1000))

			}, 
			true,true);

	}

	void CreateObjective(string id, string assStatid, VELTEREL_DR_ObjectiveType objtype, List<VELTEREL_DR_ObjectiveTarget> targets,bool isCumulative=false,bool isDirectRead=false)
	{
		// Dictionary.Add throws on a repeated id, so each id may be defined only once.
		objectivesDict.Add (id, new VELTEREL_DR_Objective (id,assStatid, objtype, targets,isCumulative,isDirectRead));
	}

	/// <summary>
	/// Saved data only overlays goal, count and status onto defined tiers with a matching id. Saved
	/// objectives or tiers without a definition are dropped, new definitions keep their defaults,
	/// and the merged set is saved back.
	/// </summary>
	void LoadObjsFromData()
	{
		Dictionary<string, VELTEREL_DR_Objective> dic = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameObjectives ();
		if (dic != null && dic.Count > 0) {

			foreach (VELTEREL_DR_Objective ob in dic.Values) {
				if (objectivesDict.ContainsKey (ob.id)) {						

					List<VELTEREL_DR_ObjectiveTarget> tars = ob.targets;

					for (int i = 0; i < tars.Count; i++) {

						// Matching is by tier id, so a renamed tier starts from its defaults.
						var t = objectivesDict [ob.id].targets.FirstOrDefault (p => p.id == tars [i].id);
						if (t != null) {
							t.target = tars [i].target;
							t.curr = tars [i].curr;
							t.status = tars [i].status;
						}
					}



				}
			}
		}

		VELTEREL_WB_Singleton<GameDataManager>.Instance.SaveObjectives (objectivesDict);
	}

	void LoadYetToClaimTargets()
	{
		targetsYetToBeClaimed.Clear ();
		foreach (VELTEREL_DR_Objective ob in objectivesDict.Values)
		{
			
			for(int i=0;i<ob.targets.Count;i++)
			{
				if (ob.targets [i].status == VELTEREL_DR_ObjectiveStatus.Completed && !targetsYetToBeClaimed.Contains(ob.targets[i])) 
				{
					targetsYetToBeClaimed.Add (ob.targets [i]);
				}
			}

		}
	}

	void HandleStatUpdated(string statID, GameStat stat, int amountAdded)
	{
		if (objectivesDict.ContainsKey (statID))
		{
			VELTEREL_DR_Objective ob = objectivesDict [statID];

			List<VELTEREL_DR_ObjectiveTarget> targs = ob.targets;

			// Cumulative objectives advance every in-progress tier; others advance only the first
			// in-progress tier in list order. Completed and Claimed tiers are skipped either way.
			if (ob.isCumulative) {
				for (int i = 0; i < targs.Count; i++) {
					VELTEREL_DR_ObjectiveTarget t = targs [i];
					if (t.status == VELTEREL_DR_ObjectiveStatus.InProgress) {

						if(ob.isDirectReadFromStat)
						{
							// Direct read writes the stat's full count and ignores amountAdded.
							t.SetCount(stat.Count);
						}
						else
						{
							t.IncreaseCount (amountAdded);
						}

					}
				}
			} else {
				
				var t = ob.targets.FirstOrDefault (p => p.status == VELTEREL_DR_ObjectiveStatus.InProgress);
				if (t != null) {

					if(ob.isDirectReadFromStat)
					{
						t.SetCount(stat.Count);
					}
					else
					{
						t.IncreaseCount (amountAdded);
					}

				}
			}
		}
	}

	/// <summary>
	/// The Contains check keeps a tier from being listed twice when it completes again through
	/// SetCount or IncreaseCount.
	/// </summary>
	public void AddTargetToYetToClaimList(VELTEREL_DR_ObjectiveTarget t)
	{
		if (!targetsYetToBeClaimed.Contains (t)) {
			targetsYetToBeClaimed.Add (t);
		}
	}

	/// <summary>
	/// Only the first Completed tier in list order is claimed per call. With tiers 10 and 20 both
	/// completed, the first call grants 50 Gems and the second grants 75.
	/// </summary>
	public void ClaimReward(string objid)
	{
		if (objectivesDict.ContainsKey (objid)) {
			
			VELTEREL_DR_Objective ob = objectivesDict [objid];

			var t = ob.targets.FirstOrDefault (p => p.status == VELTEREL_DR_ObjectiveStatus.Completed);
			if(t!=null)
			{
				VELTEREL_DR_ObjectiveReward r = t.reward;
				RalraTo.VirtualStorage.GiveItem (r.virtualItemID, r.count);
				VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("Coins", 1.0f, 1.0f, false, false, LeanTweenType.linear, 0.0f);


				if (targetsYetToBeClaimed.Contains (t)) {
					targetsYetToBeClaimed.Remove (t);
				}

				// Repeated objectives reset the tier to zero and InProgress so it can be earned
				// again; all others become Claimed, which stat updates then skip.
				if (ob.type == VELTEREL_DR_ObjectiveType.Repeated)
				{
					t.curr = 0;
					t.ChangeStatus (VELTEREL_DR_ObjectiveStatus.InProgress);

				} else {
					t.ChangeStatus (VELTEREL_DR_ObjectiveStatus.Claimed);
				}
				   


			}

			// Saving runs even when no completed tier was found.
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SaveObjectives (objectivesDict);
			VELTEREL_WB_Singleton<GameDataManager>.Instance.Save ();

		}
	}

	public VELTEREL_DR_ObjectiveTarget GetCurrentActiveTargetOfObjective(string objid)
	{
		if(objectivesDict.ContainsKey(objid))
		{
			VELTEREL_DR_Objective ob = objectivesDict [objid];

			// This returns the first tier not yet claimed; once every tier is claimed, the last
			// tier is returned instead.
			VELTEREL_DR_ObjectiveTarget ot = ob.targets.FirstOrDefault (p => p.status == VELTEREL_DR_ObjectiveStatus.Completed || p.status == VELTEREL_DR_ObjectiveStatus.InProgress);

			if (ot == null)
				ot = ob.targets [ob.targets.Count - 1];

			return ot;
		}
		// Unknown objective ids yield null.
		return null;
	}

	public Dictionary<string,VELTEREL_DR_Objective> GetGameObjectives()
	{
		// This is the live dictionary itself, so changes made by callers alter the manager's
		// state.
		return objectivesDict;
	}

	public bool IsRewardAvaialable()
	{
		if (targetsYetToBeClaimed.Count > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called from each target's ChangeStatus.
	/// </summary>
	public void ObjectiveStatusUpdated()
	{
		if (objectiveStatusUpdated != null) {
			objectiveStatusUpdated ();
		}
	}
}
