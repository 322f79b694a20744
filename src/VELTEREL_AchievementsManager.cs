using System;
using UnityEngine;

/// <summary>
/// Singleton that reports the objectives' targets as achievements on the social platform, each under
/// its target id with its progress in percent.
/// </summary>
public class VELTEREL_AchievementsManager : VELTEREL_WB_Singleton<VELTEREL_AchievementsManager>, IInitCallBack
{
    public void Init(Action callBack)
    {
        UISplashScreen.UnRegisterSingleton(gameObject);
        callBack();
    }

    /// <summary>
    /// Targets with no progress yet are not reported.
    /// </summary>
    public void RefreshAchievements()
    {
        foreach (VELTEREL_DR_Objective ob in VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.GetGameObjectives().Values)
        {
            foreach (VELTEREL_DR_ObjectiveTarget t in ob.targets)
            {
                if (t.curr > 0)
                {
                    Social.ReportProgress(t.id, 100.0 * t.curr / t.target, (bool isSuccess) => { });
                }
            }
        }
    }
}
