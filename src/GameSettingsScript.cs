/*
 * Keeps the player's lasting progress (gold, chests, games played, arena and ranked results,
 * level, rating, cup, arena access and play time) as properties that go to ObscuredPrefs on every
 * get and set and hold no copy on the object. Every script that finds this component therefore
 * sees the same stored values. A compound update such as myGold += 5 is a read of the store
 * followed by a write. The static fields hold build-wide values that are reached without an
 * instance.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The player's progress. Each value is read from and written to ObscuredPrefs under its own name,
/// so it is kept between scenes and between runs.
/// </summary>
public class GameSettingsScript : MonoBehaviour
{
    public static float game_version = 1.0f;
    public static string google_play_link = "market://details?id=YOUR_PACKAGE_NAME";

    // The store this build sells through.
    public static bool google = true;
    public static bool amazon = false;

    // Kills of the current match only.
    public int countKill;

    /// <summary>
    /// A key that was never written reads as its default, here 0. For example, the first myGold +=
    /// 10 reads 0 and stores 10.
    /// </summary>
    public int myGold { get { return ObscuredPrefs.GetInt("myGold", 0); } set { ObscuredPrefs.SetInt("myGold", value); } }
    public int myChest { get { return ObscuredPrefs.GetInt("myChest", 0); } set { ObscuredPrefs.SetInt("myChest", value); } }
    public int myNewChest { get { return ObscuredPrefs.GetInt("myNewChest", 0); } set { ObscuredPrefs.SetInt("myNewChest", value); } }
    public int myPlayGame { get { return ObscuredPrefs.GetInt("myPlayGame", 0); } set { ObscuredPrefs.SetInt("myPlayGame", value); } }
    public int myWinArena { get { return ObscuredPrefs.GetInt("myWinArena", 0); } set { ObscuredPrefs.SetInt("myWinArena", value); } }
    public int myDefeatArena { get { return ObscuredPrefs.GetInt("myDefeatArena", 0); } set { ObscuredPrefs.SetInt("myDefeatArena", value); } }
    public int myRankedWin { get { return ObscuredPrefs.GetInt("myRankedWin", 0); } set { ObscuredPrefs.SetInt("myRankedWin", value); } }
    /// <summary>
    /// This is a separate key from myRankedWin. GameStateScript sets myRankedWin to SaveRankedWin +
    /// 1 on a ranked win.
    /// </summary>
    public int SaveRankedWin { get { return ObscuredPrefs.GetInt("SaveRankedWin", 0); } set { ObscuredPrefs.SetInt("SaveRankedWin", value); } }
    public int myLastEnemy { get { return ObscuredPrefs.GetInt("myLastEnemy", 0); } set { ObscuredPrefs.SetInt("myLastEnemy", value); } }
    /// <summary>
    /// The level starts at 1, not 0, for a player with no saved level.
    /// </summary>
    public int myLevel { get { return ObscuredPrefs.GetInt("myLevel", 1); } set { ObscuredPrefs.SetInt("myLevel", value); } }
    public int myPlayersKill { get { return ObscuredPrefs.GetInt("myPlayersKill", 0); } set { ObscuredPrefs.SetInt("myPlayersKill", value); } }
    /// <summary>
    /// A player with no saved rating starts at 1500. GameStateScript adds 20 to it and then its Elo
    /// gain on a ranked win.
    /// </summary>
    public int myRating { get { return ObscuredPrefs.GetInt("myRating", 1500); } set { ObscuredPrefs.SetInt("myRating", value); } }
    /// <summary>
    /// The cup is stored as a name, and "wood" is returned until another name is written.
    /// </summary>
    public string myCup { get { return ObscuredPrefs.GetString("myCup", "wood"); } set { ObscuredPrefs.SetString("myCup", value); } }
    public bool myArena { get { return ObscuredPrefs.GetBool("myArena", false); } set { ObscuredPrefs.SetBool("myArena", value); } }
    public float myGameTime { get { return ObscuredPrefs.GetFloat("myGameTime", 0); } set { ObscuredPrefs.SetFloat("myGameTime", value); } }

    /// <summary>
    /// GameStateScript compares this count with 5, 10 and 30 to open the rate prompt.
    /// </summary>
    public int getNbrGames()
    {
        return myPlayGame;
    }
}
