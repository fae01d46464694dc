/*
 * Keeps fourteen persistent gameplay counters and turns each change into achievement progress for
 * GameCenterWrapper. Counters load from SecurePrefs when the component is enabled and are written
 * back by Save, which runs on disable, on pause and on reset. Each counter setter stores the
 * value, then calls reportAchievement once per tier; that call sends a completed tier at once and
 * queues a percentage entry in a pending list. Save ends with SendAchievements, which reports each
 * queued percentage and empties the list, so queued progress only goes out when Save runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One queued progress report: the achievement identifier and a percentage that can exceed 100 once
/// the counter passes its limit.
/// </summary>
public class Achievement {
    public string identifier;
    public float percentComplete;
}

public class Achievements : MonoBehaviour {
    /// <summary>
    /// Pending progress reports, filled by reportAchievement and emptied by SendAchievements; the
    /// list is created in Awake, so no setter may run before Awake.
    /// </summary>
    private List<Achievement> achievements;

    // Singleton
    public static Achievements instance;
    
    /// <summary>
    /// Backing fields for the public counter properties; writing them directly skips achievement
    /// reporting.
    /// </summary>
    private int local_ThrownBall;
    private int local_CansKnocked;
    private int local_ToxicCansKnocked;
    private int local_BombHitNo;
    private int local_PowershotsNo;
    private int local_HitSwitch;
    private int local_SpeedyNo;
    private int local_PlatesDestroyed;
    private int local_ExtraBallsCollected;
    private int local_BallsMissed;
    private int local_PropSolidKnocked;
    private int local_PropDestroyed;
    private int local_ObstaclesHit;
    private int local_NinjaHit;
    
    void Awake()
    {
	  	achievements = new List<Achievement>();
        instance = this;
    }
    
    void OnEnable()
    {
        // Each counter reads its own Ach-prefixed key with 0 passed as the default; these keys
        // must match the ones written in Save.
        local_ThrownBall = SecurePrefs.GetInt("AchThrownBall", 0);
        local_CansKnocked = SecurePrefs.GetInt("AchCansKnocked", 0);
        local_ToxicCansKnocked = SecurePrefs.GetInt("AchToxicCansKnocked", 0);
        local_BombHitNo = SecurePrefs.GetInt("AchBombHitNo", 0);
        local_PowershotsNo = SecurePrefs.GetInt("AchPowershotsNo", 0);
        local_HitSwitch = SecurePrefs.GetInt("AchHitSwitch", 0);
        local_SpeedyNo = SecurePrefs.GetInt("AchSpeedyNo", 0);
        local_PlatesDestroyed = SecurePrefs.GetInt("AchPlatesDestroyed", 0);
        local_ExtraBallsCollected = SecurePrefs.GetInt("AchExtraBallsCollected", 0);
        local_BallsMissed = SecurePrefs.GetInt("AchBallsMissed", 0);
        local_PropSolidKnocked = SecurePrefs.GetInt("AchPropSolidKnocked", 0);
        local_PropDestroyed = SecurePrefs.GetInt("AchPropDestroyed", 0);
        local_ObstaclesHit = SecurePrefs.GetInt("AchObstaclesHit", 0);
        local_NinjaHit = SecurePrefs.GetInt("AchNinjaHit", 0);
    }
    
    /// <summary>
    /// Persists the counters and flushes pending reports whenever the component is disabled.
    /// </summary>
    void OnDisable()
    {
        Save(); 
    }
    
    void OnApplicationPause(bool pause)
    {
        // Only going into pause saves; resuming does nothing.
        if (pause) 
        {
            Save();
        }
    }
    
    /// <summary>
    /// Listed in the Inspector context menu. Assigning 0 through the properties queues a 0% entry
    /// for every visible tier (hidden tiers stay out below 100%). Save then writes the zeros and
    /// sends those entries, and only after that are both GameCenter resets called.
    /// </summary>
    [ContextMenu ("ResetAchievements")]
    public void ResetAchievements()
    {
        ThrownBall = 0;
        CansKnocked = 0;
        ToxicCansKnocked = 0;
        BombHitNo = 0;
        PowershotsNo = 0;
        HitSwitchNo = 0;
        SpeedyNo = 0;
        PlatesDestroyed = 0;
        ExtraBallsCollected = 0;
        BallsMissed = 0;
        PropSolidKnocked = 0;
        PropDestroyed = 0;
        ObstaclesHit = 0;
        NinjaHit = 0;
        Save();
        GameCenterBinding.resetAchievements();
        GameCenterWrapper.instance.ResetAchievements();
    }
    
    /// <summary>
    /// Each setter stores the value first, then reports it against each tier limit.
    /// </summary>
    public int ThrownBall
    {
        get { return local_ThrownBall; }
        set
        {
            local_ThrownBall = value;
            reportAchievement("CK3_PS4", value, 1000);
            reportAchievement("CK3_PS5", value, 9999);
        }
    }
    
    /// <summary>
    /// For example, CansKnocked = 2500 completes CK3_S1 and CK3_S2 at once and queues CK3_S3 at
    /// 25%.
    /// </summary>
    public int CansKnocked
    {
        get { return local_CansKnocked; }
        set
        {
            local_CansKnocked = value;
            reportAchievement("CK3_S1", value, 100);
            reportAchievement("CK3_S2", value, 2500);
            reportAchievement("CK3_S3", value, 10000);
        }
    }

    public int ToxicCansKnocked
    {
        get { return local_ToxicCansKnocked; }
        set
        {
            local_ToxicCansKnocked = value;
            reportAchievement("CK3_TX1", value, 20);
            reportAchievement("CK3_TX2", value, 100);
        }
    }
    
    public int BombHitNo
    {
        get { return local_BombHitNo; }
        set
        {
            local_BombHitNo = value;
            reportAchievement("CK3_D1", value, 10);
            reportAchievement("CK3_D2", value, 250);
            reportAchievement("CK3_D3", value, 1000);
        }
    }
    
    public int PowershotsNo
    {
        get { return local_PowershotsNo; }
        set
        {
            local_PowershotsNo = value;
            reportAchievement("CK3_PS1", value, 50);
            reportAchievement("CK3_PS2", value, 500);
        }
    }
    
    public int HitSwitchNo
    {
        get { return local_HitSwitch; }
        set
        {
            local_HitSwitch = value;
            reportAchievement("CK3_B4", value, 100);
        }
    }
    
    public int SpeedyNo
    {
        get { return local_SpeedyNo; }
        set
        {
            local_SpeedyNo = value;
            reportAchievement("CK3_SG1", value, 50);
            // The extra true marks CK3_SG2 as hidden, so no progress entry is queued for it until
            // the counter reaches 100.
            reportAchievement("CK3_SG2", value, 100, true);
        }
    }
    
    public int PlatesDestroyed
    {
        get { return local_PlatesDestroyed; }
        set
        {
            local_PlatesDestroyed = value;
            reportAchievement("CK3_B6", value, 50);
        }
    }
    
    public int ExtraBallsCollected
    {
        get { return local_ExtraBallsCollected; }
        set
        {
            local_ExtraBallsCollected = value;
            reportAchievement("CK3_E1", value, 50);
            reportAchievement("CK3_E2", value, 250);
            reportAchievement("CK3_E3", value, 1000);
        }
    }
    
    public int BallsMissed
    {
        get { return local_BallsMissed; }
        set
        {
            local_BallsMissed = value;
            reportAchievement("CK3_M1", value, 100);
        }
    }
    
    public int PropSolidKnocked
    {
        get { return local_PropSolidKnocked; }
        set
        {
            local_PropSolidKnocked = value;
            reportAchievement("CK3_B3", value, 50);
        }
    }
    
    public int PropDestroyed
    {
        get { return local_PropDestroyed; }
        set
        {
            local_PropDestroyed = value;
            reportAchievement("CK3_B1", value, 50);
            reportAchievement("CK3_B2", value, 200);
        }
    }
    
    public int ObstaclesHit
    {
        get { return local_ObstaclesHit; }
        set
        {
            local_ObstaclesHit = value;
            reportAchievement("CK3_PS3", value, 50);
        }
    }
    
    public int NinjaHit
    {
        get { return local_NinjaHit; }
        set
        {
            local_NinjaHit = value;
            reportAchievement("CK3_B5", value, 25, true);
        }
    }

    public void Save()
    {
        SecurePrefs.SetInt("AchThrownBall", local_ThrownBall);
        SecurePrefs.SetInt("AchCansKnocked", local_CansKnocked);
        SecurePrefs.SetInt("AchToxicCansKnocked", local_ToxicCansKnocked);
        SecurePrefs.SetInt("AchBombHitNo", local_BombHitNo);
        SecurePrefs.SetInt("AchPowershotsNo", local_PowershotsNo);
        SecurePrefs.SetInt("AchHitSwitch", local_HitSwitch);
        SecurePrefs.SetInt("AchSpeedyNo", local_SpeedyNo);
        SecurePrefs.SetInt("AchPlatesDestroyed", local_PlatesDestroyed);
        SecurePrefs.SetInt("AchExtraBallsCollected", local_ExtraBallsCollected);
        SecurePrefs.SetInt("AchBallsMissed", local_BallsMissed);
        SecurePrefs.SetInt("AchPropSolidKnocked", local_PropSolidKnocked);
        SecurePrefs.SetInt("AchPropDestroyed", local_PropDestroyed);
        SecurePrefs.SetInt("AchObstaclesHit", local_ObstaclesHit);
        SecurePrefs.SetInt("AchNinjaHit", local_NinjaHit);
		
		// CansKnocked is also mirrored into GameSettings.instance, which must exist whenever Save
		// runs.
		GameSettings.instance.statsCansKnocked = local_CansKnocked;

        // Sending last means every entry queued by the setters since the previous Save goes out in
        // one batch.
        SendAchievements();
    }

    public void reportAchievement(string identifier, int val, int limit)
    {
        reportAchievement(identifier, val, limit, false);
    }
	
    /// <summary>
    /// Reports completion immediately once val reaches limit. In every case it leaves at most one
    /// queued entry per identifier, holding the highest percentage seen since the last send.
    /// </summary>
    public void reportAchievement(string identifier, int val, int limit, bool hidden)
    {
        // A completed tier's queued entry is dropped before the completion report. The update loop
        // below then finds nothing, so a fresh entry with the new percentage is added, even for
        // hidden tiers.
        if (val >= limit)
        {
            int index = -1;
            for (int i = 0; i < achievements.Count; ++i)
            {
                if (achievements[i].identifier == identifier)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                achievements.RemoveAt(index);
            }

            reportAchievement(identifier);
        }

        bool found = false;
        // The result is not clamped: val 2500 against limit 100 gives 2500.
        float percent = 100f*val/limit;
        for (int i = 0; i < achievements.Count; ++i)
        {
            Achievement ach = achievements[i];

            if (ach.identifier == identifier)
            {
                // Max keeps a lower later value from shrinking queued progress. For example,
                // ThrownBall set to 500 and then 200 before Save leaves CK3_PS4 at 50, not 20.
                achievements[i].percentComplete = Mathf.Max(ach.percentComplete, percent);
                found = true;
            }
        }

        if (!found)
        {
            // Hidden tiers are queued only once complete; visible tiers are queued at any
            // percentage, including 0.
            if (!hidden || percent >= 100f)
            {
                Achievement achievement = new Achievement();
                achievement.identifier = identifier;
                achievement.percentComplete = percent;
                achievements.Add(achievement);
            }
        }
    }

    public void SendAchievements()
    {
        // Entries are reported in insertion order and the list is cleared afterward, so each entry
        // is sent once.
        foreach (Achievement ach in achievements)
        {
            reportAchievement(ach.identifier, ach.percentComplete);
        }

        achievements.Clear();
    }

    /// <summary>
    /// Public path for a one-off completion report; the four-argument overload uses it when a limit
    /// is reached.
    /// </summary>
    public void reportAchievement(string identifier)
    {
        GameCenterWrapper.instance.reportAchievement(identifier);
    }

    /// <summary>
    /// Progress reports stay private and go out only through SendAchievements.
    /// </summary>
    private void reportAchievement(string identifier, float percent)
    {
        GameCenterWrapper.instance.reportAchievement(identifier, percent);
    }
}
