/*
 * Connects game events to Google Play Games through Unity's Social API. init fills the tables that
 * map mode names to leaderboard IDs and achievement keys to achievement IDs. It then activates the
 * Play Games platform, starts sign-in, and registers handlers on Globals.instance.ec, which must
 * therefore exist first. Every handler does nothing until authentication succeeds. Achievements
 * are reported as 100 percent complete and remembered in unlockedAchievements, so each one is sent
 * at most once per run.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialController : MonoBehaviour
{
    /// <summary>
    /// authenticated holds the last sign-in result; waitingForAuthentication stops a second attempt
    /// starting while one is in flight.
    /// </summary>
    private bool authenticated = false;
    private bool waitingForAuthentication = false; 

    Dictionary<string, string> leaderboardIds = new Dictionary<string, string>();
    Dictionary<string, string> achievementIds = new Dictionary<string, string>();
    /// <summary>
    /// In-memory set of achievement IDs already reported this run; it starts empty on each launch.
    /// </summary>
    private Dictionary<string, bool> unlockedAchievements = new Dictionary<string, bool>();

    public void init() {
        leaderboardIds["Progressive"] = "LEADERBOARD_ID_PROGRESSIVE";
        leaderboardIds["Eradicate"] = "LEADERBOARD_ID_ERADICATE";
        leaderboardIds["EradicateColours"] = "LEADERBOARD_ID_ERADICATE_COLOURS";
        leaderboardIds["Hard"] = "LEADERBOARD_ID_HARD";
        leaderboardIds["Tempo"] = "LEADERBOARD_ID_TEMPO";


        achievementIds["Progressive-Blue"] = "ACHIEVEMENT_ID_PROGRESSIVE_BLUE";
        achievementIds["Progressive-Green"] = "ACHIEVEMENT_ID_PROGRESSIVE_GREEN";
        achievementIds["Progressive-Purple"] = "ACHIEVEMENT_ID_PROGRESSIVE_PURPLE";
        achievementIds["Progressive-5x"] = "ACHIEVEMENT_ID_PROGRESSIVE_5X";
        achievementIds["Progressive-6x"] = "ACHIEVEMENT_ID_PROGRESSIVE_6X";
        achievementIds["Progressive-7x"] = "ACHIEVEMENT_ID_PROGRESSIVE_7X";
        achievementIds["Progressive-8x"] = "ACHIEVEMENT_ID_PROGRESSIVE_8X";
        achievementIds["Progressive-9x"] = "ACHIEVEMENT_ID_PROGRESSIVE_9X";
        achievementIds["Progressive-10x"] = "ACHIEVEMENT_ID_PROGRESSIVE_10X";

        achievementIds["Eradicate-5"] = "ACHIEVEMENT_ID_ERADICATE_5";
        achievementIds["Eradicate-10"] = "ACHIEVEMENT_ID_ERADICATE_10";
        achievementIds["Eradicate-15"] = "ACHIEVEMENT_ID_ERADICATE_15";
        achievementIds["Eradicate-20"] = "ACHIEVEMENT_ID_ERADICATE_20";
        achievementIds["Eradicate-25"] = "ACHIEVEMENT_ID_ERADICATE_25";
        achievementIds["Eradicate-30"] = "ACHIEVEMENT_ID_ERADICATE_30";
        achievementIds["Eradicate-34"] = "ACHIEVEMENT_ID_ERADICATE_34";

        achievementIds["Merge-2"] = "ACHIEVEMENT_ID_MERGE_2";
        achievementIds["Merge-3"] = "ACHIEVEMENT_ID_MERGE_3";
        achievementIds["Merge-4"] = "ACHIEVEMENT_ID_MERGE_4";

        // The default configuration is built and the platform activated before tryAuthenticate, so
        // Social.localUser goes to Play Games.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = 
            new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        
        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();

        tryAuthenticate();


        Globals.instance.ec.registerDelegate("ShowAchievementsUIRequested", handleShowAchievementsUIRequested);    
        Globals.instance.ec.registerDelegate("ShowLeaderboardsUIRequested", handleShowLeaderboardsUIRequested);    
        Globals.instance.ec.registerDelegate("GameStateChanged", handleGameStateChanged);    
        Globals.instance.ec.registerDelegate("GridSizeIncreased", handleGridSizeIncreased);    
        Globals.instance.ec.registerDelegate("AvailableColoursIncreased", handleAvailableColoursIncreased);    
        Globals.instance.ec.registerDelegate("ClustersCombined", handleClustersCombined);    

    }


    // Update is called once per frame
    void Update () {

	}
    /// <summary>
    /// If not signed in, the request starts a new sign-in attempt unless one is pending, and the UI
    /// is not shown for this request.
    /// </summary>
    public void handleShowAchievementsUIRequested(object o) {
        if(authenticated) {
            Social.ShowAchievementsUI();
        } else {
            if(!waitingForAuthentication) {
                tryAuthenticate();
            }
        }
    }
    
    public void handleShowLeaderboardsUIRequested(object o) {
        if(authenticated) {
            Debug.Log("Trying to show leaderboards "+authenticated +" "+waitingForAuthentication);
            Social.ShowLeaderboardUI();
        } else {
            if(!waitingForAuthentication) {
                tryAuthenticate();
            }
        }
    }
    
    /// <summary>
    /// The flag is set before Authenticate, so a handler running before the callback sees the
    /// attempt as pending.
    /// </summary>
    private void tryAuthenticate() {
        waitingForAuthentication = true;
        Social.localUser.Authenticate(OnAuthenticationCallback);
    }

	void OnAuthenticationCallback(bool success)
	{
        // Both a success and a failure clear the pending flag, so a failed attempt can be retried
        // by the next show-UI request.
        authenticated = success;
        waitingForAuthentication = false;
        Debug.Log("authenticate success : " + success);
    }

    public void handleGridSizeIncreased(object o) {
        if(!authenticated) {
            return;
        }
        // The payload must be a boxed int. Sizes 5 to 10 map to keys such as "Progressive-7x" for
        // 7, and other sizes are ignored.
        int gridSize = (int)o;
        if(Globals.instance.currentGameMode == "Progressive" || Globals.instance.currentGameMode =="Hard") {
            if(gridSize > 4 && gridSize <= 10) {
                if(!unlockedAchievements.ContainsKey(achievementIds["Progressive-"+gridSize+"x"])) {
                    // The result callback is ignored, and the ID is marked unlocked whether or not
                    // the report succeeds.
                    Social.ReportProgress(achievementIds["Progressive-"+gridSize+"x"], 100.0f, success => {
                                                                
                        });
                    unlockedAchievements[achievementIds["Progressive-"+gridSize+"x"]] = true;
                }
            }
        }
    }

    /// <summary>
    /// Progressive and Hard modes award by colour count: 3 gives Blue, 4 gives Green, 5 gives
    /// Purple.
    /// </summary>
    public void handleAvailableColoursIncreased(object o) {
        if(!authenticated) {
            return;
        }
        if(Globals.instance.currentGameMode == "Progressive" || Globals.instance.currentGameMode =="Hard") {
            if(Globals.instance.colourController.availableColours.Count == 3) {
                if(!unlockedAchievements.ContainsKey(achievementIds["Progressive-Blue"])) {
                    Social.ReportProgress(achievementIds["Progressive-Blue"], 100.0f, success => {
                                                                
                        });
                    unlockedAchievements[achievementIds["Progressive-Blue"]] = true;
                }
            }
            if(Globals.instance.colourController.availableColours.Count == 4) {
                if(!unlockedAchievements.ContainsKey(achievementIds["Progressive-Green"])) {
                    Social.ReportProgress(achievementIds["Progressive-Green"], 100.0f, success => {
                                                                
                        });
                    unlockedAchievements[achievementIds["Progressive-Green"]] = true;
                }
            }
            if(Globals.instance.colourController.availableColours.Count == 5) {
                if(!unlockedAchievements.ContainsKey(achievementIds["Progressive-Purple"])) {
                    Social.ReportProgress(achievementIds["Progressive-Purple"], 100.0f, success => {
                                                                
                        });
                    unlockedAchievements[achievementIds["Progressive-Purple"]] = true;
                }
            }




        } else if(Globals.instance.currentGameMode == "Eradicate") {
            // Update Eradicate colour achievements
            string achievementKey = "Eradicate-"+Globals.instance.colourController.currentColourIndex;
            // Only indices with a table entry count. Index 15 gives "Eradicate-15", while index 12
            // has no entry and is skipped.
            if(achievementIds.ContainsKey(achievementKey)) {
                if(!unlockedAchievements.ContainsKey(achievementIds[achievementKey])) {
                    Social.ReportProgress(achievementIds[achievementKey], 100.0f, success => {
                                                                
                        });
                    unlockedAchievements[achievementIds[achievementKey]] = true;
                }
            }
        }
    }

    /// <summary>
    /// Payload must be a string or null. Only "GameOver" reports scores.
    /// </summary>
    public void handleGameStateChanged(object o) {
        if(!authenticated) {
            return;
        }
        if((string)o == "GameOver") {

            // The current mode must be one of the five leaderboard keys; the Dictionary indexer
            // throws for any other name.
            Social.ReportScore(Globals.instance.progressController.currentScore, leaderboardIds[Globals.instance.currentGameMode], success => {
                    Debug.Log("submitted score "+success);
                });

            if(Globals.instance.currentGameMode == "Eradicate") {
                // Eradicate additionally submits the reached colour index to its own colours
                // leaderboard.
                Social.ReportScore(Globals.instance.colourController.currentColourIndex, leaderboardIds["EradicateColours"], success => {
                        Debug.Log("submitted colours count "+success);
                    });
            }
        }
    }

    /// <summary>
    /// Payload is a boxed int merge count.
    /// </summary>
    public void handleClustersCombined(object o) {
        if(!authenticated) {
            return;
        }

        // Update the achievement for combining clusters
        int count = (int)o;
        Debug.Log("Merges "+count);
        // Counts below 2 return early; only 2, 3 and 4 have keys, so larger counts reach the
        // lookup and are skipped.
        if(count < 2) {
            return;
        }
        string moveCountKey = "Merge-"+count;
        if(achievementIds.ContainsKey(moveCountKey)) {
            if(!unlockedAchievements.ContainsKey(achievementIds[moveCountKey])) {
                Social.ReportProgress(achievementIds[moveCountKey], 100.0f, success => {
                                                            
                    });
                unlockedAchievements[achievementIds[moveCountKey]] = true;
            }
        }
    }
}
